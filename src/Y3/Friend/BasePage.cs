/*
 * Base for the friend screen's pages. It exposes a stream that subclasses push a UserInfoData into
 * when a profile should open, and empty appear and disappear hooks for them to override.
 */
using System;
using UniRx;
using UnityEngine;
using Y3.Data;
using Y3.View;

namespace Y3.Friend
{
	public class BasePage : BaseView, IPageViewOnAppear, IPageViewOnDissapear
	{
		[SerializeField]
		protected BasePage nextPage;

		protected Subject<UserInfoData> onProfileObserver = new Subject<UserInfoData>();

		public IObservable<UserInfoData> AsProfileObserver()
		{
			return onProfileObserver.AsObservable();
		}

		#region IPageViewOnAppear, IPageViewOnDissapear

		public virtual void OnAppearWindow(object data)
		{
		}

		public virtual void OnDissapearWindow()
		{
		}

		#endregion
	}
}
