/*
 * Keeps a rotating pair of tips slides: topSlide is the one being shown, and nextSlide waits to
 * come in. SlideNext is called by the top slide when its time runs out. It starts the waiting
 * slide's move, makes it the top slide and builds a new waiting slide for the following character
 * ID. It also fills the new slide's UI links and spawns word objects from JerkyData under its
 * message.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsBackscreenManager : MonoBehaviour
{
    /// <summary>
    /// IDs run from 1 to SLIDE_SIZE and wrap around: ID 19 is followed by 1, and ID 5 by 6.
    /// </summary>
    private const long SLIDE_SIZE = 19;

    [SerializeField] private GameObject topSlide;
    [SerializeField] private GameObject nextSlide;
    [SerializeField] private GameObject tipBSPrefab;
    [SerializeField] private GameObject gyuki;
    [SerializeField] private GameObject jerky3Word;
    [SerializeField] private GameObject jerky5Word;
    [SerializeField] private GameObject jerky7Word;

    private void Start()
    {
        // Only the scene's first top slide is marked here; later slides become top when their
        // entering move completes.
        if (topSlide) { topSlide.GetComponent<TipsBackscreenController>().Top(); }
    }

    private void Update()
    {

    }

    public void SlideNext()
    {
        TipsBackscreenController currentSC = nextSlide.GetComponent<TipsBackscreenController>();
        // The waiting slide starts moving now; its OnComplete marks it as top, which starts its
        // own timer.
        currentSC.Slide();
        // 次のIDを算出
        long nextID = currentSC.ID >= SLIDE_SIZE ? 1 : currentSC.ID + 1;

        // 新しいのを作る
        Vector3 position = nextSlide.transform.localPosition;
        topSlide = nextSlide;
        // Instantiate places the copy at position in world space; SetParent with
        // worldPositionStays false then keeps those numbers as local ones. The new slide therefore
        // sits at the old waiting slide's local position: (2000,0,0) stays (2000,0,0) under this
        // manager.
        nextSlide = Instantiate(tipBSPrefab, position, Quaternion.identity) as GameObject;
        nextSlide.transform.SetParent(transform, false);
        // The name carries the ID, for example "tipBS#6".
        nextSlide.name = "tipBS#" + nextID.ToString();

        // The prefab must have children named character, Name and Message; the links are handed
        // over before the new slide's Start reads them.
        TipsBackscreenController nextSC = nextSlide.GetComponent<TipsBackscreenController>();
        Image chara = nextSlide.transform.FindChild("character").GetComponent<Image>();
        Text name = nextSlide.transform.FindChild("Name").GetComponent<Text>();
        Text message = nextSlide.transform.FindChild("Message").GetComponent<Text>();
        nextSC.SetInfo(gyuki, nextID, chara, name, message);

        JerkyData.Jerky[] jerkies = JerkyData.GetJerkies(nextID);
        for (int i = 0; i < jerkies.Length; i++)
        {
            JerkyData.Jerky jerky = jerkies[i];
            GameObject obj = null;
            switch (jerky.Type)
            {
                case JerkyData.Jerky.JerkyType.Word3: obj = Instantiate(jerky3Word, jerky.Position, Quaternion.identity) as GameObject; break;
                case JerkyData.Jerky.JerkyType.Word5: obj = Instantiate(jerky5Word, jerky.Position, Quaternion.identity) as GameObject; break;
                case JerkyData.Jerky.JerkyType.Word7: obj = Instantiate(jerky7Word, jerky.Position, Quaternion.identity) as GameObject; break;
            }
            // As with the slide, SetParent(..., false) turns each jerky's Position into a local
            // position under the Message text.
            obj.transform.SetParent(message.transform, false);
        }
    }
}
