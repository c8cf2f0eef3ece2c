/*
 * Runs the accessory scene. On load it fetches the accessory list, stores it in DataStore and
 * fills the thumbnail list. Tapping a thumbnail opens a detail modal, and the modal's submit
 * button starts an enhancement in the base class. When the base class's effect ends, the detail
 * view, the submit binding and the list are refreshed from the new data. The detail view and
 * effectRoot are set once, and the subscriptions are replaced each time so only one handler of
 * each kind is live.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Y3;
using Y3.View.Thumb;
using Y3.Utils;
using UniRx;
using Y3.Data;
using Y3.Deck;
using Y3.Scene;

public class AccessorySceneRootController: BaseAccessorySceneRootController
{
    [SerializeField] UILoading loading;
    [SerializeField] DeckAccessoryThumbnailListController thumbListCtr;
    AccessoryDetailView detail;
    IDisposable accessoryInit;
    IDisposable tapSubmit;
    AccessoryData oldData;
    List<AccessoryData> accessories = new List<AccessoryData>();

    void Awake()
    {
        // Each thumbnail tap opens the detail modal for that accessory.
        thumbListCtr.AsTapThumbnailObservable()
            .Subscribe(obj =>
            {
                this.ShowEnchanceDialog(obj.data);
        });
    }

    void Start()
    {
        // If this controller is running in any other scene, the app goes back to the start scene
        // and nothing else is set up.
        if (gameObject.scene.name != "App/Scenes/Accessory/AccessoryScene")
        {
            SceneTransfer.LoadSceneSingle("App/Scenes/StartScene", null, null, true, false);
            return;
        }
    }

    void ShowEnchanceDialog(AccessoryData data, bool isResult = false)
    {
        // Disposing the earlier subscription keeps only one init handler live, so a stale handler
        // cannot bind the button to an older accessory.
        if (accessoryInit != null) accessoryInit.Dispose();
        accessoryInit = ModalUtil.AsAccessoryInitObservable()
            .Subscribe(component =>
                  {
                      if (detail == null)
                      {
                          // The view is fetched on the first open only. effectRoot points the base
                          // class's enhancement effect at this view.
                          detail = component["base"].FetchComponent<AccessoryDetailView>();
                          effectRoot = detail.transform;
                      }
                      SetClickAsObservable(data);
                  }
            ).AddTo(gameObject);

        // The sorted list is passed only for a normal open. A result open passes null.
        ModalUtil.AccessoryOpen(data, isResult, AccessoryThumbnail.DisplayMode.List
            , !isResult ? thumbListCtr.SortedData : null);
        oldData = data;
    }

    void SetClickAsObservable(AccessoryData data)
    {
        if (tapSubmit != null) tapSubmit.Dispose();
        // ThrottleFirst drops any taps within one second of an accepted tap, so a double tap sends
        // one request.
        tapSubmit = detail.submitButton.OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromMilliseconds(1000))
            .Subscribe(_ =>
            {
                Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_ok_button);
                ProcessEnhancement(data);
            });
        // For example, with 500 coins and money 800 the button is disabled even when
        // CanEnhancement is true.
        detail.submitButton.interactable =
            data.CanEnhancement() && !(UserManager.IData.GameCoinPoint.Value < data.money);
    }

    protected override void ShowEffect(AccessoryData oldData, AccessoryEnhancementResultEntity res)
    {
        base.ShowEffect(oldData, res);
        detail.ShowEffect();
    }

    protected override void EndEffect(AccessoryEnhancementResultEntity res)
    {
        base.EndEffect(res);
        // The old data is passed so the view can show before and after values. Then oldData and
        // the button are moved to the new level, so the next submit asks for the level after that.
        detail.SetData(res.accessory, true, oldData);
        oldData = res.accessory;
        SetClickAsObservable(res.accessory);
        // The base class has already written the result into DataStore, so the list is rebuilt
        // from it.
        thumbListCtr.SetData(DataStore.AccessoryData.Values.ToList());
    }

    internal override void OnLoaded(object data = null)
    {
        // The loading indicator stays on until ResrveData runs on success.
        loading.SetLoading(true);
        base.OnLoaded();
        AccessoryListEntity.Get(
            (AccessoryListEntity res) =>
            {
                ResrveData(res);
            },
            ApiErrorCallback,
            ApiTimeoutCallback
        );
    }

    void ResrveData(AccessoryListEntity result)
    {
        DataStore.UpdateAccessoryData(result);
        // A new list is made from the dictionary values, so their order is the dictionary's
        // enumeration order.
        accessories = new List<AccessoryData>(result.accessories.Values);
        thumbListCtr.SetData(accessories);
        loading.SetLoading(false);
    }
}
