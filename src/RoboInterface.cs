/*
 * Turns a raw byte stream from the robot into typed events and cached state, and turns outgoing
 * requests into framed byte messages. Every message in either direction is one command byte, one
 * body-length byte, then the body. ReceiveData collects incoming bytes in a shared buffer, splits
 * off each complete frame and passes it to ParseCommand. ParseCommand queues the decoding on
 * UnityThreadRunner, so handlers never run inside ReceiveData itself; it also updates the cached
 * config, firmware version, battery, user-sound mask and loudness. Each public sender builds a
 * body and calls SendCommand, which adds the header and hands the frame to
 * RoboPlugin.TransmitData.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;


public static class RoboInterface
{
	/// <summary>
	/// Receives the reply body of command 0x01 after config_ has been overwritten with it;
	/// RandomConfig raises it with the config_ array itself.
	/// </summary>
	public delegate void RoboConfigurationEventHandler(byte[] config);
	public static event RoboConfigurationEventHandler RoboConfigurationEvent;

	public delegate void FirmwareVersionEventHandler(string version);
	public static event FirmwareVersionEventHandler FirmwareVersionEvent;

	public delegate void RunProgramEventHandler(byte state);
	public static event RunProgramEventHandler RunProgramEvent;

	public delegate void CurrentStateEventHandler(byte state);
	public static event CurrentStateEventHandler CurrentStateEvent;

	public delegate void SoundsEventHandler(byte[] sounds);
	public static event SoundsEventHandler SoundsEvent;

	public delegate void UserSoundsEventHandler(byte[] sounds);
	public static event UserSoundsEventHandler UserSoundsEvent;

	public delegate void IrsEventHandler(byte[] irs);
	public static event IrsEventHandler IrsEvent;

	public delegate void IrRecordedEventHandler();
	public static event IrRecordedEventHandler IrRecordedEvent;

	/// <summary>
	/// In these sensor delegates the index argument is the sensor index byte taken from the reply
	/// body.
	/// </summary>
	public delegate void LightLevelEventHandler(ushort value, int index);
	public delegate void SoundLevelEventHandler(byte value, int index);
	public delegate void TempLevelEventHandler(byte value);
	public delegate void MotionDetectorEventHandler(byte value, int index);
	public delegate void BatteryEventHandler(byte capacity, byte mode);
    public delegate void ProximityEventHandler(uint value, int index);
	public delegate void WiFiStatusEventHandler(byte status);

	public static event LightLevelEventHandler LightLevelEvent;
	public static event SoundLevelEventHandler SoundLevelEvent;
	public static event TempLevelEventHandler TempLevelEvent;
	public static event MotionDetectorEventHandler MotionDetectorEvent;
	public static event ProximityEventHandler ProximityEvent;
	public static event BatteryEventHandler BatteryEvent;
	public static event WiFiStatusEventHandler WiFiStatusEvent;

	public delegate void WiFiStatusStringEventHandler(string status);
	public static event WiFiStatusStringEventHandler WiFiStatusStringEvent;

    public delegate void BatteryAlertEventHandler();
	public static event BatteryAlertEventHandler BatteryAlertEvent;

	public delegate void FirmwareUpdateEventHandler(byte status);
	public static event FirmwareUpdateEventHandler FirmwareUpdateEvent;

	public delegate void WiFiInfoRequestEventHandler();
	public static event WiFiInfoRequestEventHandler WiFiInfoRequestEvent;

	public delegate void DownloadProgressEventHandler(uint total, uint current);
	public static event DownloadProgressEventHandler DownloadProgressEvent;

	public delegate void MagicMotorValueEventHandler(int index, int value);
	public static event MagicMotorValueEventHandler MagicMotorValueEvent;

	public delegate void ActionResponseEventHandler(byte id, byte status);
	public static event ActionResponseEventHandler ActionResponseEvent;

	public delegate void SoundLoudnessEventHandler(byte loudness);
	public static event SoundLoudnessEventHandler SoundLoudnessEvent;

	public delegate void ButtonEventHandler(byte pressed, int index);
	public static event ButtonEventHandler ButtonEvent;

	/// <summary>
	/// Members take the values 0 through 8 in declaration order, so a status byte can be cast to
	/// this type.
	/// </summary>
	public enum FirmwareUpdateStatus { NoUpdate, Connecting, Downloading, PendingInstall, Done, BadPowerSource, ConnectionFailed, DownloadFailed, CheckSumFailed }
	public enum WiFiManagerCommand { Disconnect, Connect }
	/// <summary>
	/// The same code is sent by RequestRoboConfiguration and is matched on the robot's reply in
	/// ParseCommand.
	/// </summary>
	const byte InCommandGetConfig = 0x01;

	/// <summary>
	/// Two one-byte fields marshal to a 2-byte header, command first, so a body can be at most 255
	/// bytes long.
	/// </summary>
	private struct CommandHeader
    {
        public byte command;
        public byte bodySize;
    }

    public const string LastRoboVersion = "2.2.0";

    /// <summary>
    /// Holds received bytes not yet consumed; bufferSize counts them and the next frame always
    /// starts at index 0.
    /// </summary>
    static byte[] buffer = new byte[2048];
    static int bufferSize = 0;
    static int CommandHeaderSize = Marshal.SizeOf(typeof(CommandHeader));

    /// <summary>
    /// Set from each firmware version reply by NewBoard; false until the first one arrives.
    /// </summary>
    static bool Robo_2_ = false;
    /// <summary>
    /// All 0xff until a configuration reply arrives; a shorter reply leaves its trailing bytes
    /// zero.
    /// </summary>
    public static byte[] config_ = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
    static string firmwareVersion_ = string.Empty;
    static byte batteryCapacity_;
    static byte batteryMode_;
    static byte userSounds_;
    static int loudness_;

    public static bool Robo_2
    {
        get { return Robo_2_; }
    }

    public static byte[] config
    {
        get { return config_; }
    }

    public static long configInt
    {
        // Reads all eight config bytes as one Int64 in the platform's byte order.
        get { return BitConverter.ToInt64(config_, 0); }
    }

    public static string firmwareVersion
    {
        get { return firmwareVersion_; }
    }

    public static byte batteryCapacity
    {
        get { return batteryCapacity_; }
    }

    public static byte batteryMode
    {
        get { return batteryMode_; }
    }

    public static byte userSounds
    {
        get { return userSounds_; }
        set { userSounds_ = value; }
    }

    public static int loudness
    {
        get { return loudness_; }
    }

    /// <summary>
    /// Copies the struct through a temporary unmanaged block to get its marshaled byte layout; used
    /// only to build outgoing headers.
    /// </summary>
    static byte[] Serialize<T>(T s) where T : struct
    {
        int size = Marshal.SizeOf(typeof(T));
        byte[] array = new byte[size];

        IntPtr ptr = Marshal.AllocHGlobal(size);
        Marshal.StructureToPtr(s, ptr, true);
        Marshal.Copy(ptr, array, 0, size);
        Marshal.FreeHGlobal(ptr);

        return array;
    }

    /// <summary>
    /// Reads Marshal.SizeOf(T) bytes starting at offset, so the array must hold at least that many
    /// bytes past it.
    /// </summary>
    static T Deserialize<T>(byte[] array, int offset=0) where T : struct
    {
        int size = Marshal.SizeOf(typeof(T));

        IntPtr ptr = Marshal.AllocHGlobal(size);
        Marshal.Copy(array, offset, ptr, size);
        T s = (T)(Marshal.PtrToStructure(ptr, typeof(T)));
        Marshal.FreeHGlobal(ptr);

        return s;
    }

    /// <summary>
    /// Example: ReceiveData([0x10,0x02,0x55,0x01,0x31]) dispatches 0x10 with body [0x55,0x01] and
    /// keeps [0x31]; a later ReceiveData([0x01,0x07]) completes it into command 0x31 with body
    /// [0x07]. A frame split across calls is therefore held until its last byte arrives.
    /// </summary>
    public static void ReceiveData(byte[] data, int length)
    {
        // The unconsumed bytes plus the new ones must fit in 2048 bytes; otherwise Array.Copy
        // throws and nothing is appended.
        Array.Copy(data, 0, buffer, bufferSize, length);
        bufferSize += length;
        if (bufferSize >= CommandHeaderSize)
        {
            CommandHeader h = Deserialize<CommandHeader>(buffer);
            // Runs only while the whole body of the current header is present; a partial frame
            // stays in the buffer for the next call.
            while (h.bodySize <= bufferSize - CommandHeaderSize)
            {
                byte[] body = new byte[h.bodySize];
                Array.Copy(buffer, CommandHeaderSize, body, 0, h.bodySize);

                bufferSize -= CommandHeaderSize + h.bodySize;
                // Moves the remaining bytes to the front so the next header is read at index 0;
                // Array.Copy handles this overlapping copy within one array.
                Array.Copy(buffer, CommandHeaderSize + h.bodySize, buffer, 0, bufferSize);

                ParseCommand(h.command, body);

                // Stops before reading a header when fewer than two bytes remain, since those
                // bytes would be left over from the frame just removed.
                if (bufferSize < CommandHeaderSize)
                    break;

                h = Deserialize<CommandHeader>(buffer);
            }
        }
    }

    /// <summary>
    /// Goes through ParseCommand as if the robot had sent 0x31, so CurrentStateEvent fires through
    /// the same queue as real replies.
    /// </summary>
    public static void InvokeCurrentState(byte state)
    {
        ParseCommand(0x31, new byte[] { state });
    }

    /// <summary>
    /// Each body is a fresh array from ReceiveData, so the queued closure can keep it. A body too
    /// short for its case throws inside the try, is logged, and raises no event; later frames are
    /// unaffected.
    /// </summary>
    static void ParseCommand(byte command, byte[] body)
    {
		UnityThreadRunner.AddCommand(new UnityThreadRunner.Command(
			() => {
				Debug.Log("Receiving command: " + command.ToString ("X") + " data: " + BitConverter.ToString (body));

				try
				{
					switch (command)
					{
						case InCommandGetConfig:
						{
							// Clearing first means a 6-byte body leaves bytes 6 and 7 zero instead
							// of old values; a body longer than 8 bytes throws and the event is
							// skipped.
							Array.Clear(config_, 0, config_.Length);
							Array.Copy(body, config_, body.Length);

							if (RoboInterface.RoboConfigurationEvent != null)
							   RoboInterface.RoboConfigurationEvent(body);
							break;
						}

						case 0x03:
						{
							if (RoboInterface.FirmwareUpdateEvent != null)
								RoboInterface.FirmwareUpdateEvent(body[0]);
							break;
						}

						case 0x05:
						{
							
							// The robot asking with 0x05 is answered at once with the local time.
							SendTime();
							
							break;
						}

						case 0x07:
						{
							RoboInterface.firmwareVersion_ = Encoding.ASCII.GetString(body);
							Debug.Log("firmwareVersion_: " + firmwareVersion_.Length + " " + firmwareVersion_);
							// "1.4.2" matches the pattern with major 1, so long messages are
							// enabled and Robo_2_ stays false; "2.0.1" sets Robo_2_ without
							// enabling them; text with no x.y.z part does neither.
							if (SupportLongMessage(firmwareVersion_) && !NewBoard(firmwareVersion_)) {
								RoboPlugin.EnableLongMessage();
							}
							Robo_2_ = NewBoard(firmwareVersion_);
							if (RoboInterface.FirmwareVersionEvent != null)
							   RoboInterface.FirmwareVersionEvent(RoboInterface.firmwareVersion_);
						}
						break;

						case 0x09:
						{
							if (RoboInterface.DownloadProgressEvent != null)
								RoboInterface.DownloadProgressEvent(BitConverter.ToUInt32(body, 0), BitConverter.ToUInt32(body, 4));
							break;
						}

						case 0x30:
						{
							if (RoboInterface.RunProgramEvent != null)
							   RoboInterface.RunProgramEvent(body[0]);
							break;
						}

						case 0x31:
						{
							if (RoboInterface.CurrentStateEvent != null)
							   RoboInterface.CurrentStateEvent(body[0]);
							break;
						}

						case 0x40:
						{
							if (RoboInterface.WiFiStatusEvent != null)
							   RoboInterface.WiFiStatusEvent(body[0]);
							break;
						}

						case 0x43:
						{
							if (RoboInterface.WiFiInfoRequestEvent != null)
								RoboInterface.WiFiInfoRequestEvent();
							break;
						}

						case 0x44:
						{
							if (RoboInterface.WiFiStatusStringEvent != null)
								RoboInterface.WiFiStatusStringEvent(Encoding.ASCII.GetString(body));
							break;
						}

						case 0x49:
						{
							// Index is byte 0 and the value is the 16-bit number at bytes 1–2,
							// widened to int.
							if (RoboInterface.MagicMotorValueEvent != null)
								RoboInterface.MagicMotorValueEvent(body[0], BitConverter.ToUInt16(body, 1));
							break;
						}

						case 0x60:
						{
							if (RoboInterface.SoundsEvent != null)
							   RoboInterface.SoundsEvent(body);
							break;
						}

						case 0x64:
						{
							// Only the first byte is cached; DeleteSound treats it as a bitmask
							// with one bit per sound slot.
							userSounds_ = body[0];
							if (RoboInterface.UserSoundsEvent != null)
							   RoboInterface.UserSoundsEvent(body);
							break;
						}

						case 0x70:
						{
							if (RoboInterface.IrsEvent != null)
							   RoboInterface.IrsEvent(body);
							break;
						}

						case 0x73:
						{
							if (RoboInterface.IrRecordedEvent != null)
							   RoboInterface.IrRecordedEvent();
							break;
						}

						case 0x80:
						{
							// A 16-bit level at bytes 0–1, then the sensor index at byte 2.
							if (RoboInterface.LightLevelEvent != null)
							   RoboInterface.LightLevelEvent(BitConverter.ToUInt16(body, 0), body[2]);
							break;
						}

						case 0x81:
						{
							if (RoboInterface.SoundLevelEvent != null)
							   RoboInterface.SoundLevelEvent(body[0], body[1]);
							break;
						}

						case 0x82:
						{
							if (RoboInterface.TempLevelEvent != null)
							   RoboInterface.TempLevelEvent(body[0]);
							break;
						}
				
						case 0x83:
						{
							if (RoboInterface.MotionDetectorEvent != null)
							   RoboInterface.MotionDetectorEvent(body[0], body[1]);
							break;
						}

						case 0x84:
						{
                            if (RoboInterface.ProximityEvent != null)
							   RoboInterface.ProximityEvent(BitConverter.ToUInt32(body, 0), body[4]);
							break;
						}

						case 0x85:
						{
							if (RoboInterface.ButtonEvent != null)
								RoboInterface.ButtonEvent(body[0], body[1]);
							break;
						}

						case 0xC0:
						{
							if (RoboInterface.ActionResponseEvent != null)
								RoboInterface.ActionResponseEvent(body[0], body[1]);
							break;
						}

						case 0x10:
						{
							// Cached before the event so handlers reading batteryCapacity or
							// batteryMode see the new values.
							batteryCapacity_ = body[0];
							batteryMode_ = body[1];
							if (RoboInterface.BatteryEvent != null)
							   RoboInterface.BatteryEvent(body[0], body[1]);
							break;
						}

						case 0x11:
						{
							if (RoboInterface.BatteryAlertEvent != null)
							   RoboInterface.BatteryAlertEvent();
							break;
						}

						case 0x12:
						{
							// Replaces any value SoundLoudness stored when it sent a set request.
							loudness_ = body[0];
							if (RoboInterface.SoundLoudnessEvent != null)
								RoboInterface.SoundLoudnessEvent(body[0]);
							break;
						}
					}
				}
				catch (Exception e)
				{
					Debug.Log ("Exception in ParseCommand: " + e);
				}
			})
				);
    }

    /// <summary>
    /// The body length is stored in one byte, so a body must stay within 255 bytes. The return
    /// value comes straight from TransmitData; FileTransferChunk is the only sender that passes it
    /// on.
    /// </summary>
    static int SendCommand(byte command, byte[] body)
    {
        Debug.Log("Sending command: " + command.ToString("X") + " data: " + BitConverter.ToString(body));

		byte[] data = new byte[CommandHeaderSize + body.Length];
        Serialize(new CommandHeader { command = command, bodySize = (byte)body.Length }).CopyTo(data, 0);
        body.CopyTo(data, CommandHeaderSize);

        return RoboPlugin.TransmitData(data);
    }

    public static void SendTime()
    {
        // Seconds since the Unix epoch in UTC, truncated to int and sent as 4 bytes in platform
        // byte order.
        int timestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
		byte[] d = new byte[5];
		Array.Copy(BitConverter.GetBytes(timestamp), d, 4);
		// The UTC offset is sent in half hours, rounded, which also absorbs the small gap between
		// the two clock reads: UTC+5:30 gives 11, UTC−3 gives −6, which becomes 250 as a byte.
		double tz = (DateTime.Now - DateTime.UtcNow).TotalHours;
		d[4] = (byte)Mathf.RoundToInt((float)(tz*2));
        SendCommand(0x05, d);
    }

    public static void SetApplication(byte application)
    {
        SendCommand(0x20, new byte[] { application });
    }

    public static void SetRunCommand(byte run)
    {
        SendCommand(0x30, new byte[] { run });
    }

    public static void SetCurrentState(byte state)
    {
        SendCommand(0x31, new byte[] { state });
    }

	public static void RequestWiFiStatus()
	{
		SendCommand(0x40, new byte[] {  });
	}

	/// <summary>
	/// Body layout is [ssid length][ssid][password length][password]; "ab" and "xyz" give
	/// [2,'a','b',3,'x','y','z'], 7 bytes. ASCII encoding yields one byte per character here, so
	/// string lengths match the copied byte counts, and each string must be under 256 characters.
	/// </summary>
	public static void SetWiFi(string ssid, string password)
	{
		byte[] ds = new byte[2 + ssid.Length + password.Length];
		Array.Copy(Encoding.ASCII.GetBytes(ssid), 0, ds, 1, ssid.Length);
		Array.Copy(Encoding.ASCII.GetBytes(password), 0, ds, 2 + ssid.Length, password.Length);
		ds[0] = (byte)ssid.Length;
		ds[1 + ssid.Length] = (byte)password.Length;

		SendCommand(0x41, ds);
	}

	/// <summary>
	/// Same length-prefixed layout as the SSID half of SetWiFi.
	/// </summary>
	public static void SetWiFiSSID(string ssid)
	{
		byte[] ds = new byte[1 + ssid.Length];
		Array.Copy(Encoding.ASCII.GetBytes(ssid), 0, ds, 1, ssid.Length);
		ds[0] = (byte)ssid.Length;

		SendCommand(0x45, ds);
	}

	/// <summary>
	/// Same length-prefixed layout as the password half of SetWiFi.
	/// </summary>
	public static void SetWiFiPassword(string password)
	{
		byte[] ds = new byte[1 + password.Length];
		Array.Copy(Encoding.ASCII.GetBytes(password), 0, ds, 1, password.Length);
		ds[0] = (byte)password.Length;

		SendCommand(0x46, ds);
	}

	public static void SetWiFiManager(byte state)
	{
		SendCommand(0x43, new byte[] { state });
	}

	/// <summary>
	/// The file length takes 4 bytes in platform byte order; the name has no length prefix, so its
	/// length is whatever follows in the body.
	/// </summary>
	public static void StartFileTransfer(uint length, string name)
	{
		byte[] data = new byte[4 + name.Length];
		Array.Copy(BitConverter.GetBytes(length), data, 4);
		Array.Copy(Encoding.ASCII.GetBytes(name), 0, data, 4, name.Length);
		SendCommand(0x47, data);
	}

	/// <summary>
	/// Each chunk is sent as one frame, so it must fit the 255-byte body limit.
	/// </summary>
	public static int FileTransferChunk(byte[] data)
	{
		return SendCommand(0x48, data);
	}

    public static void RequestRoboConfiguration()
    {
        SendCommand(0x01, new byte[] { });
    }

    public static void FirmwareUpdate(bool start, bool local)
    {
        // Two flag bytes, each 1 for true and 0 for false, start flag first.
        SendCommand(0x03, new byte[] { (byte)(start ? 1 : 0), (byte)(local ? 1 : 0) });
    }

	public static void MountUSB(bool mount)
	{
		SendCommand(0x04, new byte[] { (byte)(mount ? 1 : 0) });
	}

	public static void SetRoboName(string name)
	{
		char[] c = name.ToCharArray();
		// Only the first 16 characters are sent, with no length prefix or terminator; an
		// 18-character name loses its last two.
		byte[] d = System.Text.Encoding.ASCII.GetBytes(c, 0, c.Length > 16 ? 16 : c.Length);
		SendCommand(0x06, d);
	}

	public static void RequestFirmwareVersion()
    {
        SendCommand(0x07, new byte[] { });
    }

    public static void StartLongTest(int minutes)
    {
        // The cast keeps only the low byte, so 300 minutes is sent as 44.
        SendCommand(0x08, new byte[] { (byte)minutes });
    }

	public static void RequestBattery()
	{
		SendCommand(0x10, new byte[] { });
	}

	/// <summary>
	/// With set false a one-byte body [0] is sent; with set true [1, loudness] is sent and
	/// loudness_ is updated before any reply arrives.
	/// </summary>
	public static void SoundLoudness(bool set, int loudness=0)
	{
		byte[] data = new byte[set? 2 : 1];
		if (set)
		{
			data[0] = 1;
			data[1] = (byte)loudness;
			loudness_ = loudness;
		}
		SendCommand(0x12, data);
	}

	public static void RequestSounds()
	{
		SendCommand(0x60, new byte[] { });
	}

	/// <summary>
	/// A coroutine that never finishes: every second it sets bytes 0–5 of config_ to 0xff, leaves
	/// bytes 6 and 7 as they were, and passes config_ itself to handlers, so a handler that writes
	/// to it changes config_.
	/// </summary>
	public static IEnumerator RandomConfig()
	{
		while(true)
		{
			yield return new WaitForSeconds(1);
			config_[0] = 0xff;
			config_[1] = 0xff;
			config_[2] = 0xff;
			config_[3] = 0xff;
			config_[4] = 0xff;
			config_[5] = 0xff;
			if (RoboInterface.RoboConfigurationEvent != null)
				RoboInterface.RoboConfigurationEvent(config_);
		}
	}

	/// <summary>
	/// The event fires synchronously on the first MoveNext, with [0xff, 0x00]; the single yield
	/// then ends the coroutine.
	/// </summary>
	public static IEnumerator RandomSounds()
	{
	    byte[] sounds = new byte[2];
	    sounds[0] = 0xff;
	    sounds[1] = 0x00;


	    if (RoboInterface.SoundsEvent != null)
	        RoboInterface.SoundsEvent(sounds);

	    yield return null;
	}

    public static void DeleteSound(byte sound)
    {
        SendCommand(0x62, new byte[] { sound });
        // Clears the sound's bit in the local mask without waiting for a reply: sound 2 turns
        // 0b0111 into 0b0011, while sounds 8 to 31 give a mask of 0xFF and clear nothing.
        userSounds_ &= (byte)~(1 << sound);
    }

    public static void RequestUserSounds()
    {
        SendCommand(0x64, new byte[] { });
    }

	public static void PlayUserSound(int index)
	{
		SendCommand(0x65, new byte[]{ (byte)index });
	}

    public static void RequestIrs()
    {
        SendCommand(0x70, new byte[] { });
    }

    /// <summary>
    /// Sends the same frame as PlayIr(int); a byte argument selects this overload and an int
    /// literal selects the other.
    /// </summary>
    public static void PlayIr(byte ir)
    {
        SendCommand(0x71, new byte[] { ir });
    }

    public static void DeleteIr(byte ir)
    {
        SendCommand(0x72, new byte[] { ir });
    }

    public static void RecordIrs()
    {
        SendCommand(0x73, new byte[] { });
    }

	public static void RequestLightLevel(int index)
	{
		SendCommand(0x80, new byte[] { (byte)index });
	}

	public static void RequestSoundLevel(int index)
	{
		SendCommand(0x81, new byte[] { (byte)index });
	}

	public static void RequestMotion(int index)
	{
		SendCommand(0x83, new byte[] { (byte)index });
	}

	public static void RequestUltrasonic(int index)
	{
		SendCommand(0x84, new byte[] { (byte)index });
	}

	public static void RequestButton(int index)
	{
		SendCommand(0x85, new byte[] { (byte)index });
	}

	public static void SetStateTransition(int id, int transition)
	{
		// In every SetState method byte 0 is the state id, and integer arguments keep only their
		// low byte unless split out explicitly.
		SendCommand(0xA1, new byte[] { (byte)id, (byte)transition });
	}
	public static void SetStateMotor(int id, int index, int speed, int distance)
	{
		SendCommand(0xA2, new byte[] { (byte)id, (byte)index, (byte)speed, (byte)distance });
	}

	public static void SetStateDrive(int id, int speed, int distance)
	{
		SendCommand(0xA3, new byte[] { (byte)id,(byte)speed, (byte)distance });
	}

	public static void SetStateTurn(int id, int speed, int angle1, int angle2)
	{
		// Each angle becomes a signed 16-bit value sent low byte first: −90 is 0xFFA6, sent as
		// 0xA6 then 0xFF.
		short angle1x = (short)angle1;
		short angle2x = (short)angle2;
		byte[] d = new byte[] { (byte)id, (byte)speed, (byte)(angle1x), (byte)(angle1x >> 8), (byte)(angle2x), (byte)(angle2x >> 8) };
		SendCommand(0xA4, d);
	}

	public static void SetStateLed(int id, int index, byte red, byte green, byte blue, int mode, int times, int randomBrightness)
	{
		SendCommand(0xA5, new byte[] { (byte)id, (byte)index, red, green, blue, (byte)mode, (byte)times, (byte)randomBrightness });
	}

	public static void SetStateServo(int id, int index, int speed, int angle1, int angle2)
	{
		SendCommand(0xA6, new byte[] { (byte)id, (byte)index, (byte)speed, (byte)angle1, (byte)angle2 });
	}

	public static void SetStateScreen(int id, int index, byte[] rows, int time)
	{
		// rows must hold at least 8 bytes and only the first 8 are sent; the time takes the final
		// single byte.
		byte[] data = new byte[2 + 8 + 1];
		data [0] = (byte)id;
		data [1] = (byte)index;
		Array.Copy (rows, 0, data, 2, 8);
		data [2 + 8] = (byte)time;

		SendCommand(0xA7, data);
	}

	public static void SetStatePlaySound(int id, int sound)
	{
		SendCommand(0xA8, new byte[] { (byte)id, (byte)sound });
	}

	public static void SetStatePlayUserSound(int id, int sound)
	{
		SendCommand(0xAB, new byte[] { (byte)id, (byte)sound });
	}

	public static void SetStatePlayIR(int id, int ir)
	{
		SendCommand(0xA9, new byte[] { (byte)id, (byte)ir });
	}

    public static void SetStateWait(int id, int timeout)
    {
        byte[] d = new byte[] { (byte)id, 0, 0, 0, 0 };
        // The timeout fills bytes 1–4 in platform byte order, unlike the explicit shifts in
        // SetStateTimerTrigger.
        Array.Copy(BitConverter.GetBytes(timeout), 0, d, 1, 4);
        SendCommand(0xAA, d);
    }

	public static void SetStateProximityTrigger(int id, int transition, int condition, int value, int index)
    {
        // The value is sent as 16 bits, low byte first, at bytes 3–4: 300 becomes 0x2C, 0x01.
        ushort v = (ushort)value;
		SendCommand(0xB0, new byte[] { (byte)id, (byte)transition, (byte)condition, (byte)v, (byte)(v >> 8), (byte)index });
    }

	public static void SetStateButtonTrigger(int id, int transition, int condition, int index)
	{
		SendCommand(0xB1, new byte[] { (byte)id, (byte)transition, (byte)condition, (byte)index });
	}

	public static void SetStateLightTrigger(int id, int transition, int condition, int value, int index)
	{
		SendCommand(0xB2, new byte[] { (byte)id, (byte)transition, (byte)condition, (byte)value, (byte)index });
	}

	public static void SetStateTemperatureTrigger(int id, int transition, int condition, int value, int index)
	{
		SendCommand(0xB3, new byte[] { (byte)id, (byte)transition, (byte)condition, (byte)value, (byte)index });
	}

	public static void SetStateMotionTrigger(int id, int transition, int motion, int index)
	{
		SendCommand(0xB4, new byte[] { (byte)id, (byte)transition, (byte)motion, (byte)index });
	}

	public static void SetStateSoundTrigger(int id, int transition, int condition, int value, int index)
	{
		SendCommand(0xB5, new byte[] { (byte)id, (byte)transition, (byte)condition, (byte)value, (byte)index });
	}

    public static void SetStateIRTrigger(int id, int transition, int ir)
    {
        SendCommand(0xB6, new byte[] { (byte)id, (byte)transition, (byte)ir });
    }

    public static void SetStateTimerTrigger(int id, int transition, int milliseconds, int milliseconds2)
    {
		// Both times go out as 32-bit values, low byte first: 1000 ms becomes E8 03 00 00.
		SendCommand(0xB7, new byte[] { (byte)id, (byte)transition, (byte)(milliseconds), (byte)(milliseconds >> 8), (byte)(milliseconds >> 16), (byte)(milliseconds >> 24),
			(byte)(milliseconds2), (byte)(milliseconds2 >> 8), (byte)(milliseconds2 >> 16), (byte)(milliseconds2 >> 24) });
    }

    public static void SetStateClockTrigger(int id, int transition, int hours, int minutes)
    {
        SendCommand(0xB8, new byte[] { (byte)id, (byte)transition, (byte)hours, (byte)minutes });
    }

	public static void SetStatePickUpTrigger(int id, int transition)
	{
		SendCommand(0xB9, new byte[] { (byte)id, (byte)transition });
	}

	public static void SetStatePutDownTrigger(int id, int transition)
	{
		SendCommand(0xBA, new byte[] { (byte)id, (byte)transition });
	}

    public static void RequestMagicMotorValue(int index)
    {
        SendCommand(0x49, new byte[] { (byte)index });
    }


    ///////////////////////////////////////////////////////////////
    // Magic motor functions

	public static void SetMotor(int index, sbyte speed)
	{
		// The cast keeps the two's-complement bits, so a speed of −100 is sent as 156.
		SendCommand(0x50, new byte[] { (byte)index, (byte)speed });
	}

	public static void SetServo(int index, sbyte angle)
	{
		SendCommand(0x51, new byte[] { (byte)index, (byte)angle });
	}

	public static void SetMatrix(byte[] matrix, int index)
	{
		byte[] m = new byte[9];
		// Eight row bytes come first and the index is last, the reverse of SetStateScreen's order.
		Array.Copy(matrix, m, 8);
		m[8] = (byte)index;
		SendCommand(0x52, m);
	}

	public static void SetLed(int index, byte mode, byte[] color)
	{
		byte[] mcolor = new byte[5];
		mcolor[0] = (byte)index;
		mcolor[1] = mode;
		// color fills bytes 2–4; a shorter array leaves the rest zero, and more than 3 bytes
		// throws before anything is sent.
		color.CopyTo(mcolor, 2);
		SendCommand(0x53, mcolor);
	}

	public static void PlaySound(int index)
	{
		SendCommand(0x61, new byte[] { (byte)index });
	}

    public static void PlayIr(int index)
    {
        SendCommand(0x71, new byte[] { (byte)index });
    }


	///////////////////////////////////////////////////////////////
	// Robo 1.1 functions

	public static void Robo_1_1_SetMotor(int id, int index, int speed, int wheel, int distance)
	{
		// Robo 1.1 fields are 16 bits sent high byte first, so speed 300 goes out as 0x01, 0x2C.
		// These methods reuse opcodes 0xA0–0xA6 and 0xB0–0xB4 that the SetState methods also send,
		// with different body layouts.
		SendCommand(0xA0, new byte[] { (byte)id, (byte)index, (byte)(speed >> 8), (byte)speed, (byte)(wheel >> 8), (byte)wheel, (byte)(distance >> 8), (byte)distance });
	}

	public static void Robo_1_1_SetDrive(int id, int index, int reverse, int speed, int wheel, int distance)
	{
		SendCommand(0xA6, new byte[] { (byte)id, (byte)index, (byte)reverse, (byte)(speed >> 8), (byte)speed, (byte)(wheel >> 8), (byte)wheel, (byte)(distance >> 8), (byte)distance });
	}

	public static void Robo_1_1_SetServo(int id, int index, int angle)
	{
		SendCommand(0xA1, new byte[] { (byte)id, (byte)index, (byte)(angle >> 8), (byte)angle });
	}

	public static void Robo_1_1_SetLed(int id, int index, byte red, byte green, byte blue, int time, int blink)
	{
		// The time is two bytes, high byte first, between the colour bytes and the blink byte.
		SendCommand(0xA2, new byte[] { (byte)id, (byte)index, red, green, blue, (byte)(time>>8), (byte)time, (byte)blink });
	}

	public static void Robo_1_1_SetLedScreen(int id, int index, byte[] rows, int time)
	{
		byte[] data = new byte[2 + 8 + 2];
		data [0] = (byte)id;
		data [1] = (byte)index;
		Array.Copy (rows, 0, data, 2, 8);
		// Unlike SetStateScreen, the time here takes two bytes, high byte first.
		data [2 + 8] = (byte)(time>>8);
		data [2 + 8 + 1] = (byte)time;

		SendCommand(0xA3, data);
	}

	public static void Robo_1_1_PlaySound(int id, int sound)
	{
		SendCommand(0xA4, new byte[] { (byte)id, (byte)sound });
	}

	public static void Robo_1_1_PlayRecordedSound(int id, int sound)
	{
		SendCommand(0xA5, new byte[] { (byte)id, (byte)sound });
	}

	public static void Robo_1_1_SetProximityTrigger(int id, int index, int condition, int value)
	{
		SendCommand(0xB0, new byte[] { (byte)id, (byte)index, (byte)condition, (byte)value });
	}

	public static void Robo_1_1_SetButtonTrigger(int id, int index, int condition)
	{
		SendCommand(0xB1, new byte[] { (byte)id, (byte)index, (byte)condition });
	}

	public static void Robo_1_1_SetLightTrigger(int id, int index, int condition, int value)
	{
		SendCommand(0xB2, new byte[] { (byte)id, (byte)index, (byte)condition, (byte)value });
	}

	public static void Robo_1_1_SetMotionTrigger(int id, int index, int motion)
	{
		SendCommand(0xB3, new byte[] { (byte)id, (byte)index, (byte)motion });
	}

	public static void Robo_1_1_SetSoundTrigger(int id, int index, int condition, int value)
	{
		SendCommand(0xB4, new byte[] { (byte)id, (byte)index, (byte)condition, (byte)value });
	}

	public static bool SupportLongMessage(string version) {
		// The pattern is unanchored, so any x.y.z run anywhere in the text counts: "v1.2.3-beta"
		// returns true.
		Regex regex = new Regex ("\\d+\\.\\d+\\.\\d+");
		return regex.IsMatch (version);
	}

	public static bool NewBoard(string version)
	{
		// Only the first x.y.z match is read: "10.0.0" gives major 10 and returns true, while a
		// major part too large for int fails TryParse and returns false.
		Match m = Regex.Match(version, @"(?<major>\d+)\.(?<minor>\d+)\.(?<build>\d+)");
		int major;
		if (m.Success && int.TryParse (m.Groups ["major"].Value, out major)) {
			if (major >= 2) {
				return true;
			}
		}
		return false;
	}
}
