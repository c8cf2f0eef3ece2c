/*
 * Drives page navigation for a scene: it collects paging-enabled views into a dictionary keyed by
 * window id, shows one page at a time with appear and disappear tweens, and keeps a stack of
 * history entries so a page can be popped back. SetupPageViews builds the dictionary. It can first
 * load extra scenes additively, and it can replay queued override commands or defer to a saved
 * history given to LoadPageStacksAndHistory. SwitchWindow and PopWindow push and pop history and
 * run the transition chain: OnExecuteDisappear hides the visible page, then OnExecuteAppear shows
 * the target. In across-scene mode, lookups, history and saved state go through every
 * SceneRootController found on the loaded scenes' root objects, which carry the same history, view
 * dictionary and animation flag.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UniRx;
using Y3.Scene;
using DG.Tweening;

namespace Y3.View
{
    public class PageViewController : MonoBehaviour
    {
        /// <summary>
        /// One navigation target: the page id to show and the data handed to its parts'
        /// OnAppearWindow.
        /// </summary>
        public class PageStack
        {
            public string target;
            public object data;

            public PageStack()
            {
            }

            /// <summary>
            /// Copies both values as given; a null data value is passed on unchanged when the page
            /// appears.
            /// </summary>
            public PageStack(string targetVal, object dataVal)
            {
                this.target = targetVal;
                this.data = dataVal;
            }
            
            public override string ToString()
            {
                return string.Format("[PageStack] {0} {1}", this.target, this.data);
            }
        }

        /// <summary>
        /// Holds saved navigation state under the keys "acrossScene", "history" and "active", which
        /// GetPageStacksAndHistory writes and LoadPageStacksAndHistory reads.
        /// </summary>
        [Serializable]
        public class StringCollectionDictionary : Utils.SerializableDictionaryBase<string, System.Collections.ICollection>
        {
        }

        /// <summary>
        /// One history record. PopWindow returns to currentId, and it uses previousStack's data
        /// when the caller passes none.
        /// </summary>
        public class PageHistory
        {
            public string currentId;
            public PageStack stack;
            public bool acrossScene;
            public string previousId;
            public PageStack previousStack;
            
            public override string ToString()
            {
                return string.Format("[PageHistory] {0}\n{1}\n{2}\n{3}\n{4}", this.currentId, this.stack, this.acrossScene, this.previousId, this.previousStack);
            }
        }

        /// <summary>
        /// Queued request to open a page by its id string during setup; the constructor leaves the
        /// PageView reference null, and only targetStr and data are read when the queue is
        /// replayed.
        /// </summary>
        public struct PageOverrideCommand
        {
            public string targetStr;
            public PageView target;
            public object data;

            public PageOverrideCommand(string targetValue, object dataValue = null)
            {
                this.target = null;
                this.targetStr = targetValue;
                this.data = dataValue;
            }
            
            public override string ToString()
            {
                return "[PageOverrideCommand] " + this.targetStr + " " + this.data;
            }
        }

        /// <summary>
        /// Newest entry on top; pushed by SwitchWindow when a sender is given, popped by PopWindow.
        /// </summary>
        private Stack<PageHistory> pageHistory = new Stack<PageHistory>();
        /// <summary>
        /// Null until SetupPageViews or LoadPageStacksAndHistory creates it; the public switch
        /// methods return early while it is null.
        /// </summary>
        private Dictionary<string, PageView> viewList;
        /// <summary>
        /// Set while a transition runs; SwitchWindow and PopWindow do nothing while it is true, so
        /// input during a tween is dropped.
        /// </summary>
        private bool isAnimating = false;
        /// <summary>
        /// Recorded only when setup runs with an override queue or a pending restore, where it is
        /// the start page for replay or the fallback for an empty saved history.
        /// </summary>
        private string initialView;
        /// <summary>
        /// Non-null while a restore is pending; setup then keeps every new page hidden so the
        /// restore decides what shows.
        /// </summary>
        private StringCollectionDictionary loadingStacksAndHistory;
        /// <summary>
        /// Cached list of SceneRootController instances across all loaded scenes; rebuilt only when
        /// SetupSceneRoots is forced.
        /// </summary>
        private List<SceneRootController> sceneRoots;
        [SerializeField]
        private bool disablePageView = false;
        [SerializeField]
        private ScenePathList.ShortCuts[] additionalSceneLoad;
        /// <summary>
        /// False until every additional scene has finished loading; the deferred restore in
        /// LoadPageStacksAndHistory waits on it.
        /// </summary>
        private bool allLoaded = false;

        /// <summary>
        /// Commands collected by AddPageOverride; SetupPageViews takes and clears the queue when it
        /// builds a fresh view dictionary.
        /// </summary>
        private Queue<PageOverrideCommand> pageOverrideCmd;

        public Dictionary<string, PageView> PageViewList
        {
            get
            {
                return this.viewList;
            }
        }

        /// <summary>
        /// Selects the across-scene path in PopWindow and GetPageStacksAndHistory; set by
        /// SwitchWindowAcrossScene and by a restore.
        /// </summary>
        private bool isUsingAcrossScene;

        /// <summary>
        /// Looks in this controller's dictionary first and only then searches the other scene
        /// roots, returning null when no root has the id.
        /// </summary>
        public PageView GetPageView(string pageId)
        {
            PageView ret;
            if(PageViewList.TryGetValue(pageId, out ret))
            {
                return ret;
            }

            // The cross-scene search reads sceneRoots, so the cache must exist before it runs.
            this.SetupSceneRoots();

            SceneRootController trashIt;
            GetPageViewAcrossScene(pageId, out ret, out trashIt);

            return ret;
        }

        /// <summary>
        /// Commands only take effect if queued before SetupPageViews creates the view dictionary.
        /// </summary>
        public void AddPageOverride(PageOverrideCommand command)
        {
            this.pageOverrideCmd = this.pageOverrideCmd ?? new Queue<PageOverrideCommand>();
            this.pageOverrideCmd.Enqueue(command);
        }

        /// <summary>
        /// Returns references to the live history stacks, not copies, so later navigation changes
        /// what the returned dictionary holds.
        /// </summary>
        public StringCollectionDictionary GetPageStacksAndHistory()
        {
            if (this.isUsingAcrossScene)
            {
                var result = new StringCollectionDictionary();
                // Only the key's presence matters; LoadPageStacksAndHistory checks ContainsKey to
                // pick the across-scene restore.
                result.Add("acrossScene", null);
                this.SetupSceneRoots();
                var histories = new List<Stack<PageHistory>>();
                string activeId = null;
                var lastVal = this.GetCurrentActiveWindow();
                var pageId = lastVal == null ? null : lastVal.PageId;
                foreach (var root in this.sceneRoots)
                {
                    // One stack per root in scene order; the restore matches each stack back to a
                    // root by its newest entry's target page.
                    histories.Add(root.pageHistory);
                    if (pageId != null && root.pageHistory.Count > 0 && root.viewList.ContainsKey(pageId))
                    {
                        // Last() on a Stack enumerates from the top, so this is the bottom
                        // (earliest pushed) entry's target; if several roots own the active page,
                        // the last one wins.
                        activeId = root.pageHistory.Last().stack.target;
                    }
                }
                result.Add("history", histories);
                result.Add("active", new List<string>() { activeId });
                return result;
            }
            else
            {
                var result = new StringCollectionDictionary();
                result.Add("history", this.pageHistory);
                return result;
            }
        }

        /// <summary>
        /// Default hide: starts the page's range at 0 and tweens it to 1 with zero duration, so the
        /// page switches with no visible fade.
        /// </summary>
        private static Tween OnDefaultDissapear(PageView i)
        {
            i.Range(0);

            return DOTween.To(i.Range, i.Range, 1f, 0);
        }

        /// <summary>
        /// Default show, the reverse of the hide: range 1 to 0, the same direction as the
        /// half-second initial animation in SetupPageViews.
        /// </summary>
        private static Tween OnDefaultAppear(PageView i)
        {
            i.Range(1);

            return DOTween.To(i.Range, i.Range, 0, 0);
        }

        public List<BaseView> GetBaseViewList()
        {
			return null;
        }

        /// <summary>
        /// Call before SetupPageViews: the non-null dictionary created here makes setup skip the
        /// override replay, and the pending data makes it hide every page so this method can show
        /// the restored one.
        /// </summary>
        public void LoadPageStacksAndHistory(StringCollectionDictionary data)
        {
            this.loadingStacksAndHistory = data;
            var across = this.loadingStacksAndHistory.ContainsKey("acrossScene");
            this.viewList = new Dictionary<string, PageView>();
            // Waits for a LateUpdate with no scene transfer running and all additional scenes
            // loaded, samples the page count, waits one more frame, and runs once only if at least
            // one page is registered.
            Observable.EveryLateUpdate().Where(_ => !SceneTransfer.SceneIsTransferring && this.allLoaded).Select(_ => this.viewList.Count).DelayFrame(1).Where(arg => arg > 0).Take(1).Subscribe(
                obj =>
                {
                    if (this.loadingStacksAndHistory != null)
                    {
                        if (across)
                        {
                            // Marks every root as across-scene so their pops and saves take the
                            // cross-scene path.
                            this.SetupSceneRoots(true, false);
                            var allStacks = (this.loadingStacksAndHistory["history"] as List<Stack<PageHistory>>);
                            // The saved active page id; it only selects which root's page is
                            // shown, not which page.
                            var pageId = (this.loadingStacksAndHistory["active"] as List<string>)[0];
                            PageView popTo = null;
                            foreach (var stacks in allStacks)
                            {
                                if (stacks.Count > 0)
                                {
                                    var lastVal = stacks.Peek();
                                    PageView acrossPageView;
                                    SceneRootController root;
                                    this.GetPageViewAcrossScene(lastVal.stack.target, out acrossPageView, out root);
                                    // Each saved stack goes back to the root that owns its newest
                                    // entry's target page; a stack whose page no loaded root has is
                                    // skipped.
                                    if (root == null)
                                    {
                                        continue;
                                    }
                                    // The root takes over the saved stack object itself, replacing
                                    // its current history.
                                    root.pageHistory = stacks;
                                    root.isUsingAcrossScene = true;
                                    if (pageId != null && root.viewList.ContainsKey(pageId))
                                    {
                                        popTo = acrossPageView;
                                    }
                                }
                            }

                            // When no root owns the saved active page, nothing is shown and the
                            // pending data stays set.
                            if (popTo != null)
                            {
                                var toShow = popTo;
                                // The newest entry, the one popped below, supplies the data passed
                                // to the restored page's parts.
                                var lastVal = popTo.Controller.pageHistory.Peek();
                                toShow.gameObject.SetActive(true);
                                toShow.GetChildrens(toShow.transform).ToList().ForEach(trans =>
                                {
                                    ExecuteEvents.Execute<IPageViewOnAppear>(trans.gameObject, null, (b, c) => b.OnAppearWindow(lastVal.stack.data));
                                });
                                // Pops the entry just shown so the next back step goes to the
                                // entry beneath it.
                                popTo.Controller.pageHistory.Pop();
                                this.loadingStacksAndHistory = null;
                            }
                        }
                        else
                        {
                            // Adopts the saved stack object as this controller's history.
                            this.pageHistory = this.loadingStacksAndHistory["history"] as Stack<PageHistory>;
                            // Last() yields the bottom (earliest pushed) entry of the stack; an
                            // empty history falls back to initialView with null data.
                            var lastVal = this.pageHistory.Count > 0 ? this.pageHistory.Last() : null;
                            var prev = lastVal == null || lastVal.previousStack == null ? null : lastVal.previousStack.data;
                            var target = lastVal == null ? this.initialView : lastVal.stack.target;
                            this.viewList[target].gameObject.SetActive(true);
                            this.viewList[target].GetChildrens(this.viewList[target].transform).ToList().ForEach(
                                trans =>
                                {
                                    ExecuteEvents.Execute<IPageViewOnAppear>(trans.gameObject, null, (b, c) => b.OnAppearWindow(prev));
                                }
                            );
                            this.loadingStacksAndHistory = null;
                        }
                    }
                }
            ).AddTo(this.gameObject);
        }

        /// <summary>
        /// Runs in up to three phases: start loading any additional scenes, create the view
        /// dictionary (arming the override replay if commands are queued), then register every
        /// paging-enabled BaseView in this controller's scene.
        /// </summary>
        public void SetupPageViews()
        {
            if (this.disablePageView)
            {
                return;
            }

            if (!this.allLoaded)
            {
                // With nothing extra to load, setup counts as complete at once.
                if (this.additionalSceneLoad == null || this.additionalSceneLoad.Length <= 0)
                {
                    this.allLoaded = true;
                }
                else
                {
                    if (this is SceneRootController)
                    {
                        (this as SceneRootController).ShowLoading();
                    }
                    var list = new List<Guid>();
                    foreach (var sc in this.additionalSceneLoad)
                    {
                        // Each iteration declares its own guid, so each completion callback
                        // removes only its own load from the list.
                        var guid = new Guid();
                        // Loads are created without starting, so the list holds every GUID before
                        // any load can finish and empty it early.
                        guid = SceneTransfer.LoadSceneAdditive(ScenePathList.GetScenePath(sc), obj =>
                        {
                            list.Remove(guid);
                            if (list.Count <= 0)
                            {
                                this.allLoaded = true;
                                // Once the last load finishes: refresh the root cache to include
                                // the new scenes, drop the dictionary, and rerun setup, which
                                // skips loading now that allLoaded is set and registers the views
                                // again.
                                this.SetupSceneRoots(forced: true);
                                this.viewList = null;
                                this.SetupPageViews();

                                if (this is SceneRootController)
                                {
                                    (this as SceneRootController).HideLoding();
                                }
                            }
                        }, autoStartDoload: false);
                        list.Add(guid);
                    }

                    // Starts every queued load on the next frame, after the foreach has added all
                    // GUIDs.
                    Observable.NextFrame().Subscribe(_ =>
                    {
                        foreach (var sc in list)
                        {
                            SceneTransfer.StartSceneLoad(sc);
                        }
                    });
                }
            }

            // Captured before the queue is cleared below, so the scan still knows an override is
            // pending.
            var hasOverride = this.pageOverrideCmd != null;
            if (this.viewList == null)
            {
                this.viewList = new Dictionary<string, PageView>();
                if (this.pageOverrideCmd != null)
                {
                    // Takes the queue so a later setup call cannot replay it twice.
                    var pageOverrideBackup = this.pageOverrideCmd;
                    this.pageOverrideCmd = null;
                    // Waits until the page count is above zero and has held steady for a frame,
                    // then replays the queue once.
                    this.ObserveEveryValueChanged(arg => arg.viewList.Count).ThrottleFrame(1).Where(arg => arg > 0).Take(1).Subscribe(obj =>
                    {
                        PageOverrideCommand? from = null;
                        string pageId = this.initialView;
                        while (pageOverrideBackup.Count > 0)
                        {
                            var val = pageOverrideBackup.Dequeue();
                            var lastVal = pageOverrideBackup.Count == 0;
                            if (!lastVal)
                            {
                                // Earlier commands only add history; the page id moves forward to
                                // the command's target.
                                this.pageHistory.CreateAndPush(pageId, from == null ? null : new PageStack(from.Value.targetStr, from.Value.data));
                                pageId = val.targetStr;
                            }
                            else
                            {
                                // The last command also becomes the visible page and receives its
                                // own data.
                                this.pageHistory.CreateAndPush(pageId, from == null ? null : new PageStack(from.Value.targetStr, from.Value.data));
                                this.viewList[val.targetStr].gameObject.SetActive(true);
                                this.viewList[val.targetStr].GetChildrens(this.viewList[val.targetStr].transform).ToList().ForEach(trans =>
                                {
                                    ExecuteEvents.Execute<IPageViewOnAppear>(trans.gameObject, null, (b, c) => b.OnAppearWindow(val.data));
                                });
                            }
                            // The previous command supplies the PageStack for the next pushed
                            // entry.
                            from = val;
                        }

                        pageOverrideBackup = null;
                    });
                }
            }
            var scene = this.gameObject.scene;
            var counter = 0;
            // Scans the whole scene, including inactive objects, so pages start hidden or shown
            // only by this controller.
            foreach(var rootGameObject in scene.GetRootGameObjects())
            {
                var children = rootGameObject.GetComponentsInChildren<BaseView>(true);
                foreach (var child in children)
                {
                    if (!child.PagingEnable)
                    {
                        continue;
                    }

                    PageView view;
                    // A view set up earlier, as on the rerun after additional scenes load, is
                    // registered again without touching its visibility.
                    if (child.PageView != null)
                    {
                        this.viewList[child.WindowId] = child.PageView;
                        child.PageView.Controller = this;
                    }
                    else
                    {
                        // The object is switched on before SetupPageView runs; the visibility
                        // rules below then set its final state.
                        child.gameObject.SetActive(true);

                        view = child.SetupPageView();
                        counter = 0;
                        // A duplicate id logs an error and tries GetDefaultId with 1, 2 and so on
                        // until it finds a free key, so two views are never registered under one
                        // id.
                        while (this.viewList.ContainsKey(child.WindowId))
                        {
                            Debug.LogError("PageViewID [" + child.WindowId + "] " + child + " が同じものが存在します。直してください！");
                            child.WindowId = child.GetDefaultId(++counter);
                        }

                        this.viewList[child.WindowId] = view;
                        view.Controller = this;

                        var initialAct = view.BaseView.IsInitialView;

                        // Normal start: every view flagged as initial is shown and notified with
                        // null data, so more than one can be visible.
                        if (!hasOverride && this.loadingStacksAndHistory == null)
                        {
                            view.gameObject.SetActive(initialAct);

                            if (initialAct)
                            {
                                view.GetChildrens(view.transform).ToList().ForEach(trans =>
                                {
                                    ExecuteEvents.Execute<IPageViewOnAppear>(trans.gameObject, null, (b, c) => b.OnAppearWindow(null));
                                });
                                // The fade-in blocks raycasts and sets isAnimating for half a
                                // second, so switches and pops are ignored until it completes.
                                if (view.BaseView.ExecuteInitialAnimation)
                                {
                                    view.gameObject.SetActive(true);
                                    view.BaseCanvasGroup.blocksRaycasts = false;
                                    this.isAnimating = true;
                                    view.Range(1);
                                    DOTween.To(view.Range, view.Range, 0, 0.5f).OnComplete(() =>
                                    {
                                        view.BaseCanvasGroup.blocksRaycasts = true;
                                        this.isAnimating = false;
                                    });
                                }
                            }
                        }
                        else
                        {
                            // With an override or a restore pending, all pages start hidden; if
                            // several are flagged initial, the last one scanned becomes
                            // initialView.
                            view.gameObject.SetActive(false);
                            if(initialAct)
                            {
                                this.initialView = view.PageId;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// False while a transition is running, even with no history.
        /// </summary>
        public bool IsStackEmpty()
        {
            return this.pageHistory.Count == 0 && !this.isAnimating;
        }

        public void PopWindow()
        {
            this.PopWindow(null);
        }

        /// <summary>
        /// Ignored when there is no history or a transition is running. Data falls back from the
        /// argument, to the popped entry's previous data, to null.
        /// </summary>
        public void PopWindow(object data)
        {
            if (this.pageHistory.Count <= 0 || this.isAnimating)
            {
                return;
            }
            // The entry is removed before switching; the switch gets a null sender, so it pushes
            // no new history.
            var last = this.pageHistory.Pop();
            if (this.isUsingAcrossScene)
            {
                this.SwitchWindowAcrossScene(last.currentId, null, data == null ? (last.previousStack == null ? data : last.previousStack.data) : data);
            }
            else
            {
                this.SwitchWindow(last.currentId, null, data == null ? (last.previousStack == null ? data : last.previousStack.data) : data);
            }
        }

        /// <summary>
        /// Returns the first active page: other roots' pages come first in across-scene mode, then
        /// this controller's; null if none is active.
        /// </summary>
        public PageView GetCurrentActiveWindow()
        {
            this.SetupSceneRoots();

            if (this.isUsingAcrossScene)
            {
                foreach (var root in this.sceneRoots)
                {
                    foreach (var pair in root.viewList)
                    {
                        if (pair.Value.gameObject.activeSelf)
                        {
                            return pair.Value;
                        }
                    }
                }
            }

            foreach (var pair in this.viewList)
            {
                if (pair.Value.gameObject.activeSelf)
                {
                    return pair.Value;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Local switch only; the page id must belong to this controller's dictionary.
        /// </summary>
        public void SwitchWindow(string pageId, PageView sender, object data = null)
        {
            if (this.viewList == null)
            {
                return;
            }
            var toActiveWindow = this.viewList[pageId];
            if (toActiveWindow == null)
            {
                return;
            }
            this.SwitchWindow(toActiveWindow, sender, data, null);
        }

        /// <summary>
        /// Returns the first root of type T in scene-load order, or null.
        /// </summary>
        public T GetSceneRootControllerAcrossScene<T>() where T : SceneRootController
        {
            this.SetupSceneRoots();
            foreach (var root in this.sceneRoots)
            {
                if (root is T)
                {
                    return root as T;
                }
            }
            return null;
        }

        /// <summary>
        /// Reuses the cache unless forced. The across flag still marks cached roots, and a rebuild
        /// only finds SceneRootController components on scene root objects, not on their children.
        /// </summary>
        private void SetupSceneRoots(bool across = false, bool forced = false)
        {
            if (this.sceneRoots != null && !forced)
            {
                if (across)
                {
                    foreach (var root in this.sceneRoots)
                    {
                        root.isUsingAcrossScene = true;
                    }
                }
                return;
            }
            this.sceneRoots = new List<SceneRootController>();

            for (int i = 0; i < SceneManager.sceneCount; ++i)
            {
                var scene = SceneManager.GetSceneAt(i);
                var roots = scene.GetRootGameObjects();
                foreach (var root in roots.Select(arg => arg.GetComponent<SceneRootController>()).Where(arg => arg != null))
                {
                    this.sceneRoots.Add(root);
                    if (across)
                    {
                        root.isUsingAcrossScene = true;
                    }
                }
            }
        }

        /// <summary>
        /// Both outputs stay null when no root has the id; the first root in scene order that has
        /// it wins. The root cache must be set up first.
        /// </summary>
        private void GetPageViewAcrossScene(string pageId, out PageView v, out SceneRootController c)
        {
            v = null;
            c = null;
            foreach (var root in this.sceneRoots)
            {
                if (root.viewList.TryGetValue(pageId, out v))
                {
                    c = root;
                    return;
                }
            }
        }

        /// <summary>
        /// Marks both the owning root and this controller as across-scene, so later pops and saves
        /// go through the root histories.
        /// </summary>
        public void SwitchWindowAcrossScene(string pageId, PageView sender, object data = null)
        {
            if (this.viewList == null)
            {
                return;
            }

            this.SetupSceneRoots();

            PageView toActiveWindow;
            SceneRootController root;

            this.GetPageViewAcrossScene(pageId, out toActiveWindow, out root);

            if (toActiveWindow == null) return;

            root.isUsingAcrossScene = true;
            this.isUsingAcrossScene = true;

            this.SwitchWindow(toActiveWindow, sender, data, root);
        }

        /// <summary>
        /// Shows the page with raycasts blocked until its appear tween completes; the completion
        /// clears this controller's isAnimating, which ends the lock SwitchWindow set.
        /// </summary>
        private void OnExecuteAppear(PageView toActiveWindow, object data = null)
        {
            Action OnComplete = () =>
            {
                toActiveWindow.BaseCanvasGroup.blocksRaycasts = true;

                this.isAnimating = false;
            };

            toActiveWindow.gameObject.SetActive(true);
            toActiveWindow.BaseCanvasGroup.blocksRaycasts = false;
            toActiveWindow.GetChildrens(toActiveWindow.transform).ToList().ForEach(trans =>
            {
                if (trans != null)
                {
                    ExecuteEvents.Execute<IPageViewOnAppear>(trans.gameObject, null, (b, c) => b.OnAppearWindow(data));
                }
            });

            AnimationCallback anim = null;
            // A custom appear animation is used only when the event has persistent listeners; its
            // listener hands back the tween factory through the callback. Transition type None
            // skips any animation and completes at once.
            if (toActiveWindow.BaseView.AppearAnimation.GetPersistentEventCount() > 0 && toActiveWindow.TransitionType != PageView.AnimType.None)
            {
                toActiveWindow.BaseView.AppearAnimation.Invoke(obj => anim = obj);
            }
            else if (toActiveWindow.TransitionType != PageView.AnimType.None)
            {
                anim = OnDefaultAppear;
            }

            if (anim != null)
            {
                anim(toActiveWindow).OnComplete(() =>
                {
                    OnComplete();
                });
            }
            else
            {
                OnComplete();
            }
        }

        /// <summary>
        /// Each page in the list is hidden after its own tween; the first hide to complete starts
        /// the target's appear, and later ones do not. An empty list does nothing, so SwitchWindow
        /// shows the page itself in that case.
        /// </summary>
        private void OnExecuteDisappear(List<PageView> activePage, PageView toActiveWindow, object data = null)
        {
            // Guards the appear so it runs once, however many pages are hidden.
            var doOnce = false;
            var OnComplete = new Action<PageView>(t =>
            {
                t.GetChildrens(t.transform).ToList().ForEach(trans =>
                {
                    if (trans != null)
                    {
                        ExecuteEvents.Execute<IPageViewOnDissapear>(trans.gameObject, null, (b, c) => b.OnDissapearWindow());
                    }
                });

                t.gameObject.SetActive(false);

                if (!doOnce)
                {
                    doOnce = true;
                    this.OnExecuteAppear(toActiveWindow, data);
                }
            });

            foreach (var i in activePage)
            {
                i.BaseCanvasGroup.blocksRaycasts = false;

                AnimationCallback anim = null;
                // Same choice as the appear path: custom tween from the event, the default
                // zero-length tween, or none for transition type None.
                if (i.BaseView.DissappearAnimation.GetPersistentEventCount() > 0 && i.TransitionType != PageView.AnimType.None)
                {
                    i.BaseView.DissappearAnimation.Invoke(obj => anim = obj);
                }
                else if (i.TransitionType != PageView.AnimType.None)
                {
                    anim = OnDefaultDissapear;
                }

                if (anim != null)
                {
                    Action done = () =>
                    {
                        OnComplete(i);
                    };
                    anim(i).OnComplete(() =>
                    {
                        done();
                    });
                }
                else
                {
                    // Without an animation, the page is hidden at once, and the appear chain may
                    // start before the loop ends.
                    OnComplete(i);
                }
            }
        }

        /// <summary>
        /// Searches from the newest entry and returns the first whose forward target is pageId, or
        /// null.
        /// </summary>
        public void GetStack(string pageId, out PageHistory stack)
        {
            stack = this.pageHistory.FirstOrDefault(arg => arg.stack.target == pageId);
        }

        /// <summary>
        /// Refuses to run while this controller or the target's root is mid-transition or lacks a
        /// view dictionary. Otherwise it records history, locks with isAnimating, and hides the
        /// visible page before showing the target.
        /// </summary>
        public void SwitchWindow(PageView toActiveWindow, PageView sender, object data = null, SceneRootController root = null)
        {
            if (this.isAnimating)
            {
                return;
            }

            if (root != null && root.isAnimating)
            {
                return;
            }

            if (this.viewList == null)
            {
                return;
            }

            if (root != null && root.viewList == null)
            {
                return;
            }

            // A null sender, as PopWindow passes, switches without recording history.
            if (sender != null)
            {
                if(root != null)
                {
                    // Across-scene entries go on the owning root's stack; this controller's stack
                    // is passed along as a further argument.
                    root.pageHistory.CreateAndPush(sender.PageId, new PageStack(toActiveWindow.PageId, data), this.pageHistory);
                }
                else
                {
                    this.pageHistory.CreateAndPush(sender.PageId, new PageStack(toActiveWindow.PageId, data));
                }
            }

            this.isAnimating = true;

            var allNotActive = false;

            var toHide = new List<PageView>();
            // All stops at the first visible page, so toHide holds at most one view, and
            // allNotActive is true only when none of this controller's pages is visible.
            allNotActive = this.viewList.All(viewPair =>
            {
                var v = viewPair.Value;
                var hidden = !v.gameObject.activeSelf;
                if (!hidden)
                {
                    toHide.Add(v);
                }
                return hidden;
            });

            this.OnExecuteDisappear(toHide, toActiveWindow, data);


            // With nothing to hide, the disappear step never reaches the appear, so the target is
            // shown directly with no tween and the lock is released at once.
            if (allNotActive)
            {
                toActiveWindow.gameObject.SetActive(true);
                toActiveWindow.GetChildrens(toActiveWindow.transform).ToList().ForEach(trans =>
                {
                    ExecuteEvents.Execute<IPageViewOnAppear>(trans.gameObject, null, (b, c) => b.OnAppearWindow(data));
                });
                this.isAnimating = false;
            }
        }

        public void ClearHistory()
        {
            if (this.pageHistory != null && this.pageHistory.Count > 0)
            {
                this.pageHistory.Clear();
            }
        }

        /// <summary>
        /// Default cancel handling steps back one page with no data override.
        /// </summary>
        public virtual void OnCancel()
        {
            this.PopWindow();
        }

        /// <summary>
        /// A tween factory for one page; the tween's completion continues the appear or disappear
        /// chain.
        /// </summary>
        [Serializable]
        public delegate Tween AnimationCallback(PageView i);
    }
}
