/// <summary>
/// Turns a robot configuration byte array into per-feature counts by counting set bits in fixed
/// fields. Each getter names one field (byte index, first bit, width) and hands it to GetCount.
/// Byte 2 holds motion and proximity, so those getters need an array of at least three bytes.
/// </summary>
public static class RoboConfiguration
{
	/// <summary>
	/// Counts the set bits in the field rather than reading it as a binary number: motor bits 0–3
	/// with byte 0x05 give 2, not 5.
	/// </summary>
	private static int GetCount( byte[] config, int startByte, int startBit, int maxBits )
	{
		int count = 0;
		for ( int i = 0; i < maxBits; i++ )
		{
			// A startByte past the array's end throws IndexOutOfRangeException.
			if ( (config[startByte] & (1 << (i+startBit)) ) != 0 )
			{
				++count;
			}
		}
		return count;
	}

	// Byte 0
	public static int GetMotorCount( byte[] config )
	{
		// The field width caps the result, so motors range from 0 to 4.
		return GetCount(config, 0, 0, 4);
	}
	public static int GetServoCount( byte[] config )
	{
		return GetCount(config, 0, 4, 2);
	}
	public static int GetLedCount( byte[] config )
	{
		return GetCount(config, 0, 6, 2);
	}

	// Byte 1
	public static int GetMatrixCount( byte[] config )
	{
		return GetCount( config, 1, 0, 1 );
	}
	public static int GetIrCount( byte[] config )
	{
		return GetCount( config, 1, 1, 1 );
	}
	public static int GetCameraCount( byte[] config )
	{
		return GetCount( config, 1, 2, 1 );
	}
	public static int GetButtonCount( byte[] config )
	{
		// Buttons use bits 3–4, so at most 2.
		return GetCount( config, 1, 3, 2 );
	}
	public static int GetLightCount( byte[] config )
	{
		return GetCount( config, 1, 5, 1 );
	}
	public static int GetTemperatureCount( byte[] config )
	{
		return GetCount( config, 1, 6, 1 );
	}
	public static int GetMotionCount( byte[] config )
	{
		return GetCount( config, 2, 1, 1 );
	}
	public static int GetProximityCount( byte[] config )
	{
		return GetCount( config, 2, 0, 1 );
	}
	public static int GetSoundCount( byte[] config )
	{
		return GetCount( config, 1, 7, 1 );
	}
	public static int GetPlaySound( byte[] config )
	{
		return GetCount( config, 1, 7, 1 );
	}
	public static int GetRecordSound( byte[] config )
	{
		return GetCount( config, 1, 7, 1 );
	}
}
