/*
 * Reports whether the app is running for the first time, using a PlayerPrefs flag that the first
 * check sets and saves. At Awake it destroys the listed objects on later launches, then removes
 * itself.
 */
using UnityEngine;

public class FirstLaunch : MonoBehaviour 
{
    public GameObject[] killIfNotFirstTime;

    /// <summary>
    /// Cached so every check in one run gives the same answer, even though the first check writes
    /// the flag.
    /// </summary>
    private static bool? firstTime;

    public static bool FirstTime
    {
        get
        {
            if (firstTime != null)
                return firstTime.Value;

            firstTime = PlayerPrefs.GetInt("launched", 0) == 0;
            if(firstTime.Value)
            {
                PlayerPrefs.SetInt("launched", 1);
                PlayerPrefs.Save();
            }
            return firstTime.Value;

        }
    }

    private void Awake()
    {
        if(!FirstTime)
        {
            foreach (GameObject go in killIfNotFirstTime)
                Destroy(go);
        }

        Destroy(this);
    }
}
