/*
 * Pauses the button's Animator while disabled and restores the Image color read in Awake, so an
 * animated tint does not linger.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Utils {
	public class CommonButtonHelper : MonoBehaviour
	{
	    private Animator animator;
	    private Color defaultColor;

	    private void Awake()
	    {
	        defaultColor = GetComponent<Image>().color;
	        animator = GetComponent<Animator>();
	    }

	    private void OnEnable()
	    {
	        animator.enabled = true;
	        var button = GetComponent<Button>();
		        // Flipping interactable twice keeps its value but makes the Button reapply its
		        // transition state.
		        button.interactable = !button.interactable;
		        button.interactable = !button.interactable;
	    }

	    private void OnDisable()
	    {
	        animator.enabled = false;
	        GetComponent<Image>().color = defaultColor;
	    }
	}
}
