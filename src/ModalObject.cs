using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Y3.Native;
using Y3.Sound;
using SEList = DRAVILOR.Sound.SEList;

/// <summary>
/// A dialog, built fluently and opened from the prefab path the code names (or a prefab component) into
/// ModalController's canvas. Its parts (ModalComponents) reach the callbacks by name: "base" is the
/// dialog itself, and a dialog whose prefab isn't shipped makes the parts the callers use (title, label,
/// desc, term, input, success, which succeeds; the buttons ok, which succeeds, and cancel); those besides
/// ok and cancel that OnInit leaves untouched are hidden.
/// A button part closes the dialog as its ComponentDismiss says: Success runs OnSuccess with the parts
/// ("__SPECIALPRESSED" is the button pressed), Cancel runs OnCancel; OnClose follows every close.
/// </summary>
public class ModalObject
{
    public enum ModalPriority { NORMAL, URGENT }
    public enum ModalScaleEnum { Default, NoScale }
    public enum ModalMode { NORMAL, 备考卡片装备, 备考卡片装备_不可强化 }

    public delegate void OnInitDelegate(Dictionary<string, ModalComponent> component, UnityAction OnSuccess, UnityAction OnFailure);
    public delegate void OnSuccessDelegate(Dictionary<string, ModalComponent> component);
    public delegate void OnCancelDelegate();
    public delegate void OnCloseDelegate();

    /// <summary>A button added to a Popup: its part name, label, look and how it closes the dialog.</summary>
    public class ExtraButtonData
    {
        public enum ButtonLocationEnum { AbovePrimary }
        public ButtonLocationEnum ButtonLocation;
        public ModalComponent.ComponentDissmissEnum DismissType;
        public string ComponentName;
        public string TextData;
        public PrefabTypeEnum PrefabType;
    }

    public const string PressedKey = "__SPECIALPRESSED";

    static readonly (string name, ModalComponent.ComponentDissmissEnum dismiss)[] parts =
    {
        ("title", ModalComponent.ComponentDissmissEnum.None), ("label", ModalComponent.ComponentDissmissEnum.None),
        ("desc", ModalComponent.ComponentDissmissEnum.None), ("term", ModalComponent.ComponentDissmissEnum.None),
        ("input", ModalComponent.ComponentDissmissEnum.None), ("ok", ModalComponent.ComponentDissmissEnum.Success),
        ("success", ModalComponent.ComponentDissmissEnum.Success), ("cancel", ModalComponent.ComponentDissmissEnum.Cancel),
    };

    readonly string prefabPath;
    readonly ModalComponent prefab;
    OnInitDelegate onInit;
    OnSuccessDelegate onSuccess;
    OnCancelDelegate onCancel;
    OnCloseDelegate onClose;
    ModalMode mode;
    bool dismissOnTap = true, requested, closed;
    Vector2? preferedSize;
    ModalControllerAnimation? appear, disappear;
    ModalCreatorItem[] creatorItems;
    GameObject instance, background;
    readonly HashSet<ModalComponent> wired = new HashSet<ModalComponent>();
    readonly List<ModalComponent> made = new List<ModalComponent>();

    public bool playOpenSE = true;
    public bool playSuccessCloseSE = true;
    public bool playFailCloseSE = true;

    public ModalObject(string prefabPath) { this.prefabPath = prefabPath; }
    public ModalObject(ModalComponent prefab) { this.prefab = prefab; }

    /// <summary>The dialog's parts by name, once it is open.</summary>
    public Dictionary<string, ModalComponent> Components { get; private set; }
    public ModalPriority Priority { get; private set; }

    public static ModalObject CreateModal(string prefabPath) => new ModalObject(prefabPath);

    /// <summary>
    /// A message dialog: title, text, and the ok and cancel buttons' labels (null keeps the prefab's) and
    /// callbacks. It opens on the next frame unless the caller opens it first (to set a priority or a size
    /// before).
    /// </summary>
    public static ModalObject Popup(string prefabPath, string title, string text, string okText = null, string cancelText = null,
        Action onSuccess = null, Action onCancel = null, bool dismissOnTap = true, params ExtraButtonData[] extraButtons)
    {
        var modal = new ModalObject(prefabPath).SetDontDissmissOnTap(!dismissOnTap).OnInit((component, success, failure) =>
        {
            SetText(component, "title", title);
            SetText(component, "label", text);
            SetButtonText(component, "ok", okText);
            SetButtonText(component, "cancel", cancelText);
            foreach (var extra in extraButtons ?? new ExtraButtonData[0]) AddButton(component, extra);
        });
        if (onSuccess != null) modal.OnSuccess(_ => onSuccess());
        if (onCancel != null) modal.OnCancel(() => onCancel());
        ModalController.Instance.Later(0, () => { if (!modal.requested) modal.ShowPopup(); });
        return modal;
    }

    /// <summary>
    /// A dialog offering the choices as buttons above cancel: onSelect gets the index of the choice, or -1
    /// when it is cancelled (after onCancel).
    /// </summary>
    public static ModalObject PopupExtra(string prefabPath, string title, string text, string cancelText, Action<int> onSelect,
        Action onCancel = null, bool dismissOnTap = true, params string[] choices)
    {
        var buttons = (choices ?? new string[0]).Select((choice, i) => new ExtraButtonData
        {
            ButtonLocation = ExtraButtonData.ButtonLocationEnum.AbovePrimary,
            DismissType = ModalComponent.ComponentDissmissEnum.Success,
            ComponentName = i.ToString(),
            TextData = choice,
            PrefabType = PrefabTypeEnum.GenericButton,
        }).ToArray();
        var modal = Popup(prefabPath, title, text, null, cancelText, null, () =>
        {
            onCancel?.Invoke();
            onSelect?.Invoke(-1);
        }, dismissOnTap, buttons);
        modal.onInit += (component, success, failure) => { if (component.TryGetValue("ok", out var ok)) ok.gameObject.SetActive(false); };
        return modal.OnSuccess(component =>
        {
            component.TryGetValue(PressedKey, out var pressed);
            if (pressed != null && int.TryParse(pressed.ComponentName, out var index)) onSelect?.Invoke(index);
        });
    }

    /// <summary>A dialog made of the creator parts: texts and inputs in its first view, buttons in its button row.</summary>
    public static ModalObject ModalFactory(ModalCreatorItem[] items) =>
        new ModalObject(ModalCreatorPrefabsName.ModalFlexibleCreator) { creatorItems = items };

    /// <summary>Lets the dialog's controls be used, or not (while another dialog answers for it).</summary>
    public static void ModalEnableHelper(Dictionary<string, ModalComponent> component, bool enable)
    {
        foreach (var part in component.Values.Where(p => p != null))
            foreach (var selectable in part.GetComponentsInChildren<Selectable>(true)) selectable.interactable = enable;
    }

    // Each sets its callback anew: a dialog shown again (a list's shared confirmation) gets that showing's.
    public ModalObject OnInit(OnInitDelegate callback) { onInit = callback; return this; }
    public ModalObject OnSuccess(OnSuccessDelegate callback) { onSuccess = callback; return this; }
    public ModalObject OnCancel(OnCancelDelegate callback) { onCancel = callback; return this; }
    public ModalObject OnClose(OnCloseDelegate callback) { onClose = callback; return this; }
    public ModalObject SetPriority(ModalPriority priority) { Priority = priority; return this; }
    public ModalObject OnSetModalMode(ModalMode mode) { this.mode = mode; return this; }
    public ModalObject SetDontDissmissOnTap(bool dontDismiss) { dismissOnTap = !dontDismiss; return this; }
    public ModalObject SetPreferedSize(Vector2 size) { preferedSize = size; return this; }
    /// <summary>NoScale keeps the prefab's own size.</summary>
    public ModalObject SetPreferedSize(ModalScaleEnum scale) { if (scale == ModalScaleEnum.NoScale) preferedSize = null; return this; }
    public ModalObject OnModalAppear(ModalControllerAnimation animation) { appear = animation; return this; }
    public ModalObject OnModalDisapppear(ModalControllerAnimation animation) { disappear = animation; return this; }

    /// <summary>Opens the dialog (after the delay, in seconds) over any that are open; one that was open and has closed opens again.</summary>
    public ModalObject ShowPopup(float delay = 0f)
    {
        if (requested && (!closed || ReferenceEquals(instance, null))) return this;
        requested = true;
        closed = false;
        wired.Clear();
        made.Clear();
        if (delay > 0) ModalController.Instance.Later(delay, Open);
        else Open();
        return this;
    }

    /// <summary>Opens the dialog (after the delay) on top of the dialogs open, as ShowPopup does.</summary>
    public ModalObject PushPopup(float delay = 0f) => ShowPopup(delay);

    /// <summary>Closes the dialog without success or cancel; OnClose runs. Immediately skips its closing animation.</summary>
    public void DismissPopup(bool immediately = false)
    {
        if (closed) return;
        closed = true;
        Close(immediately);
    }

    internal IEnumerable<GameObject> Objects() { yield return background; yield return instance; }

    internal void TapOutside()
    {
        if (dismissOnTap) Dismiss(ModalComponent.ComponentDissmissEnum.Cancel, null);
    }

    void Open()
    {
        if (closed) return;
        var controller = ModalController.Instance;
        var source = prefab != null ? prefab.gameObject : Resources.Load<GameObject>(prefabPath);
        if (source == null)
        {
            Debug.LogError("ModalObject: no prefab at " + prefabPath);
            return;
        }
        background = controller.Opened(this);
        instance = UnityEngine.Object.Instantiate(source, controller.transform, false);
        instance.SetActive(true);
        controller.Arrange();
        foreach (var item in creatorItems ?? new ModalCreatorItem[0]) item.Create(instance.transform);
        Components = Collect(new Dictionary<string, ModalComponent>());
        if (preferedSize != null) instance.GetComponent<RectTransform>().sizeDelta = preferedSize.Value;
        if (playOpenSE) Conductor.PlaySE(SEList.system_se_common_open);
        // A failing OnInit is logged; the dialog's buttons still work, as a prefab's wired ones would.
        try { onInit?.Invoke(Components, () => Dismiss(ModalComponent.ComponentDissmissEnum.Success, null), () => Dismiss(ModalComponent.ComponentDissmissEnum.Cancel, null)); }
        catch (Exception e) { Debug.LogException(e); }
        if (closed || instance == null) return;
        foreach (var part in made)
            if (part != null && part.GetComponents<Button>().Length == 0 && part.GetComponents<Component>().Length == 2 && part.transform.childCount == 0)
                part.gameObject.SetActive(false);
        Collect(Components);
        foreach (var part in Components.Values.Where(p => p != null && !wired.Contains(p)))
        {
            var button = part.GetComponents<Button>().FirstOrDefault();
            if (button == null) continue;
            wired.Add(part);
            button.onClick.AddListener(() => Pressed(part));
        }
        if (appear != null)
            controller.Fade(instance, 0f, 1f, appear == ModalControllerAnimation.ModalAnimFadeIn, null);
    }

    /// <summary>The parts in the dialog, and those a prefab that isn't shipped makes when asked for, by name.</summary>
    Dictionary<string, ModalComponent> Collect(Dictionary<string, ModalComponent> found)
    {
        if (instance.GetComponents<ModalComponent>().Length == 0) instance.AddComponent<ModalComponent>();
        foreach (var (name, dismiss) in parts)
        {
            if (found.ContainsKey(name) || instance.GetComponentsInChildren<ModalComponent>(true).Any(c => c.ComponentName == name)) continue;
            var part = instance.transform.Find(name);
            var component = part == null ? null : part.GetComponent<ModalComponent>();
            if (component == null || !string.IsNullOrEmpty(component.ComponentName)) continue;
            component.ComponentName = name;
            component.ComponentDismiss = dismiss;
            if (name == "ok" || name == "cancel") part.GetComponent<Button>();
            else made.Add(component);
        }
        foreach (var component in instance.GetComponentsInChildren<ModalComponent>(true))
        {
            if (string.IsNullOrEmpty(component.ComponentName))
                component.ComponentName = component.gameObject == instance ? "base" : component.name;
            if (!found.ContainsKey(component.ComponentName)) found[component.ComponentName] = component;
        }
        return found;
    }

    void Pressed(ModalComponent part)
    {
        if (part.enabled && part.ComponentDismiss != ModalComponent.ComponentDissmissEnum.None) Dismiss(part.ComponentDismiss, part);
    }

    void Dismiss(ModalComponent.ComponentDissmissEnum kind, ModalComponent pressed)
    {
        if (closed) return;
        closed = true;
        try
        {
            if (kind == ModalComponent.ComponentDissmissEnum.Success)
            {
                Components[PressedKey] = pressed;
                if (playSuccessCloseSE) Conductor.PlaySE(SEList.system_se_ok_button);
                onSuccess?.Invoke(Components);
            }
            else if (kind == ModalComponent.ComponentDissmissEnum.Cancel)
            {
                if (playFailCloseSE) Conductor.PlaySE(SEList.system_se_cancel_button);
                onCancel?.Invoke();
            }
        }
        finally { Close(false); }
    }

    void Close(bool immediately)
    {
        var controller = ModalController.Instance;
        if (controller != null) controller.Closed(this);
        if (background != null) UnityEngine.Object.Destroy(background);
        if (instance == null) return;
        Action done = () =>
        {
            if (instance != null) UnityEngine.Object.Destroy(instance);
            onClose?.Invoke();
        };
        if (disappear != null && !immediately && controller != null) controller.Fade(instance, 1f, 0f, true, done);
        else done();
    }

    static void SetText(Dictionary<string, ModalComponent> component, string name, string text)
    {
        if (component.TryGetValue(name, out var part) && part != null) part.FetchComponent<Text>().text = text;
    }

    static void SetButtonText(Dictionary<string, ModalComponent> component, string name, string text)
    {
        if (text != null && component.TryGetValue(name, out var part) && part != null)
            part.FetchComponent<Button>().GetComponentInChildren<Text>().text = text;
    }

    static void AddButton(Dictionary<string, ModalComponent> component, ExtraButtonData data)
    {
        component.TryGetValue("ok", out var primary);
        if (primary == null) component.TryGetValue("cancel", out primary);
        var parent = primary != null ? primary.transform.parent : component["base"].transform;
        var part = new ModalCreatorItem(data.PrefabType, ModalCreatorItem.PrefabLocationEnum.Button, data.ComponentName).CreateIn(parent);
        if (primary != null) part.transform.SetSiblingIndex(primary.transform.GetSiblingIndex());
        part.ComponentDismiss = data.DismissType;
        part.FetchComponent<Text>().text = data.TextData;
        component[data.ComponentName] = part;
    }
}
