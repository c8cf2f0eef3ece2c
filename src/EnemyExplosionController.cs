/*
 * Sets the large, middle or small trigger on the attached Animator, one method per explosion size.
 */
using UnityEngine;

public class EnemyExplosionController : MonoBehaviour
{
    public void OnExplodeL()
    {
        GetComponent<Animator>().SetTrigger("large");
    }

    public void OnExplodeM()
    {
        GetComponent<Animator>().SetTrigger("middle");
    }

    public void OnExplodeS()
    {
        GetComponent<Animator>().SetTrigger("small");
    }
}
