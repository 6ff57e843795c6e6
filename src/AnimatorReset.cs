/*
 * Resets the Animator to its default bindings and state each time the object is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatorReset : MonoBehaviour 
{
	void OnEnable()
	{
		Animator animator = GetComponent<Animator>();
		// Skips the first enable, before the Animator has initialized.
		if(animator.isInitialized)
			animator.Rebind();
	}
}
