/*
 * Sets the same trigger on both yunaAnicon and togoAnicon, or on yunaAnicon alone, when the
 * private methods are invoked with a trigger name.
 */
using UnityEngine;

public class YunaAndTogoEffectController : MonoBehaviour
{
	[SerializeField]
	private Animator yunaAnicon;

	[SerializeField]
	private Animator togoAnicon;

	private void EffectCharasMotionTrigger( string param )
	{
		yunaAnicon.SetTrigger( param );
		togoAnicon.SetTrigger( param );
	}

	private void EffectYunaMotionTrigger( string param )
	{
		yunaAnicon.SetTrigger( param );
	}
}
