/*
 * Shows its GameObject only while the robot's configuration has all the required bits. It checks
 * again on every configuration event, so an entry can reappear later.
 */
using UnityEngine;


public class ModuleVisible : MonoBehaviour
{
    public long requirement;
    public ModuleType type;
    public int index;

    public bool visible
    {
        get
        {
            // A non-zero requirement overrides the mask derived from type and index.
            long req = requirement;
            if (req == 0)
            {
                req = Module.BitmaskForType(type, index);
            }
            return (RoboInterface.configInt & req) == req;
        }
    }

    void Awake()
    {
        RoboInterface.RoboConfigurationEvent += ConfigurationChanged;
        // Applies the cached configuration at once, because events only report later changes.
        ConfigurationChanged(RoboInterface.config);
    }

    private void OnDestroy()
    {
        RoboInterface.RoboConfigurationEvent -= ConfigurationChanged;
    }

    void ConfigurationChanged(byte[] config)
    {
        gameObject.SetActive(visible);
    }
}
