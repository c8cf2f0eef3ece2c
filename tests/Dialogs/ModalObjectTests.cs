/*
 * Drives the modal dialogs through the engine test harness. Each test shows a dialog, finds its
 * parts by child name under ModalController.Instance, clicks buttons with EventSystem.Click and
 * checks which callbacks ran. The constructor resets the engine, the scene transfers and the sound
 * conductor, so every test starts with no dialog open. Engine.Frame runs after a show or a click
 * so the dialog's opening or closing takes effect before the next lookup.
 */
using System.Linq;
using biscuit.Network;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Y3.Scene;
using Y3.Utils;

namespace Tests.Dialogs
{
    public class ModalObjectTests
    {
        public ModalObjectTests()
        {
            Engine.Reset();
            SceneTransfer.KillAll();
            Y3.Sound.Conductor.Initialize();
        }

        /// <summary>
        /// Returns the first game object under the controller with that name, or null when none
        /// matches; a null result is how a closed dialog or an absent button is detected.
        /// </summary>
        static GameObject Part(string name) =>
            ModalController.Instance.GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

        /// <summary>
        /// Throws when the part is missing, so checks for absence must use Part instead.
        /// </summary>
        static string Text(string name) => Part(name).GetComponent<Text>().text;

        [Fact]
        public void AnErrorDialogShowsItsTextsAndItsButtonsRunTheirCallbacks()
        {
            // The timeout dialog retries when it is closed, here by its OK button; it has no cancel.
            bool retried = false;
            APICallBack.Timeout(() => retried = true);
            Assert.Equal(APICallBack.Title_Timeout, Text("title"));
            Assert.Null(Part("cancel"));
            Assert.True(EventSystem.Click(Part("ok")));
            Assert.True(retried);
            Engine.Frame();
            // The frame after the click lets the dialog close, so its OK button can no longer be
            // found.
            Assert.Null(Part("ok"));

            // The start scene is registered first so that the cancel button's return to the title
            // has a scene to load.
            Engine.AddScene("App/Scenes/StartScene", 0, typeof(SceneRootController));
            APICallBack.Error(new APIClient.ErrorInfo(500, "{\"error\":{\"code\":\"A1000\",\"message\":\"Broken\"}}"));
            Engine.Frame();
            Assert.Equal(APICallBack.Title_NetWorkError, Text("title"));
            // The label puts the error code taken from the JSON body and that body's message on
            // two lines.
            Assert.Equal("エラーコード:A1000\nBroken", Text("label"));
            Assert.Equal("OK", Text("ok"));
            Assert.Equal("Back to title", Text("cancel"));

            // Cancel goes back to the title screen and closes the dialog.
            Assert.True(EventSystem.Click(Part("cancel")));
            // The scene change and the dialog's removal take several frames, so the condition is
            // polled within a limit of 2 rather than checked after a single frame.
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "App/Scenes/StartScene" && Part("cancel") == null, 2));
        }

        [Fact]
        public void AChoiceDialogTellsWhichChoiceWasPicked()
        {
            // -2 is a value no callback passes, so it shows when the callback never ran.
            int picked = -2;
            // The trailing strings become extra choice buttons named by their index, so "Expand"
            // is button 1.
            ModalObject.PopupExtra("Layouts/Prefabs/Modal/GenericMsgBoxCancel", "Box full", "Choose", "Cancel", n => picked = n, null, true, "Enhance", "Expand");
            Engine.Frame();
            Assert.Equal("Expand", Text("1"));
            Assert.True(EventSystem.Click(Part("1")));
            Assert.Equal(1, picked);

            ModalObject.PopupExtra("Layouts/Prefabs/Modal/GenericMsgBoxCancel", "Box full", "Choose", "Cancel", n => picked = n, null, true, "Enhance");
            Engine.Frame();
            Assert.True(EventSystem.Click(Part("cancel")));
            // Cancel reports -1, which is not the index of any choice.
            Assert.Equal(-1, picked);
        }

        [Fact]
        public void ADialogShownAgainRunsOnlyTheCallbacksOfItsNewShowing()
        {
            // One confirmation shared by a list's rows: each showing sets its own text and action.
            var dialog = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOk");
            var done = new System.Collections.Generic.List<string>();
            foreach (var row in new[] { "Kaito", "Hiro" })
            {
                // Each row's lambdas capture that row. The list ending with each row exactly once
                // shows that showing the dialog again drops the earlier row's callbacks instead of
                // adding to them.
                dialog.OnInit((component, _, __) => component["label"].FetchComponent<Text>().text = row)
                    .OnSuccess(_ => done.Add(row))
                    .ShowPopup();
                Assert.Equal(row, Text("label"));
                Assert.True(EventSystem.Click(Part("ok")));
                Engine.Frame();
            }
            Assert.Equal(new[] { "Kaito", "Hiro" }, done);
        }
    }
}
