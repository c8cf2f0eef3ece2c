/*
 * Checks that labels take their strings from the text table by id. MenuButton writes its text into
 * its child Text. ExText fills a table string's places with arguments, and an argument that is
 * itself a text id is replaced by that id's text.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Y3.UI;
using Y3.Utils;
using Y3.View.Thumb;

namespace Tests.Texts
{
    public class TextDataTests
    {
        public TextDataTests() { Engine.Reset(); }

        [Fact]
        public void AButtonShowsTheTextOfItsIdFromTheShippedTable()
        {
            Engine.AddScene("TextScene", 801, typeof(MenuButton));
            UnityEngine.SceneManagement.SceneManager.LoadScene("TextScene");
            // The loaded scene's objects are looked up only after a frame has run.
            Engine.Frame();
            var button = Object.FindObjectOfType<MenuButton>();
            button.SetTextDataId(TextData.IDs.Ok);
            Assert.Equal("OK", button.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void AFormattedTextFillsItsPlacesAndReadsAnIdArgumentAsItsText()
        {
            var label = new GameObject("label", typeof(RectTransform)).AddComponent<ExText>();
            label.TextDataId = TextData.IDs.Menu_Profile_FriendTXT;
            // The places are filled in order: "3" and "20" give "Friends 3/20".
            label.Format("3", "20");
            Assert.Equal("Friends 3/20", label.text);
            label.TextDataId = TextData.IDs.Success_1;
            label.Format(TextData.IDs.Data_Takeover);
            Assert.Equal("Data transfer succeeded", label.text);
        }
    }
}
