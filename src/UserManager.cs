/*
 * Keeps the player's state in a singleton. UserData holds reactive values, and the Update methods
 * overwrite them from server entities. A UserSetting preference is loaded lazily on first access
 * to Cache. RestoreCache copies the stored nickname into the reactive Username, and SaveCache
 * copies Username back into the setting before saving. Header updates are also passed on to the
 * weekday stamina tracker.
 */
using System;
using Y3;
using Y3.Entities;
using Y3.UI;
using UnityEngine;
using UnityEngine.UI;
using OrbCreationExtensions;
using UnityEngine.EventSystems;
using biscuit;
using biscuit.Utils;
using UniRx;
using DG.Tweening;
using Y3.Data;
using Y3.Utils;

public class UserManager : SingletonMonoBehaviour<UserManager>, IEventSystemHandler, IUserManagerEvent
{

	/// <summary>
	/// False until RestoreCache has loaded _setting; Cache and RestoreCache check it, so the
	/// preference is read once until ClearCache resets it.
	/// </summary>
	private bool restored = false;
	private UserSetting _setting;

	private UserData data = new UserData();

	public UserData Data
	{
		get
		{
			return data;
		}
	}

	public static UserData IData
	{
		get
		{
			return UserManager.Instance.Data;
		}
	}

	public UserSetting Cache
	{
		get
		{
			// The first read of Cache triggers the load, so callers never get _setting before it
			// has been loaded or given defaults.
			if (!restored)
			{
				RestoreCache();
			}
			return _setting;
		}
	}

	public void RestoreCache()
	{
		if (restored)
		{
			return;
		}

		Y3.Preferences.BasePref<UserSetting>.LoadPref(out _setting);
		// A loaded preference that was never initialised is filled with defaults before it is
		// used.
		if (!_setting.Inited)
		{
			_setting.MakeDefault();
		}

		restored = true;
		IData.Username.Value = _setting.nickName;
	}

	public void ClearCache()
	{
		Y3.Preferences.BasePref<UserSetting>.ClearPref();
		// restored must be reset first, because RestoreCache returns early while it is true.
		restored = false;
		RestoreCache();
	}

	public void SaveCache()
	{
		Cache.nickName = IData.Username.Value;
		Cache.SavePref();
	}

	public void UpdateStamina(int current, int max, int recoveryAt)
	{
		data.CurrentStamina.Value = current;
		data.MaxStamina.Value = max;
		data.StaminaFullRecoveryAt.Value = recoveryAt;
	}

	public void UpdateData(UserInfoEntity info)
	{
		data.Username.Value = info.user.nickname;
		data.UserId.Value = info.user.id;
		data.PlayerLevel.Value = info.user.level;
		data.Message.Value = info.user.comment;
	}
	public void UpdateData(HeaderEntity.HeaderData d)
	{
		data.FriendPoint.Value = d.friend_point;
		data.GameCoinPoint.Value = d.money;
		data.BillingPoint.Value = d.billing_point;
		data.BraveCoinPoint.Value = d.brave_coin;
		data.PlayerLevel.Value = d.level;
		// MaxFriend is derived from the header level through LogicUtil.GetFriendCapacity rather
		// than copied from a header field.
		data.MaxFriend.Value = LogicUtil.GetFriendCapacity(d.level);
		data.CurrentStamina.Value = d.stamina;
		data.MaxStamina.Value = d.max_stamina;
		data.BoxCapacity.Value = d.enhancement_item_capacity;
		// Weekday stamina keeps its own reactive state and countdown, so it is handed the whole
		// header instead of single fields.
		data.WeekdayStamina.Setup(d);
	}

	/// <summary>
	/// Values are wrapped in ReactiveVariable and written through .Value by the Update methods;
	/// UpdateTimeStamp alone is a plain DateTime.
	/// </summary>
	public class UserData
	{
		public ReactiveVariable<int> Rank = new ReactiveVariable<int>();
		public ReactiveVariable<string> Username = new ReactiveVariable<string>();
		public ReactiveVariable<string> UserId = new ReactiveVariable<string>();
		public ReactiveVariable<string> Message = new ReactiveVariable<string>();
		public ReactiveVariable<int> PlayerLevel = new ReactiveVariable<int>();
		public ReactiveVariable<int> ExpToNextLevel = new ReactiveVariable<int>();
		public ReactiveVariable<int> CurrentExp = new ReactiveVariable<int>();
		public ReactiveVariable<long> InitialExp = new ReactiveVariable<long>();
		public ReactiveVariable<int> HeroSystemLevel = new ReactiveVariable<int>();
		public ReactiveVariable<int> CurrentFriend = new ReactiveVariable<int>();
		public ReactiveVariable<int> MaxFriend = new ReactiveVariable<int>();
		public ReactiveVariable<int> CurrentStamina = new ReactiveVariable<int>();
		public ReactiveVariable<int> MaxStamina = new ReactiveVariable<int>();
		public ReactiveVariable<int> StaminaFullRecoveryAt = new ReactiveVariable<int>();
		public ReactiveVariable<int> StaminaRecoverySec = new ReactiveVariable<int>();
		public ReactiveVariable<int> FriendPoint = new ReactiveVariable<int>();
		public ReactiveVariable<int> GameCoinPoint = new ReactiveVariable<int>();
		public ReactiveVariable<int> BillingPoint = new ReactiveVariable<int>();
		public ReactiveVariable<int> BraveCoinPoint = new ReactiveVariable<int>();
		public ReactiveVariable<int> MaxCard = new ReactiveVariable<int>();
		public ReactiveVariable<int> MaxAccessory = new ReactiveVariable<int>();
		public ReactiveVariable<int> MaxItem = new ReactiveVariable<int>();

		public WeekdayStamina WeekdayStamina = new WeekdayStamina();

		public DateTime UpdateTimeStamp = new DateTime();
		public ReactiveVariable<bool> FreeGacha = new ReactiveVariable<bool>();
		public ReactiveVariable<int> BoxCapacity = new ReactiveVariable<int>();

		public int GetDisplayBraveCoinPoint()
		{
			// Caps the displayed amount at DisplayMaxCount.BraveCoinPoint: if the cap were 99999
			// and the balance 120000, 99999 is returned. Unlike the other getters, this one reads
			// through UserManager.IData, the singleton's data, and not this object's own field.
			return Mathf.Min(DisplayMaxCount.BraveCoinPoint, UserManager.IData.BraveCoinPoint.Value);
		}

		public int GetDisplayBraveCoinPoint(int point)
		{
			return Mathf.Min(DisplayMaxCount.BraveCoinPoint, point);
		}

		public int GetDisplayGameCoinPoint()
		{
			return Mathf.Min(DisplayMaxCount.GameCoinPoint, GameCoinPoint.Value);
		}

		public int GetDisplayGameCoinPoint(int point)
		{
			return Mathf.Min(DisplayMaxCount.GameCoinPoint, point);
		}

		public int GetDisplayBillingPoint()
		{
			return Mathf.Min(DisplayMaxCount.BillingPoint, BillingPoint.Value);
		}

		public int GetDisplayBillingPoint(int point)
		{
			return Mathf.Min(DisplayMaxCount.BillingPoint, point);
		}

		public int GetDisplayFriendPoint()
		{
			return Mathf.Min(DisplayMaxCount.FriendPoint, FriendPoint.Value);
		}

		public int GetDisplayFriendPoint(int point)
		{
			return Mathf.Min(DisplayMaxCount.FriendPoint, point);
		}
	}
}
