/*
 * Declares a developer login menu: a default uuid constant, plus Inspector references for server
 * and scene dropdowns, uuid and scene input fields, login and signup buttons, debug toggles and a
 * uuid list area. On Awake the component destroys its own GameObject, along with its children.
 */
using UnityEngine;
using UnityEngine.UI;
using P31RestKit.Networking.JSON;
using Y3.LocalData;
using UniRx;

namespace Y3.Devtools
{
    public class LoginMenu : MonoBehaviour
    {

        public const string defaultUuid = "0123456789ABCDEFGHIJKLMNOPQLSTUVWXYZabcdefghijklmnopqrstuvwxy000";
        [SerializeField]
		private Dropdown serverList;
        [SerializeField]
		private InputField uuidField;
        [SerializeField]
		private InputField firstSceneField;
        [SerializeField]
        private Button loginButton;
        [SerializeField]
        private Button signupButton;
        [SerializeField]
        private Dropdown sceneList;
        [SerializeField]
        private Text console;
        [SerializeField]
        private GameObject debugTool;
        [SerializeField]
        private Button openDevBtn;
        [SerializeField]
        private Button devSceneBtn;
        [SerializeField]
        private Button testBtn;
        [SerializeField]
        private Toggle logBtn;
        [SerializeField]
        private Toggle gcBtn;
        [SerializeField]
        private bool autoLoginAtStat = false;
        [SerializeField]
        private Text userIdField;

        [SerializeField]
        private RectTransform UUIDScrollRect;
        [SerializeField]
        private GameObject buttonPrefab;

        private UserGameData userGameData;

        public void Awake()
        {
            // Destroy is deferred, so the return only ends this method; the object is removed
            // after the current frame.
            Destroy(gameObject);
            return;
        }
    }
}
