using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.UnityEngineStandIn
{
    public class UITests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test and
        /// clears the shared `Engine` state.
        /// </summary>
        public UITests() { Engine.Reset(); }

        [Fact]
        public void AClickReachesTheCodesListenerThroughTheButtonAboveTheTarget()
        {
            Engine.AddScene("Dialog", 90, typeof(YesNoButtonAttacher));
            // `LoadScene` only requests the scene, and `LoadPendingScenes` performs the load, so
            // `FindObjectOfType` below can find the attacher.
            SceneManager.LoadScene("Dialog");
            Engine.LoadPendingScenes();
            var dialog = Object.FindObjectOfType<YesNoButtonAttacher>();
            int yes = 0, no = 0;
            dialog.CallBackTapYesButton = () => yes++;
            dialog.CallBackTapNoButton = () => no++;
            Engine.Frame();
            // The clone is looked up only after `Engine.Frame`, so this step relies on that frame
            // having built the button under the dialog.
            var yesButton = dialog.transform.Find("yesButton(Clone)").GetComponent<Button>();
            var label = new GameObject("label").AddComponent<Text>();
            label.transform.SetParent(yesButton.transform);

            // The label has no handler of its own, so a true result and the yes count of 1 show
            // the click passed up to the parent button.
            Assert.True(EventSystem.Click(label.gameObject));
            Assert.Equal((1, 0), (yes, no));
            // Each blocker in turn makes `Click` return false: a non-interactable button, a
            // `CanvasGroup` that doesn't block raycasts, and a disabled `EventSystem`. The final
            // count of 2 shows that none of them fired the listener.
            yesButton.interactable = false;
            Assert.False(EventSystem.Click(yesButton.gameObject));
            yesButton.interactable = true;
            var group = dialog.gameObject.AddComponent<CanvasGroup>();
            group.blocksRaycasts = false;
            Assert.False(EventSystem.Click(yesButton.gameObject));
            group.blocksRaycasts = true;
            var system = new GameObject("EventSystem").AddComponent<EventSystem>();
            system.enabled = false;
            Assert.False(EventSystem.Click(yesButton.gameObject));
            system.enabled = true;
            Assert.True(EventSystem.Click(yesButton.gameObject));
            Assert.Same(yesButton.gameObject, system.currentSelectedGameObject);
            Assert.Equal((2, 0), (yes, no));
        }

        [Fact]
        public void ADragScrollsTheScrollViewAndOnlyAShortOneStillClicksTheScrollButton()
        {
            var scroll = new GameObject("scroll").AddComponent<ScrollRect>();
            scroll.transform.SetParent(new GameObject("canvas").transform);
            var content = new GameObject("content").AddComponent<RectTransform>();
            content.SetParent(scroll.transform, false);
            content.sizeDelta = new Vector2(100, 400);
            scroll.content = content;
            scroll.horizontal = false;
            // Unrestricted movement keeps the content where the drag leaves it. With `horizontal`
            // off, the x of 20 is dropped, so a drag of (20, 100) gives (0, 100) and no click.
            scroll.movementType = ScrollRect.MovementType.Unrestricted;
            var item = new GameObject("item");
            item.transform.SetParent(content, false);
            var button = item.AddComponent<ScrollButton>();
            int clicks = 0;
            button.onClick.AddListener(() => clicks++);

            Drag(item, new Vector2(20, 100));
            Assert.Equal(new Vector2(0, 100), content.anchoredPosition);
            Assert.Equal(0, clicks);
            // A drag of only 10 units still counts as a click, unlike the 100-unit drag above.
            Drag(item, new Vector2(0, 10));
            Assert.Equal(1, clicks);
            Assert.True(EventSystem.Click(item));
            Assert.Equal(2, clicks);
        }

        // A drag's steps (press, move, release) one after another.
        static void Drag(GameObject target, Vector2 move)
        {
            var steps = EventSystem.Drag(target, move);
            // Each `MoveNext` runs one step, so looping until it returns false plays the whole
            // drag at once.
            while (steps.MoveNext()) { }
        }

        [Fact]
        public void ToggleGroupKeepsOneToggleOn()
        {
            var group = new GameObject("group").AddComponent<ToggleGroup>();
            var toggles = new List<Toggle>();
            var log = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                var t = new GameObject("t" + i).AddComponent<Toggle>();
                t.transform.SetParent(group.transform);
                // `isOn` and `group` are set before the listener is added, so setting up the
                // toggles adds nothing to the log.
                t.isOn = i == 0;
                t.group = group;
                string n = t.name;
                t.onValueChanged.AddListener(on => log.Add(n + (on ? "+" : "-")));
                toggles.Add(t);
            }
            Assert.True(EventSystem.Click(toggles[2].gameObject));
            // The log order shows that the toggle that was on reports off before the clicked
            // toggle reports on.
            Assert.Equal(new[] { "t0-", "t2+" }, log);
            Assert.Equal(new[] { toggles[2] }, group.ActiveToggles());
            // While `allowSwitchOff` is false, clicking the toggle that is already on leaves it
            // on.
            EventSystem.Click(toggles[2].gameObject);
            Assert.True(toggles[2].isOn);
            group.allowSwitchOff = true;
            EventSystem.Click(toggles[2].gameObject);
            Assert.False(group.AnyTogglesOn());
        }

        [Fact]
        public void TypingEndsTheEditAndTheCodesLimitTrimsTheText()
        {
            var go = new GameObject("field");
            var limit = go.AddComponent<InputFieldLimit>();
            // This sets the limit to 4 on the `InputFieldLimit`, and the limit trims the text
            // further down.
            JsonUtility.FromJsonOverwrite("{\"characterLimit\":4}", limit);
            var field = go.GetComponent<InputField>();
            var changes = new List<string>();
            string ended = null;
            field.onValueChanged.AddListener(changes.Add);
            field.onEndEdit.AddListener(s => ended = s);

            // The asserts show that the newline never reaches the text. The field reports one
            // change with "abcdef", end-edit sees it untrimmed, and the limit then trims it to
            // "abcd" as a second change.
            Assert.True(EventSystem.Type(go, "abc\ndef"));
            Assert.Equal("abcd", field.text);
            Assert.Equal("abcdef", ended);
            Assert.Equal(new[] { "abcdef", "abcd" }, changes);
            field.contentType = InputField.ContentType.IntegerNumber;
            // With integer content the text becomes "-12": the leading minus stays, the 'a' is
            // dropped and the earlier "abcd" does not remain.
            EventSystem.Type(go, "-1a2");
            Assert.Equal("-12", field.text);
            field.interactable = false;
            Assert.False(EventSystem.Type(go, "99"));
        }
    }
}
