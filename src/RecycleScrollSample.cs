/*
 * At Awake, copies every accessory record from DataStore into a list and hands it, with the
 * thumbnail prefab, to the scroll view sc.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Y3.Data;
using Y3.UI;
using RecycleScrollView = DRAVILOR.UI.RecycleScrollView;
using Random = UnityEngine.Random;
public class RecycleScrollSample : MonoBehaviour {
    public RecycleScrollView sc;
    public AccessoryThumbnail prefab;

    void Awake() {
        List<AccessoryData> list = new List<AccessoryData>(DataStore.AccessoryData.Values);

        sc.Setup(list,prefab);


    }
}
