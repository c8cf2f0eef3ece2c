/*
 * Copies a target's world position onto this object every frame after Init; with no target, or
 * once the target is destroyed, the object stays where it is.
 */
using UnityEngine;

public class BattleStatusEffectPositionUpdate : MonoBehaviour {

    Transform target; 

    public void Init(Transform t)
    {
        target = t;
    }

    void Update()
    {
        if(target == null)
            return;
        if(target.transform.position != transform.position)
            transform.position = target.position;
    }
}
