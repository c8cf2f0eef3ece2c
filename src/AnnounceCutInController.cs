/*
 * Hides its GameObject once every child particle system has run out of live particles. OnDisable
 * captures the child systems and raises the end flag, and Update then polls them each frame until
 * none has particles left.
 */
using UnityEngine;
using System.Linq;

public class AnnounceCutInController : MonoBehaviour {

    // 全パーティクルが終了したか
    private bool hasEnded = false;

    // 子要素に含まれるパーティクル
    private ParticleSystem[] particles;

    void OnDisable()
    {
        //パーティクルの終了フラグ
        hasEnded = true;

        //子要素にアタッチされているParticleSystemコンポーネントを確保
        particles = this.GetComponentsInChildren<ParticleSystem>();
    }

    void Update()
    {
        //パーティクル終了フラグがONならGameObjectを消滅
        if (hasEnded)
        {
            if (particles == null)
            {
                return;
            }
            // Any system with at least one live particle keeps the object active for another
            // frame; an empty array yields false, so the object is hidden at once.
            bool isContinueParticle = particles.Any(ps => ps.particleCount >= 1);

            if (isContinueParticle)
            {
                return;
            }

            this.gameObject.SetActive(false);

        }
    }

}
