/*
 * Maps each module type to how many slots the menu offers and to the bits that mark a slot in the
 * robot's configuration word. Availability holds only when every bit of the mask is set in
 * RoboInterface.configInt.
 */
using UnityEngine;


public static class Module
{

    public static int NumberForType(ModuleType type)
    {
        switch (type)
        {
            case ModuleType.Motor:
                return 6;
            case ModuleType.Servo:
                return 6;
            case ModuleType.LedRgb:
                return 8;
            case ModuleType.LedMatrix:
                return 8;
            case ModuleType.Ir:
                return 1;
            case ModuleType.Camera:
                return 1;
            case ModuleType.Button:
                return 4;
            case ModuleType.Lightsensor:
                return 4;
            case ModuleType.Meteo:
                return 1;
            case ModuleType.Ultrasonic:
                return 4;
            case ModuleType.Motion:
                return 4;
            default:
                return 0;
        }
    }

    public static bool ModuleAvailable(ModuleType type, int index)
    {
        long bitmask = BitmaskForType(type, index);
        // An all-bits test. A mask of 0, from an unlisted type, always passes.
        return (RoboInterface.configInt & bitmask) == bitmask;
    }

    /// <summary>
    /// Indexed types use a low bit block for the first slots and a high block for the rest. Motor
    /// index 5 gives 0x40000L &lt;&lt; 1 = 0x80000. Servo index 3 gives 0x100000L &lt;&lt; 1 =
    /// 0x200000.
    /// </summary>
    public static long BitmaskForType(ModuleType type, int index)
    {
        switch (type)
        {
            case ModuleType.Motor:
                // The L suffix makes the shift 64-bit, so high blocks above bit 31 don't overflow
                // int.
                return (index < 4) ? (0x0001L << index) : (0x40000L << (index - 4));
            case ModuleType.Servo:
                return (index < 2) ? (0x0010L << index) : (0x100000L << (index - 2));
            case ModuleType.LedRgb:
                return (index < 2) ? (0x0040L << index) : (0x1000000L << (index - 2));
            case ModuleType.LedMatrix:
                return (index < 1) ? (0x0100L << index) : (0x40000000L << (index - 1));
            case ModuleType.Ir:
                // Ir, Camera and Meteo have a single fixed bit and ignore index.
                return 0x0200;
            case ModuleType.Camera:
                return 0x0400;
            case ModuleType.Button:
                return (index < 2) ? (0x0800L << index) : (0x2000000000L << (index - 2));
            case ModuleType.Lightsensor:
                return (index < 1) ? (0x2000L << index) : (0x8000000000L << (index - 1));
            case ModuleType.Meteo:
                return 0x4000;
            case ModuleType.Ultrasonic:
                return (index < 1) ? (0x10000L << index) : (0x40000000000L << (index - 1));
            case ModuleType.Motion:
                return (index < 1) ? (0x20000L << index) : (0x200000000000L << (index - 1));
            default:
                return 0;
        }
    }
}
