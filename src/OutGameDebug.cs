/*
 * Declares Inspector-assigned button parent and prefab, plus an FPS text and frame-timing
 * counters.
 */
using B3.Inventory;
using P31RestKit;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using B83.Image.NGIF;
using Y3.Data;
using Y3.Sound;

public class OutGameDebug : MonoBehaviour
{
    public Transform buttonParent;
    public Button buttonPrefab;

    Text fps;

    float nextTime;
    int frameCount;
}
