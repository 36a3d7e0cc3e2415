using System.Diagnostics;

namespace Mellings
{
	public enum DirectXTimer { Start, GetLastElapsedTime }

	public class Utility
	{
		static Stopwatch watch = Stopwatch.StartNew();

		/// <summary>
		/// Start restarts the clock; GetLastElapsedTime gives the seconds since the last call.
		/// </summary>
		public static float Timer(DirectXTimer command)
		{
			// Every call restarts the watch, so GetLastElapsedTime counts from the previous call
			// of either kind.
			float elapsed = (float)watch.Elapsed.TotalSeconds;
			watch.Reset();
			watch.Start();
			return command == DirectXTimer.Start ? 0f : elapsed;
		}
	}
}
