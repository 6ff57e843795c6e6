/*
 * Runs delegates on Unity's main thread. AddCommand enqueues from any thread under a lock, and
 * each frame's Update drains the queue in FIFO order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class UnityThreadRunner : MonoBehaviour
{
    public delegate void Command();

    private static Queue<Command> commands = new Queue<Command>();

    /// <summary>
    /// Builds the single host object and keeps it across scene loads, so commands keep draining.
    /// </summary>
    static UnityThreadRunner()
    {
        var gameObject = new GameObject();
        gameObject.name = "Unity Thread Runner";
        gameObject.AddComponent<UnityThreadRunner>();
        GameObject.DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        lock (commands)
        {
            // The lock is held while commands run, so other threads' AddCommand calls wait until
            // the pass ends.
            while (commands.Count > 0)
            {
                commands.Dequeue().Invoke();
            }
        }
    }

    public static void AddCommand(Command command)
    {
        lock (commands) { commands.Enqueue(command); }
    }
}
