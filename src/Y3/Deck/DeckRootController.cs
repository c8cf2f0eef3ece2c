using UniRx;
using UnityEngine;
using Y3.Tutorial;
using Y3.Utils;

namespace Y3.Deck
{
    /// <summary>The root of the deck scene (CardScene_Deck); in the tutorial its pages move the tutorial on through it.</summary>
    public class DeckRootController : GlobalNavSceneRootController
    {
        /// <summary>The deck list is up: the tutorial's deck step.</summary>
        internal void UpdateStateLoaded() => TutorialRootController.Instance.ProcessUpdateState(TutorialState.Deck);

        /// <summary>The deck list is back with the supporter set: the tutorial's support step, whose dialog points on at the story.</summary>
        internal void UpdateStateSupportSetting()
        {
            TutorialRootController.Instance.ProcessUpdateState(TutorialState.SupportSetting);
            var dialog = transform.GetOrAddComponent<TutorialDialogObject>();
            dialog.AsDismissPopup().Subscribe(_ => transform.GetOrAddComponent<TutorialCommonUIObject>().FooterShow(TutorialState.Story)).AddTo(gameObject);
            dialog.ShowPopup(TutorialState.SupportSetting, 500);
        }

        /// <summary>Points the tutorial at the object the player is to tap next.</summary>
        internal void ShowUI(GameObject obj) => transform.GetOrAddComponent<TutorialCommonUIObject>().Show(obj);
    }
}
