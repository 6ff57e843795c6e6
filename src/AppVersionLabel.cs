/*
 * Writes the application version into this object's Text once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppVersionLabel : MonoBehaviour 
{
	void Start () 
	{
		Text component = GetComponent<Text>();
		component.text = Application.version;
	}
}
