/*
 * Shows a badge on a button and clears it when the button is clicked. The flag is static, so
 * ShowBadge on one instance is remembered by every instance, and Awake applies it to any button
 * created later.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3.Sound;
using Y3.Utils;
using DRAVILOR.Sound;

/// <summary>
/// ブレイブガチャボタン
/// </summary>
public class BraveButton : MonoBehaviour
{
    [SerializeField, Tooltip("バッジ")]
    Image badge;

    [SerializeField, Tooltip("ボタン")]
    public Button button;

    /// <summary>奇跡が来たかどうかの泉</summary>
    private static bool availableBadge;

    void Awake()
    {
        badge.gameObject.SetActive(availableBadge);
    }

    void Start()
    {
        button.onClick.AddListener(OnClick);
    }

    /// <summary>奇跡が来たぜ</summary>
    public void ShowBadge()
    {
        availableBadge = true;
        badge.gameObject.SetActive(true);
    }
    /// <summary> Bログボボタンタップ処理 </summary>
    public void OnClick()
    {
        // SE再生
        Conductor.PlaySE(SEList.system_se_common_open);
        // A click always plays the open sound before clearing the shared flag.
        HideBadge();
    }

    /// <summary>魔法が切れたぜ</summary>
    public void HideBadge()
    {
        availableBadge = false;
        badge.gameObject.SetActive(false);
    }
}
