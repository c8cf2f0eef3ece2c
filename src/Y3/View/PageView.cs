/*
 * Base component for a page in a stacked page UI. On Awake it ensures a CanvasGroup is present. On
 * Start, when history is set, it registers a back-key handler that pops the controller's window
 * stack while that stack isn't empty. It also offers a static cache, shared process-wide, of
 * resources loaded by path, and a per-instance cache of each parent's descendant transforms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Y3.LocalData;
using Y3.Scene;
using Y3.Sound;
using Y3.Utils;
using biscuit.Utils;
namespace Y3.View {
    public class PageView : MonoBehaviour
    {
        public static class AnimType { public const PageViewTransitionTypeEnum.Enum None = PageViewTransitionTypeEnum.Enum.Empty; }

        public PageViewController Controller { get; set; }

        private IPageViewInteface baseView;
        public IPageViewInteface BaseView {
            get {
                return baseView;
            }
            set {
                baseView = value;
            }
        }

        //transition materials
        [SerializeField]
        private Material transitMaterial;
        public Material TransitMaterial {
            get { return transitMaterial; }
            private set { }
        }

        [SerializeField]
        private Mask mask;

        [SerializeField]
        private RawImage ri;
        [SerializeField]
        private RenderTexture rt;
        [SerializeField]
        private Texture def;

        [SerializeField]
        private CanvasGroup baseCanvasGroup;
        public CanvasGroup BaseCanvasGroup {
            get { return baseCanvasGroup; }
            private set { }
        }

        [SerializeField]
        private string pageId;
        public string PageId {
            get {
                return pageId;
            }
            set {
                pageId = value;
            }
        }

        float range;
        public float Range() {
            return range;
        }
        public void Range(float value) {
         
        }

        /// <summary>
        /// This cache is shared by every page and is never cleared, so each path is loaded from
        /// Resources once. A load that returns null is stored as null as well.
        /// </summary>
        private static Dictionary<string, UnityEngine.Object> prefabCache = new Dictionary<string, UnityEngine.Object>();
        public static void GetValue<T>(string itemkey, out T obj) where T : UnityEngine.Object
        {
            UnityEngine.Object val;
            if (!prefabCache.TryGetValue(itemkey, out val))
            {
                // The assignment inside the call sets the out parameter and caches the same object
                // in one step.
                prefabCache.Add(itemkey, obj = Resources.Load<T>(itemkey));
            }
            else
            {
                obj = (T)val;
            }
        }

        [SerializeField]
        private PageViewTransitionTypeEnum.Enum transitionType = PageViewTransitionTypeEnum.Enum.Center;
        public PageViewTransitionTypeEnum.Enum TransitionType {
            get {
                return transitionType;
            }
            set {
                transitionType = value;
            }
        }
        
        public bool history = true;
        void Awake()
        {
            baseCanvasGroup = transform.GetOrAddComponent<CanvasGroup>();
        }
        void Start()
        {
            if(history) AddHistory();
        }

        private void AddHistory() {
            // The first delegate reports whether a back press can be handled here, and gives false
            // when no controller is set or its stack is empty; the second pops a window from the
            // controller.
            SingletonMonoBehaviour<BackKeyManager>.Instance.AddBackProcess(this.gameObject,
                ()=>{
                    if(Controller == null) return false;
                    return !Controller.IsStackEmpty();
                },
                ()=>{
                    Controller.PopWindow();
                }
            );
        }

        protected Transform[] CacheChildrens(Transform parent)
        {
            // GetComponentsInChildren includes the parent itself first, so copying from index 1
            // keeps only the descendants. For example, a parent with three descendants yields four
            // entries and a result of three. Null is returned when there are none.
            var allChildrens = parent.GetComponentsInChildren<Transform>(true);
            if (allChildrens == null || allChildrens.Length <= 1) return null;
            var result = new Transform[allChildrens.Length - 1];
            System.Array.Copy(allChildrens, 1, result, 0, allChildrens.Length - 1);
            return result;
        }
        /// <summary>
        /// Keyed by parent transform. Entries last until a forceRefresh call rebuilds them, so
        /// descendants added later are otherwise not seen.
        /// </summary>
        private Dictionary<Transform, Transform[]> cacheLibrary;
        public Transform[] GetChildrens(Transform parent, bool forceRefresh = false)
        {
            if (cacheLibrary == null) cacheLibrary = new Dictionary<Transform, Transform[]>();
            Transform[] childrens = null;
            // A cached null also counts as found, so a parent that had no descendants isn't
            // rescanned unless a refresh is forced.
            if (!cacheLibrary.TryGetValue(parent, out childrens) || forceRefresh)
            {
                cacheLibrary[parent] = childrens = CacheChildrens(parent);
            }
            return childrens;
        }
    }
}
