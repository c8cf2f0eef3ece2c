using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Utils;

/// <summary>
/// タイトル_メニューコンポーネント（サブメニューボタン）
/// </summary>
public class TitleSubMenu : MonoBehaviour
{
    /// <summary>
    /// お知らせ画面を開くデリゲート
    /// </summary>
    public delegate void OpenInformationDelegate();

    /// <summary>
    /// お問い合わせ画面を開くデリゲート
    /// </summary>
    public delegate void OpenInquiryDelegate();

    /// <summary>
    /// キャッシュ削除ダイアログを開くデリゲート
    /// </summary>
    public delegate void OpenCacheDeleteDelegate();

    /// <summary>
    /// 閉じる
    /// </summary>
    public delegate void CloseDelegate();

    /// <summary>
    /// Each handler stays null until its Set method is called; a press before that does nothing,
    /// since the invoke uses the null-conditional operator.
    /// </summary>
    private OpenInformationDelegate onOpenInformation;
    private OpenInquiryDelegate onOpenInquiry;
    private OpenCacheDeleteDelegate onOpenCacheDelete;
    private CloseDelegate onClose;

    /// <summary>
    /// お知らせ画面を開くアクションを設定する
    /// </summary>
    /// <param name="func">画面を開く処理</param>
    public void SetInformationAction(OpenInformationDelegate func)
    {
        // Assigning replaces any earlier handler rather than adding to it, and passing null turns
        // the button press back into a no-op.
        onOpenInformation = func;
    }

    /// <summary>
    /// お問い合わせ画面を開くアクションを設定する
    /// </summary>
    /// <param name="func">画面を開く処理</param>
    public void SetInquiryAction(OpenInquiryDelegate func)
    {
        onOpenInquiry = func;
    }

    /// <summary>
    /// キャッシュ削除ダイアログを開くアクションを設定する
    /// </summary>
    /// <param name="func">ダイアログを開く処理</param>
    public void SetCacheDeleteAction(OpenCacheDeleteDelegate func)
    {
        onOpenCacheDelete = func;
    }

    /// <summary>
    /// 閉じるアクションを設定する
    /// </summary>
    /// <param name="func">閉じる処理</param>
    public void SetCloseAction(CloseDelegate func)
    {
        onClose = func;
    }

    /// <summary>
    /// お知らせ画面を開く
    /// </summary>
    public void InformationAction()
    {
        // The button only forwards the press; which screen opens is decided entirely by the caller
        // that set the handler.
        onOpenInformation?.Invoke();
    }

    /// <summary>
    /// お問い合わせ画面を開く
    /// </summary>
    public void InquiryAction()
    {
        onOpenInquiry?.Invoke();
    }

    /// <summary>
    /// キャッシュ削除ダイアログを開く
    /// </summary>
    public void CacheDeleteAction()
    {
        onOpenCacheDelete?.Invoke();
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void CloseAction()
    {
        // Closing is also delegated, so this component never hides itself and relies on the
        // caller's handler to do so.
        onClose?.Invoke();
    }
}
