/*
 * Wraps a DirectSound device for one looping music track and any number of one-shot effects.
 * Initialize must run before either player, since both build buffers on the shared device; Update,
 * called repeatedly, frees effects whose play position has stopped moving.
 */
namespace Mellings
{
	using Microsoft.DirectX.DirectSound;
	using System.Windows.Forms;
	using System;
	using System.Collections;

	public class SoundManager
	{
		static Microsoft.DirectX.DirectSound.Device device;

		public static void Initialize(Form parent)
		{
			device = new Device();
			device.SetCooperativeLevel(parent, CooperativeLevel.Normal);
		}

		public class TimedBuffer
		{
			public SecondaryBuffer buffer;
			public int lastPlayTime;

			public TimedBuffer(SecondaryBuffer b)
			{
				buffer = b;
			}
		}

		private static SecondaryBuffer soundBuffer = null;
		private static ArrayList buffers = new ArrayList();

		public static void Update()
		{
			Queue remove = new Queue();
			foreach(TimedBuffer b in buffers)
			{
				// A position unchanged since the previous Update counts as finished.
				if (b.buffer.PlayPosition == b.lastPlayTime)
				{
					b.buffer.Stop();
					b.buffer.Dispose();
					remove.Enqueue(b);
				}else
				{
					b.lastPlayTime = b.buffer.PlayPosition;
				}
			}
			// Removal waits until after the loop because changing an ArrayList inside foreach
			// breaks its enumerator.
			foreach (object o in remove)
			{
				buffers.Remove(o);
			}
		}

		public static void StopTrack()
		{
			if ((soundBuffer!=null) && (!soundBuffer.Disposed))
			{
				soundBuffer.Stop();
				soundBuffer.Dispose();
			}
		}

		public static void PlayTrack(string fileName)
		{
			if ((soundBuffer!=null) && (!soundBuffer.Disposed))
			{
				soundBuffer.Stop();
				soundBuffer.Dispose();
			}
			soundBuffer = new SecondaryBuffer(fileName, device);
			// DirectSound volume is in hundredths of a decibel, so -500 plays the track 5 dB down.
			soundBuffer.Volume = -500;
			soundBuffer.Play(0, BufferPlayFlags.Looping);
		}

		public static void PlaySound(string fileName)
		{			
			// This local hides the static track buffer, so effects never replace or stop the
			// music.
			SecondaryBuffer soundBuffer = new SecondaryBuffer(fileName, device);
			soundBuffer.Play(0, BufferPlayFlags.Default);
			System.Console.WriteLine(soundBuffer.Volume);
			buffers.Add(new TimedBuffer(soundBuffer));
		}
	}
}
