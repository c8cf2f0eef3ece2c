/*
 * Holds the body text and image of a gacha detail panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using DRAVILOR.Sound;


namespace DRAVILOR.Gacha
{
    public class DetailView : MonoBehaviour
    {
        public Text bodyTxt;
        public Image image;
    }
}
