/*
 * Destroys its GameObject once deathTimer seconds of frame time have elapsed.
 */
using UnityEngine;

namespace biscuit.Scenario.Effect
{
    public class EffectDestroyer : MonoBehaviour
    {
        [SerializeField]
        private float deathTimer = 2f;
        private float timer = 0f;

        void Update()
        {
            this.timer += Time.deltaTime;
            // The destroy is requested on every frame after the threshold until the object is
            // removed.
            if (this.timer >= this.deathTimer)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
