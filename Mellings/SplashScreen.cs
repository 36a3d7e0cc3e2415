/*
 * Runs the title menu on the shared Direct3D device. The constructor subscribes to the form's
 * mouse and key events, Update draws one frame per call, and Dispose detaches the handlers and
 * stops the music track. Clicks are tested against four stacked button rectangles to start
 * (raising Start), quit, open a password prompt or show credits. While the prompt is open, key
 * presses build a lower-case password that Enter hands to LevelHandler, and the two flags choose
 * what Update draws.
 */
namespace Mellings
{
	using System;
	using System.Drawing;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using System.Windows.Forms;

	public class SplashScreen : IDisposable
	{
		string enteredPassword;
		Microsoft.DirectX.Direct3D.Font creditsFont;
		Microsoft.DirectX.Direct3D.Font pwFont;
		bool creditsScreen = false;
		bool passwordPrompt = false;
		LevelHandler levelHandler;

		private LemCursor cursor;

		private Rectangle startRect;
		private Rectangle creditsRect;
		private Rectangle pwRect;
		private Rectangle quitRect;

		private Form parent;
		private Device device;
		private UnanimatedSprite splashBackground;
		private MouseEventHandler mouseMove;
		private MouseEventHandler mouseDown;
		private KeyEventHandler keyDown;

		public event EventHandler Start;
		protected virtual void OnStart(EventArgs e)
		{
			if (Start != null)
			{
				Start(this,e);
			}
		}

		static int width = 100;
		static int height = 20;
		/// <summary>
		/// Sits right of the buttons: x = 50 + 100 + 20 = 170, y = 210 - 25 + 100 + 8 = 293.
		/// </summary>
		static Rectangle pwPromptRect = new Rectangle(50+width+20,210 - 25+100+8, 100, 100);
		
		public SplashScreen(Form1 parent, Device device, LevelHandler levelHandler)
		{
			this.parent = parent;
			this.device = device;
			this.levelHandler = levelHandler;
			enteredPassword = "";
			// Buttons are 100×20 at x 50, spaced 50 pixels apart from y 185.
			startRect = new Rectangle(50, 185, width, height);
			creditsRect = new Rectangle(50, 235, width, height);
			pwRect = new Rectangle(50, 285, width, height);
			quitRect = new Rectangle(50, 335, width, height);
			splashBackground = new UnanimatedSprite(SpriteTexture.FilePath + "splash.tga", device, parent.ScreenSize, new Transform());
			creditsFont = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Arial", 14));
			pwFont = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Arial", 12, FontStyle.Bold));
			cursor = new LemCursor(parent, device);
			mouseDown = new MouseEventHandler(parent_MouseDown);
			mouseMove = new MouseEventHandler(parent_MouseMove);
			parent.MouseDown += mouseDown;
			parent.MouseMove += mouseMove;
			keyDown = new KeyEventHandler(parent_KeyDown);
			parent.KeyDown += keyDown;
		}

		public void Update()
		{
			device.BeginScene();

			if (creditsScreen)
			{
				device.Clear(ClearFlags.Target, System.Drawing.Color.Black, 1.0f, 0);
				// Both columns start at y 50, so matching lines sit side by side.
				creditsFont.DrawText(null, Credits.CreditsRoleString, 80, 50, System.Drawing.Color.Red);
				creditsFont.DrawText(null, Credits.CreditsAuthorString, 480, 50, System.Drawing.Color.Red);
			}else if (passwordPrompt)
			{
				splashBackground.Render();
				// Clears only the prompt box to black, leaving the background around it.
				device.Clear(ClearFlags.Target, System.Drawing.Color.Black, 1.0f, 0,new System.Drawing.Rectangle[] {pwPromptRect});
				pwFont.DrawText(null, "Enter Password and Press Enter:", pwPromptRect.X, pwPromptRect.Y,
					System.Drawing.Color.LightGreen);
				pwFont.DrawText(null, enteredPassword, pwPromptRect.X, pwPromptRect.Y+20,
					System.Drawing.Color.Red);
			}else
			{
				splashBackground.Render();
			}
			// Drawn last so the cursor stays above every screen.
			cursor.Draw();
			device.EndScene();
			device.Present();
		}

		public void Dispose()
		{
			parent.Cursor = System.Windows.Forms.Cursors.IBeam;
			if (splashBackground != null)
			{
				splashBackground.Dispose();
			}
			if (mouseDown != null)
			{
				parent.MouseDown-=mouseDown;
			}
			if (mouseMove != null)
			{
				parent.MouseMove -= mouseMove;
			}
			// Unhooking the handlers stops the form from calling into this disposed screen.
			parent.KeyDown -= keyDown;
			creditsFont.Dispose();
			pwFont.Dispose();
			cursor.Dispose();
			SoundManager.StopTrack();
		}

		private void startButton_Click(object sender, EventArgs e)
		{
			OnStart(EventArgs.Empty);
		}
		private void parent_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A click while credits are shown only closes them.
			if (creditsScreen)
			{
				creditsScreen = false;
				return;
			}
			// The click point moves 16 right and 16 up before testing: a click at (40, 220) tests
			// (56, 204), inside startRect, which spans y 185 to 204.
			Point adjustedPoint = new Point(e.X+16, e.Y-16);
			if (startRect.Contains(adjustedPoint))
			{
				SoundManager.PlaySound(SpriteTexture.FilePath + "beep.wav");
				OnStart(EventArgs.Empty);
			}else if (quitRect.Contains(adjustedPoint))
			{
				SoundManager.PlaySound(SpriteTexture.FilePath + "beep.wav");
				// Closes the form and stops the music before ending the message loop.
				parent.Close();
				SoundManager.StopTrack();
				Application.Exit();
			}else if (pwRect.Contains(adjustedPoint))
			{
				SoundManager.PlaySound(SpriteTexture.FilePath + "beep.wav");
				passwordPrompt = true;
			}
			else if (creditsRect.Contains(adjustedPoint))
			{
				SoundManager.PlaySound(SpriteTexture.FilePath + "beep.wav");
				creditsScreen = true;
			}
		}

		private void parent_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point adjustedPoint = new Point(e.X, e.Y);
			if (startRect.Contains(adjustedPoint))
			{
			}else if (creditsRect.Contains(adjustedPoint))
			{
			}else if (quitRect.Contains(adjustedPoint))
			{
			}else if (pwRect.Contains(adjustedPoint))
			{
			}
		}

		private void parent_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (creditsScreen)
			{
				creditsScreen = false;
				return;
			}

			if (passwordPrompt)
			{
				if (e.KeyCode == Keys.Return)
				{
					passwordPrompt = false;
					// An invalid password is dropped without notice; the prompt closes and the
					// entry clears either way.
					if (levelHandler.IsPasswordValid(enteredPassword))
					{
						levelHandler.StartLevelPassword(enteredPassword);
					}
					enteredPassword = "";
				} else if (e.KeyCode == Keys.Back)
				{
					if (enteredPassword.Length > 0)
					{
						enteredPassword = enteredPassword.Remove(enteredPassword.Length-1,1);
					}
				}
				else if (e.KeyCode.ToString().Length == 1  && (enteredPassword.Length <= 25))
				{
					// Only keys whose name is one character, the letters, are added; digit keys
					// are named D0 to D9 and are skipped. Appending at length 25 allows up to 26
					// characters.
					enteredPassword+=e.KeyCode.ToString().ToLower();
				}
			}
		}
	}


}
