/*
 * Invokes the configured event once at Start when the android flag is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlatformSpecific : MonoBehaviour 
{
	public bool ios;
	public bool android;
	
	public UnityEvent action;
	void Start () 
	{
		if(android)
		{
			if(action != null)
				action.Invoke();
		}
	}
}
