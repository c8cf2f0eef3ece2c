/*
 * Provides the friend screen's scrolling list and the data bundle for the confirm page. ScrollPage
 * fixes its recycle-scroll layout in Awake, builds one cell per user in SetCell, and republishes
 * each cell's button taps as user-data streams for RootContainer. A tapped cell's DataIndex is
 * looked up in the list given to SetCell, so that list must keep the order used to build the
 * cells.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using DRAVILOR.Data;
using Y3.Entities;
using DRAVILOR.Friend;
using Y3.Scene;
using Y3.Friend;
using Y3.Data;

namespace DRAVILOR.Friend
{
    using FriendCell = Y3.Friend.FriendCell;
    /// <summary>
    /// Carries what the confirm page needs after a search: the found user, the cell prefab used to
    /// show them, and whether they are already a friend.
    /// </summary>
    public class ConfirmPageData
    {
        public UserInfoData UserData;

        public FriendCell Prefab;

        public bool IsFriend;

        public ConfirmPageData(UserInfoData data, FriendCell prefab, bool isFriend)
        {
            UserData = data;
            Prefab = prefab;
            IsFriend = isFriend;
        }
    }

    public class ScrollPage : BasePage
    {
        [SerializeField]
        private DRAVILOR.UI.RecycleScrollView recycleScroll = null;

        /// <summary>
        /// The subjects stay private, and callers get read-only views through AsApprovalObserver
        /// and AsRejectObserver, so only this page can push events.
        /// </summary>
        private Subject<UserInfoData> onApprovalObserver = new Subject<UserInfoData>();
        private Subject<UserInfoData> onRejectObserver = new Subject<UserInfoData>();

        public IObservable<UserInfoData> AsApprovalObserver()
        {
            return onApprovalObserver.AsObservable();
        }

        public IObservable<UserInfoData> AsRejectObserver()
        {
            return onRejectObserver.AsObservable();
        }

        private void Awake()
        {
            SetupScrollRect();
        }

        private void SetupScrollRect()
        {
            // Combines fixed layout values with the view's own Spacing and Padding, and runs once
            // in Awake before any cells are set.
            recycleScroll.SetLayout(1, 10, 2,
                                         new Rect(-754f, 111f, 1508f, 222f),
                                         recycleScroll.Spacing,
                                         recycleScroll.Padding);
        }

        private void OnDestroy()
        {
            onApprovalObserver.OnCompleted();
            onRejectObserver.OnCompleted();
        }

        public override void OnAppearWindow(object data = null)
        {
            base.OnAppearWindow(data);
        }

        public void SetCell(List<UserInfoData> data, FriendCell prefab)
        {
            recycleScroll.Setup<UserInfoData>(data, prefab).ForEach(obj =>
            {
                var item = (FriendCell)obj;
                // Each cell takes its menu type from the scene's root controller, so that value
                // must already be set before SetCell runs.
                item.SetMenuType(SceneTransfer.GetSceneRootController<Y3.Friend.FriendRootController>(gameObject.scene).CurrentMenuType);
                item.HitArea
                .OnClickAsObservable()
                .Select(_ => item)
                .Subscribe(d =>
                {
                    onProfileObserver.OnNext(data[d.DataIndex]);
                });

                item.ApprovalButton
                .OnClickAsObservable()
                .Select(_=> item)
                .Subscribe(d =>
                {
                    onApprovalObserver.OnNext(data[d.DataIndex]);
                })
                .AddTo(gameObject);

                item.RejectButton
                .OnClickAsObservable()
                .Select(_ => item)
                .Subscribe(d =>
                {
                    onRejectObserver.OnNext(data[d.DataIndex]);
                })
                .AddTo(gameObject);
            });
        }

        public void RemoveAllItems()
        {
            recycleScroll.RemoveAllItems();
        }
    }
}
