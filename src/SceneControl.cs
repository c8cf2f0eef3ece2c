/*
 * Button handlers that each call SceneManager.LoadScene with a fixed scene name, replacing the
 * loaded scenes; every name must match a scene included in the build.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneControl : MonoBehaviour
{
    public void LoadTopScene()
    {
        SceneManager.LoadScene("TopScene");
    }

    public void LoadListScene()
    {
        SceneManager.LoadScene("ListScene");
    }

    public void LoadLoadingScene()
    {
        SceneManager.LoadScene("LoadingScene");
    }

    public void LoadNetScene()
    {
        SceneManager.LoadScene("NetSample");
    }
}
