/*
 * Shows the evolution material item list as an overlay. On appearing, it loads the item list scene
 * additively. Once loaded, that scene's canvas is sorted one above this page's canvas. On
 * disappearing, the scene is unloaded. The close button returns to the top page.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.SceneManagement;
using Y3.View;
using Y3.Scene;

namespace Y3.Card
{
    /// <summary>
    /// カード進化時の素材用アイテムを表示する画面
    /// </summary>
    public class ItemPage : Y3.Card.BasePage
    {
        [SerializeField] Button closeButton;
        UnityEngine.SceneManagement.Scene itemScene;

        public override void OnAppearWindow(object data)
        {
            // Loads additively over this page (an overlay: the card scene stays); itemScene is set only once
            // loading finishes in OnLoaded.
            SceneTransfer.LoadSceneAdditive("App/Scenes/Item/ItemListScene", OnLoaded, null, false, true);
        }

        public override void OnDissapearWindow()
        {
            SceneTransfer.UnloadScene(itemScene);
        }

        protected void Awake()
        {
            closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                Close();
            });
        }

        void OnLoaded(UnityEngine.SceneManagement.Scene scene)
        {
            itemScene = scene;
            // Sorting one above this page's root canvas draws the item list on top of the card
            // scene.
            SceneTransfer.GetSceneRootController(itemScene).RootCanvas.sortingOrder =
                SceneTransfer.GetSceneRootController(gameObject.scene).RootCanvas.sortingOrder + 1;
        }

        void Close()
        {
            GotoTopPage();
        }
    }
}
