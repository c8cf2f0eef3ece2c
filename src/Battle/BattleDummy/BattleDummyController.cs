/*
 * Runs a test screen for starting battles. Start sets up the sound system. Update keeps the start
 * button enabled every frame. ButtonStartBattle takes the typed text as both the server test
 * number and the quest id, then loads the battle preparation scene. Other code finds this
 * controller through the object named DummyController.
 */
using Battle.BattleMain;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Y3.Data;
using Y3;
using Y3.Scene;
using Y3.Sound;
using DRAVILOR.Sound;

namespace Battle.BattleDummy
{
    public class BattleDummyController : MonoBehaviour
    {
        [SerializeField] private InputField testBattleInput;
        public Button startBtn;

        private void Start()
        {
            MenuItem.CreateSoundObject();
            Conductor.Initialize();
        }

        private void Update()
        {
            // Any code that disables the start button is undone on the next frame.
            if (startBtn == null)
                return;

            if (!startBtn.interactable)
            {
                startBtn.interactable = true;
            }
        }

        public void ButtonStartBattle()
        {
            ExternalDataLoader.ServerTestNumber = testBattleInput.text;
            // Convert.ToInt32 throws FormatException when the text is not a whole number.
            // ServerTestNumber has already been set by then.
            BattlePrepareController.QuestID = System.Convert.ToInt32(testBattleInput.text);
            SceneManager.LoadScene("BattlePrepareScene");
        }

        public void ButtonRetry()
        {
            // Removes the object that Instance searches for by name.
            Destroy(GameObject.Find("DummyController"));
            SceneTransfer.LoadSceneSingle("App/Scenes/HomeScene", null, null, false, false);
        }

        private BattleDummyController()
        {

        }

        public static BattleDummyController Instance()
        {
            // The lookup goes by object name, so it returns null when there is no object named
            // DummyController.
            GameObject obj = GameObject.Find("DummyController");
            if (obj == null)
                return null;
            return obj.GetComponent<BattleDummyController>();
        }
    }
}
