// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.DirectSound): plays nothing, only keeps time; see README.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
	public enum CooperativeLevel
	{
		Normal = 1
	}

	[Flags]
	public enum BufferPlayFlags
	{
		Default = 0,
		Looping = 1
	}

	public class Device
	{
		public Device()
		{
		}

		public void SetCooperativeLevel(Control owner, CooperativeLevel level)
		{
		}
	}

	/// <summary>
	/// A WAV file's sound, silent: the play position moves with real time at the file's byte rate.
	/// </summary>
	public class SecondaryBuffer : IDisposable
	{
		int byteRate;
		int dataLength;
		long startPosition;
		Stopwatch clock = new Stopwatch();
		bool looping;

		public SecondaryBuffer(string fileName, Device parent)
		{
			string path = StubPath.Resolve(fileName);
			if (!File.Exists(path))
			{
				throw new FileNotFoundException("Sound file not found.", fileName);
			}
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				byte[] header = reader.ReadBytes(12);
				if (header.Length < 12 || Encoding.ASCII.GetString(header, 0, 4) != "RIFF" || Encoding.ASCII.GetString(header, 8, 4) != "WAVE")
				{
					throw new InvalidDataException("Not a RIFF/WAVE file: " + fileName);
				}
				bool haveData = false;
				while (!haveData && reader.BaseStream.Length - reader.BaseStream.Position >= 8)
				{
					string id = ReadId(reader);
					long size = reader.ReadUInt32();
					long next = reader.BaseStream.Position + size + (size & 1);
					if (id == "fmt " && size >= 12)
					{
						reader.ReadInt32();
						reader.ReadInt32();
						byteRate = reader.ReadInt32();
					}
					else if (id == "data")
					{
						dataLength = (int)Math.Min(size, reader.BaseStream.Length - reader.BaseStream.Position);
						haveData = true;
					}
					reader.BaseStream.Position = next;
				}
				if (byteRate <= 0 || !haveData)
				{
					throw new InvalidDataException("No fmt or data chunk in the WAVE file: " + fileName);
				}
			}
		}

		/// <summary>
		/// Bytes played: capped at the data length, or wrapped when looping.
		/// </summary>
		public int PlayPosition
		{
			get
			{
				long position = startPosition + (long)(clock.Elapsed.TotalSeconds * byteRate);
				if (looping)
				{
					return dataLength == 0 ? 0 : (int)(position % dataLength);
				}
				return (int)Math.Min(position, dataLength);
			}
		}

		/// <summary>
		/// In hundredths of a decibel; 0 is full volume.
		/// </summary>
		public int Volume { get; set; }

		public bool Disposed { get; private set; }

		/// <summary>
		/// Starts (or goes on) from the current position; from the start when a sound has played to its end.
		/// </summary>
		public void Play(int priority, BufferPlayFlags flags)
		{
			int position = PlayPosition;
			startPosition = position >= dataLength ? 0 : position;
			looping = (flags & BufferPlayFlags.Looping) != 0;
			clock.Restart();
		}

		public void Stop()
		{
			startPosition = PlayPosition;
			clock.Reset();
		}

		public void Dispose()
		{
			Stop();
			Disposed = true;
		}

		static string ReadId(BinaryReader reader)
		{
			return Encoding.ASCII.GetString(reader.ReadBytes(4));
		}
	}
}
