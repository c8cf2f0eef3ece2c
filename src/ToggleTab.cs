/*
 * Runs a tab bar: each tab is a Toggle with a Y3Toggle, stored in toggleList under its page number
 * and joined to one ToggleGroup. Start registers the child toggles, and CreateToggle instantiates
 * and registers new ones. Any value change on a tab locks the toggles gathered in Start for 500 ms
 * and emits that tab through OnPageChangedAsObservable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(ToggleGroup))]
public class ToggleTab : MonoBehaviour
{
	[SerializeField]
    private ToggleGroup toggleGroup;
	[SerializeField]
	private Toggle firstActiveToggle;
	public Toggle FirstActiveToggle{
		get{ return this.firstActiveToggle; }
		set{ this.firstActiveToggle = value; }
	}
	[SerializeField]
	private Toggle togglePrefabObject;
	[SerializeField]
	private Toggle[] togglePrefabObject3Type;
	private Dictionary<int, Y3Toggle> toggleList = new Dictionary<int,Y3Toggle> ();
	public Y3Toggle ActiveToggle{get; private set;}
	private Subject<Y3Toggle> subject = new Subject<Y3Toggle> ();

    private int pageCounter=0;
	private List<Toggle >list = new List<Toggle > ();
	// Use this for initialization
	public void Start ()
	{
		if (this.toggleGroup == null) {
			this.toggleGroup = GetComponent<ToggleGroup> ();
			if (this.toggleGroup == null) {
				throw new UnityException ("ToggleGroupが必要");
			}
		}
        // Disposes the subject when this component's GameObject is destroyed.
        subject.AddTo(this);

		list = this.GetComponentsInChildren<Toggle> (true).ToList ();
        // Largest world x comes first, so auto-numbered tabs count from the right: tabs at x 0,
        // 100 and 200 with PageNo -1 get pages 2, 1 and 0.
        list.Sort((x,y)=> y.transform.position.x.CompareTo(x.transform.position.x));

        bool isOn=false;
        foreach (var l in list)
        {
            if (firstActiveToggle == l)
            {
                isOn = true;
                
            }
            else {
                isOn = false;
            }

            var t = l.GetComponent<Y3Toggle>();
            RegisterToggle(t, t.PageNo, isOn);
        }
	}

	/// <summary>
	/// A pageno of -1 takes the next pageCounter value. ActiveToggle is set only here, never on
	/// later clicks.
	/// </summary>
	public void RegisterToggle(Y3Toggle t, int pageno=-1,  bool isOn = false, bool isInsert = false){
		if (t == null) {
			throw new UnityException ("Toggle need to have Y3Toggle Script");
		}
		if (pageno == -1) {
			pageno = this.pageCounter++;
		}
		if (isOn) {
			ActiveToggle = t;
		}
		t.PageNo = pageno;
		t.Toggle.isOn = t.IsOn = isOn;

		// onValueChanged fires for both on and off, so a tab switch emits both tabs; the
		// subscription ends with the tab's GameObject.
		t.Toggle.onValueChanged.AsObservable ()
            .DistinctUntilChanged()
            .Subscribe (
                obj => {
                    ChangeEnable(false);
                    Observable.Timer(System.TimeSpan.FromMilliseconds(500)).Subscribe(
                        _=>ChangeEnable(true)).AddTo(this);
                    subject.OnNext(t);
                }).AddTo (t.gameObject);
		
		t.gameObject.transform.SetSiblingIndex (pageno);
		t.Toggle.group = this.toggleGroup;
		this.toggleGroup.RegisterToggle (t.Toggle);
		// Keeps the highest-keyed tab object last by swapping page, view, state and label with the
		// new one: with pages 0-2 and idx 3, the old object becomes page 3 showing the new label,
		// and the new object becomes page 2 showing the old label. CreateToggle requests this only
		// when two or more tabs exist.
		if (isInsert) {
			Y3Toggle Yt = null;
			foreach (KeyValuePair<int, Y3Toggle> keyVal in toggleList) {
				if (Yt == null) {
					Yt = keyVal.Value;
				} else if (keyVal.Key > Yt.PageNo) {
					Yt = keyVal.Value;
				}
			}
			Yt.Swap (t);
			this.toggleList [Yt.PageNo] = Yt;
			this.toggleList [t.PageNo] = t;
			Yt.transform.SetSiblingIndex (Yt.PageNo);
			t.transform.SetSiblingIndex (t.PageNo);
		} else {
			this.toggleList [pageno] = t;
		}
	}

    /// <summary>
    /// The null check skips toggles destroyed since Start.
    /// </summary>
    private void ChangeEnable(bool boo)
    {
        list.ForEach(toggle => { if (toggle != null) toggle.enabled = boo; });
    }

    /// <summary>
    /// With togglePrefabObject3Type filled, element 0 builds the first tab, element 2 the second,
    /// and element 1 every later tab or any justOne tab; otherwise togglePrefabObject is cloned,
    /// and null is returned if both are null.
    /// </summary>
    public Toggle CreateToggle(int idx, bool isOn = false, string labelText = null, bool justOne = false)
    {
        if (this.togglePrefabObject == null && this.togglePrefabObject3Type == null)
        {
            return null;
        }
        if (this.togglePrefabObject3Type != null && this.togglePrefabObject3Type.Length > 0)
        {
            Toggle tgPrefab = this.toggleList.Count == 0 ? this.togglePrefabObject3Type[0] : this.togglePrefabObject3Type[2];
            bool isInsert = this.toggleList.Count >= 2;
            if (isInsert) tgPrefab = this.togglePrefabObject3Type[1];
            if (justOne) tgPrefab = this.togglePrefabObject3Type[1];
            var t = GameObject.Instantiate(tgPrefab) as Toggle;
            t.gameObject.SetActive(true);
            var view = t.transform as RectTransform;
            view.SetParent(transform, false);
            var tgMenu = t.GetComponent<Y3Toggle>();
            if (tgMenu != null)
            {
                tgMenu.SetLabelText(labelText);
            }
            RegisterToggle(tgMenu, idx, isOn, isInsert);
            return t;
        }

        var toggle = GameObject.Instantiate(this.togglePrefabObject) as Toggle;
        toggle.gameObject.SetActive(true);
        var toggleView = toggle.transform as RectTransform;
        toggleView.SetParent(transform, false);
        var yToggle = toggle.GetComponent<Y3Toggle>();
        if (yToggle != null)
        {
            yToggle.SetLabelText(labelText);
        }
        RegisterToggle(yToggle, idx, isOn);
        return toggle;
    }

    /// <summary>
    /// pageCounter and the list from Start are not reset.
    /// </summary>
    public void ClearChild()
    {
        foreach (var child in toggleList)
        {
            Destroy(child.Value.gameObject);
        }
        toggleList.Clear();
    }

    public IObservable<Y3Toggle> OnPageChangedAsObservable()
    {
        return subject.AsObservable();
    }

    /// <summary>
    /// Ignores unknown, null or already-on pages; setting IsOn raises onValueChanged, so the switch
    /// is emitted like a click.
    /// </summary>
    public void SetChangePage(int pageno)
    {
        if (toggleList.ContainsKey(pageno) == false)
        {
            return;
        }
        var toggle = toggleList[pageno];
        if (toggle == null || toggle.IsOn)
        {
            return;
        }
        toggleGroup.SetAllTogglesOff();
        toggle.IsOn = true;
    }

}
