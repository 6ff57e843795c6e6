/*
 * Queues named files and streams them to the robot in chunks of at most 255 bytes, one chunk in
 * flight at a time. SendNext sends the next chunk of the queue head and records the counter
 * FileTransferChunk returns. The DataTransmittedEvent handler waits for a counter at or past that
 * value, finishes and dequeues the file once all its bytes went out, and sends on. On disconnect
 * every queued file, sent or not, gets TransferFinishedEvent and all state resets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FileTransfer
{
	public delegate void TransferFinishedEventHandler(string name);
	public static event TransferFinishedEventHandler TransferFinishedEvent;
	
	class File
	{
		public string name;
		public byte[] data;
	}
	/// <summary>
	/// Offset of the next unsent byte in the file at the head of the queue.
	/// </summary>
	static int pointer = 0;
	static Queue<File> order = new Queue<File>();
	
	/// <summary>
	/// -1 means no chunk is awaiting confirmation; otherwise it is the counter the plugin must
	/// reach.
	/// </summary>
	static int target = -1;
	
	const int MaxChunk = 255;
	
	static FileTransfer()
	{
		RoboPlugin.ConnectionStateChangedEvent += (int state) =>
		{
			if(state == RoboPlugin.StateDisconnected)
			{
				foreach(var transfer in order)
				{
					if(TransferFinishedEvent != null)
						TransferFinishedEvent(transfer.name);
				}
				order.Clear();
				pointer = 0;
				target = -1;
			}
		};
		
		RoboPlugin.DataTransmittedEvent += (int counter) =>
		{
			if(target <= counter && order.Count > 0)
			{
				File file = order.Peek();
				// A file counts as complete only at the confirmation after its last chunk, when
				// pointer has reached its length.
				if(pointer >= file.data.Length)
				{
					order.Dequeue();
					
					//Send ok event
					pointer = 0;
					if(TransferFinishedEvent != null)
						TransferFinishedEvent(file.name);
				}
				target = -1;
				SendNext();
			}
		};
	}
	
	
	static void SendNext()
	{
		// While a chunk awaits confirmation nothing more is sent; the confirmation handler resumes
		// sending.
		if(target != -1)
			return;
		if(order.Count == 0)
			return;
		
		File file = order.Peek();

		// A 600-byte file goes out as 255, 255 and 90 bytes over three confirmations.
		int chunk = file.data.Length - pointer;
		if(chunk > MaxChunk)
			chunk = MaxChunk;
		
		//Send request
		if(pointer == 0)
			RoboInterface.StartFileTransfer((uint)file.data.Length, file.name);
		
		//Send file data
		byte[] data = new byte[chunk];
		System.Array.Copy(file.data, pointer, data, 0, chunk);
		target = RoboInterface.FileTransferChunk(data);
		
		pointer += chunk;
	}
	public static void Send(string name, byte[] data)
	{
		File file = new File();
		file.name = name;
		file.data = data;
		order.Enqueue(file);
		SendNext();
	}
	
	public void TestSend()
	{
		// 100 lines of the letters A to Z, each ended by byte 10, make 2700 bytes, sent in 11
		// chunks.
		byte[] data = new byte[27*100];
		for(int i = 0; i < 100; i++)
		{
			for(int j = 0; j < 27; j++)
			{
				if(j==26)
					data[i * 27 + j] = 10;
				else
					data[i * 27 + j] = (byte)('A' + j);
			}
		}
		
		Send("test textfile.txt", data);
	}
}
