/*
 * Loads the "my_robot" scene when Load is called.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
	public void Load()
	{
		SceneManager.LoadScene("my_robot");
	}
}
