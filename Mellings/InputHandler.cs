/*
 * Turns the form's keyboard and mouse events into game actions on the LevelHandler and the shared
 * ModelManager. Key state lives in flags and in a table of all keys, which clicks read as
 * modifiers. Mouse moves record the world point under the pointer and any screen-edge contact, and
 * each paint then reports the melling at that point and applies the edge scroll.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Timers;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Mellings{
	public class InputHandler{
		#region Class Variables

		LevelHandler levelHandler;
		Form1 parent;
		bool showCollMap;
		float scrollAmount = 1.0f;
		float vertScrollAmount;
		bool kDown = false;
		bool fDown = false;
		bool showCol = false;
		/// <summary>
		/// Maps every Keys value to whether it is held, and is filled in the constructor so that
		/// reads like keysDown[Keys.G] unbox a bool rather than null.
		/// </summary>
		Hashtable keysDown = new Hashtable();
		bool mouseAtEdge;
		bool mouseAtBottom = false;
		Point lastPoint;
		#endregion

		#region Events
		public event MouseOnMellingEventHandler MouseOnMelling;
		#endregion

		#region Event Methods
		protected virtual void OnMouseOnMelling(Melling m) {
			if (this.MouseOnMelling != null) {
				this.MouseOnMelling(this, m);
			}
		}
		#endregion

		#region Constructors

		public InputHandler(Form1 parent, LevelHandler levelHandler) {
			this.parent = parent;
			this.levelHandler = levelHandler;
			System.Reflection.FieldInfo[] fieldinfo = typeof(Keys).GetFields();
			Keys k = new Keys();
			foreach (System.Reflection.FieldInfo info in fieldinfo) {
				// Add throws on a value already stored under another name, such as Keys.Enter and
				// Keys.Return, and the empty catch skips it.
				try {
					k = (Keys)info.GetValue(typeof(Keys));
					keysDown.Add(k, false);
				} catch {
				}
			}
			parent.KeyDown += new KeyEventHandler(this.parent_KeyDown);
			parent.KeyUp += new KeyEventHandler(this.parent_KeyUp);
			parent.Paint += new PaintEventHandler(this.parent_Paint);
			parent.MouseDown += new MouseEventHandler(this.parent_MouseDown);
			parent.MouseMove += new MouseEventHandler(this.parent_MouseMove);
		}
		#endregion

		#region Properties
		public bool ShowCollisionMap {
			get { return showCollMap; }
			set { this.showCollMap = value; }
		}
		#endregion

		#region Methods

		private void parent_KeyDown(object sender, KeyEventArgs e) {
			this.keysDown[e.KeyCode] = true;
			if (e.KeyCode == Keys.K) {
				this.kDown = true;
			} else if (e.KeyCode == Keys.M) {
				this.levelHandler.ShowCollisionMap = true;
			} else if (e.KeyCode == Keys.F) {
				this.fDown = true;
			}
			if (e.KeyCode == Keys.P) {
				this.levelHandler.Paused = !this.levelHandler.Paused;
			}
			if (e.KeyCode == Keys.Q) {
				this.levelHandler.NextLevelState();
			}
			if (e.KeyCode == Keys.Escape) {
				// Escape backs out to the splash screen, and only from the splash screen does it
				// close the app.
				if (this.levelHandler.State != GameState.SplashScreen) {
					this.levelHandler.State = GameState.SplashScreen;
				} else {
					this.parent.Close();
					Application.Exit();
				}
			}
		}
		private void randomTimer_Elapsed(object sender, ElapsedEventArgs e) {
			this.levelHandler.RandomizeMellings();
		}
		private void parent_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			// lastPoint was converted with the world offset at the last mouse move; the event
			// fires on every paint and passes null when no melling is there.
			Melling lastMelling = ModelManager.Singleton.GetMellingAtPoint(this.lastPoint);
			this.OnMouseOnMelling(lastMelling);
			if (mouseAtEdge) {
				// Edge scroll is 4 pixels per paint; Transform ignores any value outside its
				// bounds, so scrolling stops once the next step would leave that range.
				ModelManager.Singleton.WorldTransform.X += scrollAmount;
			}
			if (mouseAtBottom) {
				ModelManager.Singleton.WorldTransform.Y += vertScrollAmount;
			}
		}

		private void parent_KeyUp(object sender, KeyEventArgs e) {
			this.keysDown[e.KeyCode] = false;
			if (e.KeyCode == Keys.K) {
				this.kDown = false;
			} else if (e.KeyCode == Keys.M) {
				this.levelHandler.ShowCollisionMap = false;
			} else if (e.KeyCode == Keys.F) {
				this.fDown = false;
			}
		}
		private void parent_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// Outside play, any click only advances the level state.
			if (this.levelHandler.State != GameState.MidLevel) {
					this.levelHandler.NextLevelState();
				return;
			}
			ModelManager man = ModelManager.Singleton;
			// Screen to world means subtracting the world offset: screen X 300 with an offset of
			// -100 gives world X 400.
			Point mousePt = new Point(e.X - (int)ModelManager.Singleton.WorldTransform.X, e.Y - (int)ModelManager.Singleton.WorldTransform.Y);
			if (this.fDown) {
				Melling des = man.GetMellingAtPoint(mousePt);
				if (des != null) {
					if (des is Walker) {
						Walker w = (Walker)des;
						w.Trace = !w.Trace;
					}
				}
				return;
			}
			if (kDown) {
				// Recentres the view on the click: on an 800-wide screen a click at X 500 gives
				// transX 100, shifting the world 100 left so that point lands at 400.
				int transX = this.parent.ScreenSize.Width / -2 + e.X;
				ModelManager.Singleton.WorldTransform.X -= transX;
				int transY = this.parent.ScreenSize.Height / -2 + e.Y;
				ModelManager.Singleton.WorldTransform.Y -= transY;
				return;
			}
			if (this.levelHandler.RenderRect.Contains(new Point(e.X,e.Y))) {
				bool gPressed = (bool)this.keysDown[Keys.G];
				// A right click with G held kills any melling; without G it kills the melling by
				// ToWalker unless it is a climber.
				if (e.Button == MouseButtons.Right) {
					Melling desMelling = man.GetMellingAtPoint(mousePt);
					if (gPressed && desMelling != null) {
						desMelling.Die(DeathBy.Undefined);
						return;
					} else if (desMelling != null) {
						if (desMelling.Type != LemmingType.Climber) {
							desMelling.Die(DeathBy.ToWalker);
							return;
						}
					}
				} else if (e.Button == MouseButtons.Left) {
					Melling desMelling = man.GetMellingAtPoint(mousePt);
					if (desMelling != null) {
						this.levelHandler.HandleMellingChange(desMelling);
						return;
					} else {
						if ((bool)this.keysDown[Keys.L]) {
							man.CreateWalker(this.levelHandler.Device, mousePt);
						}
					}
				}
			} else {
				// Outside the play area the click is handed to the menu in raw screen coordinates.
				mousePt = new Point(e.X, e.Y);
				this.levelHandler.ProcessMenuClick(mousePt);
			}
		}
		private void parent_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			Point mousePt = new Point(e.X - (int)ModelManager.Singleton.WorldTransform.X, e.Y - (int)ModelManager.Singleton.WorldTransform.Y);
			this.lastPoint = mousePt;
			// Only the outermost pixel column counts as an edge: with width 800, X 799 scrolls by
			// -4 and X 0 scrolls by +4.
			if (e.X > this.parent.ScreenSize.Width - 2) {
				this.mouseAtEdge = true;
				scrollAmount = -4.0f;
			} else if(e.X < 1){
				this.mouseAtEdge = true;
				scrollAmount = 4.0f;
			}else {
				this.mouseAtEdge = false;
			}
			if (e.Y > this.parent.ScreenSize.Height - 2) {
				this.mouseAtBottom = true;
				vertScrollAmount = -4.0f;
			} else if (e.Y < 1) {
				this.mouseAtBottom = true;
				vertScrollAmount = 4.0f;
			} else {
				this.mouseAtBottom = false;
			}
		}
		#endregion

	}
}
