/*
 * Shows the mean of the last 30 frame rates, each computed as one over that frame's delta time, in
 * a Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    private Text text;
    /// <summary>
    /// The buffer starts at zeros, so the mean reads low during the first 30 frames.
    /// </summary>
    private float[] buffer = new float[30];
    private int pointer;

    void Start()
    {
        text = GetComponent<Text>();
    }
	
	void Update () 
    {
        buffer[pointer++] = 1.0f / Time.deltaTime;
        pointer %= buffer.Length;

        float sum = 0;
        foreach (float f in buffer)
            sum += f;

        text.text = Mathf.RoundToInt(sum / buffer.Length) + "";
	}
}
