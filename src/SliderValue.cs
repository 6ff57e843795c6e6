/*
 * Each frame writes the parent RoboSlider's value into this object's Text, rounded to the nearest
 * integer, with halves going to the even number.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderValue : MonoBehaviour 
{
	RoboSlider slider;
	Text text;
	void Start () 
	{
		slider = GetComponentInParent<RoboSlider>();
		text = GetComponent<Text>();
	}
	
	void Update() 
	{
		text.text = Mathf.RoundToInt(slider.value).ToString();
	}
}
