/*
 * Holds the drive setup: a reverse flag and one rotation for each of six motor slots, starting as
 * alternating Left and Right. Rotations are read and written by index, so an index outside 0..5
 * throws.
 */
using UnityEngine;

public class MotorSetup : MonoBehaviour, ISettingsData
{
    public bool reverse;

    private MotorController.Rotation[] rotations = new MotorController.Rotation[] {
        MotorController.Rotation.Left, MotorController.Rotation.Right, MotorController.Rotation.Left, MotorController.Rotation.Right, MotorController.Rotation.Left, MotorController.Rotation.Right
    };

    public MotorController.Rotation GetRotation(int index)
    {
        return rotations[index];
    }

    public void SetRotation(int index, MotorController.Rotation rotation)
    {
        rotations[index] = rotation;
    }
}
