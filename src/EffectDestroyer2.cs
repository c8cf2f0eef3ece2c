/*
 * Stops every particle system in this object and its children from emitting so particles already
 * alive can fade out, then destroys the whole object deathTimer seconds later.
 */
using UnityEngine;

public class EffectDestroyer2 : MonoBehaviour
{
    [SerializeField]
    private float deathTimer = 2.0f;

    public void Destroy()
    {
        var particles = GetComponentsInChildren<ParticleSystem>(); //全てのパーティクルを取得
        if (particles != null)
        {
            foreach (var particle in particles)
            {
                var emission = particle.emission;
                emission.enabled = false; //エミッションをオフに
            }
        }

        Destroy(this.gameObject, deathTimer); //deathTimer秒後に削除
    }
}
