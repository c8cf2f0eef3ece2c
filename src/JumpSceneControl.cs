/*
 * Each public method loads one fixed scene by name through SceneManager.LoadScene, which by
 * default replaces every currently loaded scene. The methods take no arguments and return nothing,
 * so they can be bound to UI button events from the inspector.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
public class JumpSceneControl : MonoBehaviour
{

    public void JumpToBootScene()
    {
        // Each scene name must be in the build's scene list, or the load fails with an error.
        SceneManager.LoadScene("SplashScene");
    }
    public void JumpToTopScene()
    {
        SceneManager.LoadScene("HomeScene");
    }
    public void JumpToStoryScene()
    {
        SceneManager.LoadScene("StoryScene");
    }
    public void JumpToEventScene()
    {
        SceneManager.LoadScene("EventScene");
    }
    public void JumpToMultiScene()
    {
        SceneManager.LoadScene("MultiScene");
    }
    public void JumpToRoomScene()
    {
        SceneManager.LoadScene("HeroRoomScene");
    }
    public void JumpToBattleScene()
    {
        SceneManager.LoadScene("BattleScene");
    }
    public void JumpToBraveSystemScene()
    {
        SceneManager.LoadScene("HeroSystemScene");
    }
    public void JumpToElementsScene()
    {
        SceneManager.LoadScene("SeireiScene");
    }
    public void JumpToGachaScene()
    {
        SceneManager.LoadScene("Top");
    }
    public void JumpToShopScene()
    {
        SceneManager.LoadScene("ShopScene");
    }
    public void JumpToMenuScene()
    {
        SceneManager.LoadScene("MenuScene");
    }
}
