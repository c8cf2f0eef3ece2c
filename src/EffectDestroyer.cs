using UnityEngine;

public class EffectDestroyer : MonoBehaviour {
    [SerializeField]
    private float deathTimer = 2f;

    float timer=0f;
     
    // Update is called once per frame
    void Update () {
        timer += Time.deltaTime;
        // This uses scaled time, so a timeScale of 0 keeps the effect alive.
        if (timer >= deathTimer) {
            Destroy(this.gameObject);
        }
	}
}
