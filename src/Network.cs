/*
 * Shows a network's SSID and picks a signal sprite by mapping RSSI linearly from -100 (first
 * sprite) to -55 (last sprite).
 */
using UnityEngine;
using UnityEngine.UI;

public class Network : MonoBehaviour
{
	public Text ssid;
	public Image signal;
	public Sprite[] levels;
	public void SetSSID(string name)
	{
		ssid.text = name;
	}
	public void SetStrength(int rssi)
	{
		int min = -55;
		int max = -100;
		int level;
		if(rssi <= max)
			level = 0;
		else if(rssi >= min)
			level = levels.Length - 1;
		else
		{
			float inputRange = (min - max);
			float outputRange = (levels.Length - 1);
			// With five sprites, rssi -80 gives 20 * 4 / 45 = 1.77, truncated to level 1.
			level = (int)((rssi - max) * outputRange / inputRange);
		}
		signal.sprite = levels[level];
	}
}
