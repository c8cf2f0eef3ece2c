/*
 * Declares the Inspector-wired controls of an API developer tool (send and login buttons, an API
 * dropdown, console and custom input fields, a ToggleTab and a popup), plus private state:
 * selectIndex starting at 0, a user id, an API type, and postPutData starting empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Entities;
using y3unity.MasterData;
using y3unity.UserData;
using UniRx;
using Y3;
using FlatBuffers;
using Y3.Data;
using Y3.LocalData;
using P31RestKit.Networking.JSON;
using Live2DUnity;
namespace Y3.Devtools
{
    public class APIDevtool : MonoBehaviour
    {
        [SerializeField]
        private Button sendButton;
        [SerializeField]
        private Button loginButton;
        [SerializeField]
        private Dropdown apiList;
        [SerializeField]
        private InputField console;
        private int selectIndex = 0;
        private string userId;
        [SerializeField]
        private ToggleTab tabbers;
        [SerializeField]
        private InputField customInput;
        [SerializeField]
        private ModalComponent basePopup;


        private Entities.APIType type;
        private string postPutData = string.Empty;
    }
}
