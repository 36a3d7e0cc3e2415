/*
 * Switches the cursor to its active look while the mouse is over a melling and back to its idle
 * look otherwise.
 */
namespace Mellings{
	public class GameCursorController : ICursorController{
		InputHandler input;
		LevelHandler handler;
		LemCursor cursor;
		public GameCursorController(InputHandler input, LevelHandler handler, LemCursor cursor) {
			this.input = input;
			this.cursor = cursor;
			this.handler = handler;
			this.input.MouseOnMelling += new MouseOnMellingEventHandler(input_MouseOnMelling);
		}

		void input_MouseOnMelling(object sender, Melling m) {
			// The event fires on every paint, so swapping only on a mismatch keeps the cursor from
			// toggling each frame.
			if (m == null && cursor.CurrentCursor == Cursors.Active) {
				cursor.SwapCursors();
			} else if(m != null && cursor.CurrentCursor == Cursors.Inactive) {
				cursor.SwapCursors();
			}
		}
	}
}
