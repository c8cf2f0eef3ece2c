/*
 * Initialises the master data store and, one second later, times a thousand lookups of the same
 * card id and an empty block, each inside its own ExecutionTimer.
 */
using UnityEngine;
using Y3.Data;
using Y3.Utils;

using System;
using System.Linq;
using UniRx;
public class test : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        MasterDataStore.Init(false);
        // Take(1) stops the interval after its first tick, so the timing runs once.
        Observable.Interval(TimeSpan.FromSeconds(1F))
            .Take(1)
            .Subscribe(_ =>
            {

                using (var timer = new ExecutionTimer("aaa"))
                {
                    for(var i = 0; i<1000; i++)
                    {
                        var a = MasterDataStore.GetCardData(200720);
                    }
                }

                
                using (var timer = new ExecutionTimer("bbb"))
                {
                }
            });
    }
}
