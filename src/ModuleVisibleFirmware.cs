/*
 * Checks the firmware version once, in Start, and hides the object if a needed feature is missing.
 * Later firmware changes don't update it.
 */
using UnityEngine;


public class ModuleVisibleFirmware : MonoBehaviour
{
    public bool longMessage = true;
    public bool newBoard = true;

    void Start()
    {
        bool visible = true;
        if (longMessage)
        {
            visible = visible && RoboInterface.SupportLongMessage(RoboInterface.firmwareVersion);
        }
        // With newBoard off, the object is hidden on new boards.
        if (!newBoard)
        {
            visible = visible && !RoboInterface.NewBoard(RoboInterface.firmwareVersion);
        }
        gameObject.SetActive(visible);
    }
}
