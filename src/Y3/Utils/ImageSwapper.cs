/*
 * Shows one sprite from a serialized list on the attached Image, chosen by an index that is held
 * in a reactive property other code can observe. SetIndex ignores out-of-range indices and
 * otherwise publishes the index before swapping the sprite. Flip advances the index cyclically
 * unless interactability is off. The Image is fetched lazily, by both colour accessors and by
 * SetIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

namespace Y3.Utils {
    [RequireComponent(typeof(Image))]
    public class ImageSwapper : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] spriteContainer;

        private Image target;

        private ReactiveProperty<int> currentIndex = new ReactiveProperty<int>(0);

        public IObservable<int> AsObservable()
        {
            return currentIndex.AsObservable();
        }

        private bool interactable = true;

        public bool Interactable
        {
            get
            {
                return interactable;
            }
            set
            {
                interactable = value;
            }
        }

        public Color color
        {
            get
            {
                if (target == null)
                {
                    target = GetComponent<Image>();
                }
                return target.color;
            }
            set
            {
                if (target == null)
                {
                    target = GetComponent<Image>();
                }
                target.color = value;
            }
        }

        public int GetIndex()
        {
            return currentIndex.Value;
        }

        public void SetIndex(int idx)
        {
            if (spriteContainer == null) return;
            if (idx < 0 || idx >= spriteContainer.Length) return;
            // Observers are notified here, before the sprite is swapped; reassigning the current
            // index notifies no one.
            currentIndex.Value = idx;
            if (target == null)
            {
                target = GetComponent<Image>();
            }
            target.sprite = spriteContainer[currentIndex.Value];
        }

        public void Flip()
        {
            if (!interactable)
            {
                return;
            }
            if (spriteContainer == null) return;
            // Wraps past the last sprite back to zero; for example, with three sprites, index 2
            // moves to 0.
            SetIndex((currentIndex.Value + 1) % spriteContainer.Length);
        }
    }
}
