/*
 * Calls RemoteService.Instance.Send at most rate times per second; a rate of 20 means one call
 * every 0.05 s.
 */
using UnityEngine;

public class RemotePlugin : MonoBehaviour
{
	public float rate = 20;

    float nextSend;

    void Update()
    {
        if (Time.time >= nextSend)
        {
			RemoteService.Instance.Send();
			nextSend = Time.time + 1 / rate;
        }
    }
}
