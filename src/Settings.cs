/*
 * A base component whose virtual data property subclasses may override.
 */
using UnityEngine;

public interface ISettingsData
{
}

public class Settings : MonoBehaviour
{
    public virtual ISettingsData data { get; set; }
}
