/*
 * Test scene controller for trying tutorial popups and the tutorial footer. Start loads the start
 * scene as a single scene unless the active scene already has that name. OnLoaded adds a dialog
 * component and wires three buttons. The image button shows an enhancement-result popup and then
 * the evolution footer on dismiss. The base button shows an enhancement popup on a fresh
 * component. The common UI button pushes initState to the tutorial root controller and shows its
 * footer.
 */
using biscuit.Utils;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Utils;
using Y3.Tutorial;
using Y3.Scene;


namespace Y3
{
    namespace Tutorial
    {
        public class TutorialTestController : GlobalNavSceneRootController
        {
            [SerializeField]
            private Button imageButton;

            [SerializeField]
            private Button baseButton;

            [SerializeField]
            private Button commonUIButton;

            private static System.Action<UniRx.Unit> cab;
            /// <summary>
            /// The state the common UI button sends to the tutorial root controller and to the
            /// footer.
            /// </summary>
            private TutorialState initState = TutorialState.Home;
            // Start is called before the first frame update
            void Start()
            {
                // シーン遷移
                if(this.gameObject.scene.name != "App/Scenes/StartScene")
                    SceneTransfer.LoadSceneSingle(
                        "App/Scenes/StartScene",
                        null,
                        null,
                        true,
                        false
                    );
            }

            internal override void OnLoaded(object data = null)
            {
                base.OnLoaded(data);

                // Adds a dialog component on load whose dismissal is only logged.
                var popupComponent = gameObject.AddComponent<TutorialDialogObject>();
                popupComponent.AsDismissPopup().Subscribe(_ => {
                    Debug.Log("Dismiss!!");
                });

                this.imageButton.OnClickAsObservable().Subscribe(_ => {
                    // GetOrAddComponent reuses the component added above. Each tap adds a dismiss
                    // subscription tied to this GameObject; on dismiss it shows the evolution
                    // footer.
                    popupComponent = this.transform.GetOrAddComponent<TutorialDialogObject>();
                    popupComponent.AsDismissPopup().Subscribe(unit => {
                        var commonUIObject = this.transform.GetOrAddComponent<TutorialCommonUIObject>();
                        commonUIObject.FooterShow(TutorialState.Evolution);
                    }).AddTo(this.gameObject);
                    popupComponent.ShowPopup(TutorialState.EnhancementResult, delay:3000);
                });

                
                this.baseButton.OnClickAsObservable().Subscribe(_=>{
                    // Adds a new TutorialDialogObject on every tap instead of reusing an existing
                    // one.
                    this.gameObject.AddComponent<TutorialDialogObject>()
                        .ShowPopup(TutorialState.Enhancement, delay:2000);
                });

                // The common UI object is fetched once here and reused by every tap. The root
                // controller's state is updated before the footer is shown.
                var uiObj = this.transform.GetOrAddComponent<TutorialCommonUIObject>();
                this.commonUIButton.OnClickAsObservable().Subscribe(_=>{
                    TutorialRootController.Instance.ProcessUpdateState(this.initState);
                    uiObj.FooterShow(this.initState);

                });

            }
        }
    }
}
