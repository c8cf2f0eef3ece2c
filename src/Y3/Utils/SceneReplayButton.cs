/*
 * Draws an on-screen Replay button at (20, 40), sized 300 by 100, that reloads the active scene by
 * name when pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Y3.Utils
{
    public class SceneReplayButton : MonoBehaviour
    {
        string sceneName;

        void OnGUI()
        {
            if (GUI.Button(new Rect(20, 40, 300, 100), "Replay"))
            {
                sceneName = SceneManager.GetActiveScene().name;
                SceneManager.LoadScene(sceneName); 
            }
        }
    }
}
