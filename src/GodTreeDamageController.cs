/*
 * Fires the damageL, damageM or damageS trigger on this GameObject's Animator, which is fetched
 * again on each call.
 */
using UnityEngine;

public class GodTreeDamageController : MonoBehaviour {

	public void OnDamageL()
	{
		GetComponent<Animator>().SetTrigger("damageL");
	}

	public void OnDamageM()
	{
		GetComponent<Animator>().SetTrigger("damageM");
	}

	public void OnDamageS()
	{
		GetComponent<Animator>().SetTrigger("damageS");
	}
}
