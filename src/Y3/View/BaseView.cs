using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Y3.View
{
    /// <summary>A page's parts that are told when the page appears, with the data it was switched to with.</summary>
    public interface IPageViewOnAppear : IEventSystemHandler
    {
        void OnAppearWindow(object data);
    }

    /// <summary>A page's parts that are told when the page has gone.</summary>
    public interface IPageViewOnDissapear : IEventSystemHandler
    {
        void OnDissapearWindow();
    }

    /// <summary>What PageViewController reads of a page.</summary>
    public interface IPageViewInteface
    {
        string WindowId { get; }
        PageView PageView { get; }
        bool IsInitialView { get; }
        bool ExecuteInitialAnimation { get; }
        PageAnimationEvent AppearAnimation { get; }
        PageAnimationEvent DissappearAnimation { get; }
    }

    /// <summary>A page's own transition: its listener hands PageViewController the animation to play.</summary>
    [Serializable]
    public class PageAnimationEvent : UnityEvent<Action<PageViewController.AnimationCallback>> { }

    /// <summary>
    /// A page of a scene: PageViewController finds the BaseViews under its scene's roots, gives each a
    /// PageView on its frame (the page's id is its WindowId, by default its object's name) and shows the
    /// initial one.
    /// </summary>
    public class BaseView : MonoBehaviour, IPageViewInteface
    {
        [SerializeField] string windowId;
        [SerializeField] bool isInitialView;
        [SerializeField] bool pagingEnable = true;
        [SerializeField] bool executeInitialAnimation;
        [SerializeField] PageAnimationEvent appearAnimation = new PageAnimationEvent();
        [SerializeField] PageAnimationEvent dissappearAnimation = new PageAnimationEvent();

        public string WindowId
        {
            get { return string.IsNullOrEmpty(windowId) ? (windowId = GetDefaultId(0)) : windowId; }
            set { windowId = value; }
        }
        public bool IsInitialView { get { return isInitialView; } set { isInitialView = value; } }
        /// <summary>False keeps the object out of the scene's pages.</summary>
        public bool PagingEnable { get { return pagingEnable; } }
        public bool ExecuteInitialAnimation { get { return executeInitialAnimation; } }
        public PageAnimationEvent AppearAnimation { get { return appearAnimation; } }
        public PageAnimationEvent DissappearAnimation { get { return dissappearAnimation; } }
        public PageView PageView { get; private set; }

        /// <summary>The object's name, numbered from 1 on when that id is taken.</summary>
        public string GetDefaultId(int number) => number == 0 ? name : name + number;

        /// <summary>
        /// The PageView is the page's frame, the object the BaseView sits in (PageViewController shows and
        /// hides it and tells the parts under it, the BaseView among them); a BaseView on a scene's root
        /// object is its own frame.
        /// </summary>
        public PageView SetupPageView()
        {
            var frame = transform.parent == null ? gameObject : transform.parent.gameObject;
            var view = frame.GetComponents<PageView>().Length > 0 ? frame.GetComponents<PageView>()[0] : frame.AddComponent<PageView>();
            view.BaseView = this;
            view.PageId = WindowId;
            return PageView = view;
        }
    }
}
