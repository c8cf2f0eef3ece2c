/*
 * Friend-tab container that tags itself with the Friend kind and refreshes its friend-point label,
 * with thousands separators, on each change of the user's friend points for this object's
 * lifetime.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using DRAVILOR.Gacha;
using DRAVILOR.Data;

namespace DRAVILOR.Gacha.Top
{
    public class FriendContainer : BaseContainer
    {
        [SerializeField]
        Text FriendPtTxt;

        void Awake()
        {
            kind = Kind.Friend;
            UserManager.IData.FriendPoint.Subscribe(_ => { FriendPtTxt.text = UserManager.IData.GetDisplayFriendPoint().ToString("N0"); }).AddTo(this);
        }

    }

}
