/*
 * Shows one sprite at a time in a target Image, with a toggle per sprite in a toggle group.
 * Ticking a toggle shows its sprite through ValueChange, while the AutoChange coroutine ticks the
 * next toggle every changeSeconds. The autoChanging flag lets the toggles' listener tell the
 * coroutine's tick from a player's tap, which stops the cycle. Subclasses call SetImages and read
 * currentIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Utils
{
    /// <summary>
    /// Shows one of a list of images in a target Image, with a toggle for each image to pick it, and moves
    /// on to the next image every few seconds until the player picks one.
    /// </summary>
    public abstract class BaseImageChanger : MonoBehaviour
    {
        [SerializeField]
        protected Image targetImage;
        [SerializeField]
        protected Toggle togglePrefab;
        [SerializeField]
        protected RectTransform toggleContainer;
        [SerializeField]
        protected ToggleGroup toggleGroup;
        [SerializeField]
        protected float changeSeconds = 5f;

        protected List<Toggle> toggles = new List<Toggle>();
        protected List<Sprite> images = new List<Sprite>();
        protected int currentIndex;
        Coroutine autoChange;
        bool autoChanging;

        /// <summary>Shows the first image with a toggle for each and starts the automatic change.</summary>
        protected void SetImages(List<Sprite> sprites)
        {
            // Stopping first keeps an earlier coroutine from indexing toggles while they are
            // rebuilt.
            StopAutoChangeImage();
            foreach (var toggle in toggles) Destroy(toggle.gameObject);
            toggles.Clear();
            images = sprites;
            for (int i = 0; i < sprites.Count; i++)
            {
                var toggle = Instantiate(togglePrefab, toggleContainer, false);
                toggle.name = "image" + i;
                toggle.group = toggleGroup;
                toggle.isOn = i == 0;
                // A copy per iteration, so each listener keeps its own index.
                int index = i;
                toggle.onValueChanged.AddListener(on =>
                {
                    if (!on) return;
                    // Only a player's pick stops the cycle; the coroutine sets autoChanging around
                    // its own tick, so its ticks keep it running.
                    if (!autoChanging) StopAutoChangeImage();
                    ValueChange(index);
                });
                toggles.Add(toggle);
            }
            // With no sprites nothing is shown; the coroutine starts only for two or more sprites,
            // and only while the component is active.
            if (sprites.Count == 0) return;
            ValueChange(0);
            if (sprites.Count > 1 && isActiveAndEnabled) autoChange = StartCoroutine(AutoChange());
        }

        protected virtual void ValueChange(int index)
        {
            currentIndex = index;
            ChangeTargetImage(images[index]);
        }

        protected virtual void ChangeTargetImage(Sprite sprite)
        {
            targetImage.sprite = sprite;
        }

        public void StopAutoChangeImage()
        {
            if (autoChange != null) StopCoroutine(autoChange);
            autoChange = null;
        }

        IEnumerator AutoChange()
        {
            while (true)
            {
                yield return new WaitForSeconds(changeSeconds);
                autoChanging = true;
                // Wraps around: with 3 toggles and currentIndex 2, (2+1)%3 = 0 ticks the first
                // toggle, whose listener calls ValueChange(0).
                toggles[(currentIndex + 1) % toggles.Count].isOn = true;
                autoChanging = false;
            }
        }
    }
}
