/*
 * Starts the item's disappearing animation through the "disappears" trigger on its Animator.
 */
using UnityEngine;

public class BattleItemController : MonoBehaviour
{
    public void OnDisappear()
    {
        this.GetComponent<Animator>().SetTrigger("disappears");
    }

    void OnDestroy()
    {
        GameObject.Destroy(gameObject);
    }
}
