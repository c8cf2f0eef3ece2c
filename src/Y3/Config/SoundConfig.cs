/*
 * Forwards sound settings to CRI Atom: per-category volumes and a sequencer event callback.
 */
namespace Y3.Config
{
    using UnityEngine;

    /// <summary>
    /// サウンド周りの設定
    /// </summary>
    public static class SoundConfig
    {
        public enum Category
        {
            BGM,
            SE,
            VOICE,
        }

        /// <summary>
        /// CRIのCategory管理用のクラス
        /// </summary>
        public static void SetVolume(Category category, float volume)
        {
            // The enum member's name, such as "BGM", is the category name passed to CRI, so
            // renaming a member changes which category is addressed.
            CriAtom.SetCategoryVolume(category.ToString(), volume);
        }


        /// <summary>
        /// CRIの音源名を指定して音声スタート時にCALLBACKを設定可能にする
        /// </summary>
        public static void SetEventCallback(CriAtomExSequencer.EventCbFunc callbackFunc)
        {
            CriAtomExSequencer.SetEventCallback(callbackFunc, "/");
        }


    }
}
