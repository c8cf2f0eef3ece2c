/*
 * Offers a static, lazily created full-screen tap catcher that survives scene loads. ON destroys
 * any earlier prefab copy, activates the holder, instantiates the prefab under it and then applies
 * the modal flag, which shows or hides the prefab's button. OFF destroys the copy and deactivates
 * the holder. Left mouse presses go to one shared subject, so subscribers from OnTapObservable
 * keep receiving across ON and OFF cycles.
 */
using System;
using Y3.Utils;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Y3.UI {
	public class FullScreenTap : MonoBehaviour
	{
	    private Button button;
	    private Image image;
	    private bool isModal = false;
	    
	    private Subject<Unit> onTap = new Subject<Unit>();
	    
	    private Canvas canvas;
	    private GameObject root;

	    private static FullScreenTap instance;
	    
	    private static FullScreenTap Instance {
	        get {
	            if (instance == null) {
	                var go = new GameObject();
	                go.name = "FullScreenTap";
	                instance = go.AddComponent<FullScreenTap>();
	            }

	            return instance;
	        }
	    }

	    private static Canvas Canvas {
	        get { return Instance.canvas; }
	    }

	    public static bool IsModal {
	        get { return Instance.isModal; }
	        set {
	            Instance.isModal = value;
	            // button is null until the first Create, so setting IsModal before then only
	            // stores the flag.
	            if (Instance.button != null) {
	                Instance.button.gameObject.SetActive(value);
	            }
	        }
	    }

	    public static IObservable<Unit> OnTapObservable() {
	        return Instance.onTap.AsObservable();
	    }

	    public static void ON(bool isModal = true) {
	        Instance.Kill();
	        // Active first: Create finds the new root's canvas and button among active objects (OFF leaves
	        // the holder inactive).
	        Instance.gameObject.SetActive(true);
	        Instance.Create();
	        // Applied after Create because Create resets the flag to false.
	        IsModal = isModal;
	    }

	    public static void ON(Color color, bool isModal = true) {
	        ON(isModal);
	        Instance.image.color = color;
	    }

	    public static void OFF() {
	        Instance.Kill();
	        Instance.gameObject.SetActive(false);
	        IsModal = false;
	    }

	    private void Create() {
	        var res = Resources.Load<GameObject>("Layouts/Prefabs/Common/FullScreenTap");
	        root = Instantiate(res, transform, false) as GameObject;
	        DontDestroyOnLoad(gameObject);

	        canvas = root.GetComponentInChildren<Canvas>();
	        button = canvas.GetComponentInChildren<Button>();
	        image = button.GetComponentInChildren<Image>();
	        
	        SetWorldCamera(canvas);
	        
	        IsModal = false;

	        // Reports every left press, not only taps on the button. Tying the subscription to
	        // root means Kill ends it, so repeated ON calls do not stack handlers.
	        this.UpdateAsObservable()
	            .Where(_ => Input.GetMouseButtonDown(0))
		        .Subscribe(_ => { 
	                onTap.OnNext(Unit.Default);
		        })
		        .AddTo(root);
	    }

	    private void Kill() {
	        if (root != null) {
	            Destroy(root);
	        }
	    }

	    /// <summary>
	    /// Only the active scene's root objects are searched, and the first with a Camera wins even
	    /// if it is inactive. With none, the prefab's own camera setting stays.
	    /// </summary>
	    private void SetWorldCamera(Canvas canvas) {
	        Camera camera = null;
	        var scene = SceneManager.GetActiveScene();
	        foreach (var obj in scene.GetRootGameObjects()) {
	            var cam = obj.GetComponent<Camera>();
	            if (cam != null) {
	                camera = cam;
	                break;
	            }
	        }
	        if (camera != null) {
	            canvas.worldCamera = camera;
	        }
	    }
	}
}
