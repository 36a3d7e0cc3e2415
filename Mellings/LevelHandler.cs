using System;
using System.Drawing;
using System.Collections;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// LevelHandler contains the logic for switching levels
	/// </summary>
	public class LevelHandler
	{

		/// <summary>
		/// Occurs when we switch levels in the level handler
		/// </summary>
		public event EventHandler SwitchedLevel;
		public event EventHandler Pause;
		public event EventHandler Unpause;
		private int currentLevel;
		private Random r;
		private string[] levelList;
		LevelParser.MellingLevel level;
		Microsoft.DirectX.Direct3D.Device device;
		/// <summary>
		/// our game states.  SplashScreen, when the splash screen is displayed,
		/// Intro, when the intro text is displayed,
		/// MidLevel, when the level is in play.
		/// EndStats, when we show stats like how many people went into the
		/// exit and the time that was left.
		/// Conclusion, when the conclusion text and the password are displayed.
		/// </summary>

		private GameState state;
		SplashScreen splash;

		public System.Drawing.Rectangle RenderRect
		{
			get { return renderRect; }
		}
		public bool ShowCollisionMap
		{
			get{return showCollisionMap;}
			set{showCollisionMap = value;}
		}
		/// <summary>
		/// Raises the <see cref="SwitchedLevel"/>
		/// event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSwitchedLevel(EventArgs e)
		{
			if(SwitchedLevel != null)
				SwitchedLevel(this, e);
		}

		public Microsoft.DirectX.Direct3D.Device Device
		{
			get{return device;}
		}
		
		/// <summary>
		/// Telling level handler about a menu click
		/// </summary>
		/// <param name="p"></param>
		public void ProcessMenuClick(System.Drawing.Point p)
		{
			menu.processClick(p);
		}
		/// <summary>
		/// Applies the selected menu function to a clicked melling. Walker, floater and exploder
		/// return early; every other function is a type change.
		/// </summary>
		public void HandleMellingChange(Melling m)
		{
			if(menu.activeFunction == LemmingType.Walker)
			{
				// Walker selection never converts: any non-walker gets a ToWalker death, and
				// walkers are left alone.
				if(m.Type != LemmingType.Walker)
				{
					//kill them
					m.Die(DeathBy.ToWalker);
				}
				
				return;
			}
			if(menu.activeFunction == LemmingType.Floater)
			{
				// Floater and exploder only set a flag on the same melling, and a use is taken
				// from the menu only when the flag was not already set.
				if(menu.TypeLeft(LemmingType.Floater) && !m.IsFloater)
				{
					m.IsFloater = true;
					menu.RemoveLemming(LemmingType.Floater);
				}
				return;

			}
			if(menu.activeFunction == LemmingType.Exploder)
			{
				if(menu.TypeLeft(LemmingType.Exploder))
				{
					if(!m.IsExploding)
					{
						m.IsExploding = true;
						menu.RemoveLemming(LemmingType.Exploder);
					}
				}
				return;
			}
			// A type change starts only from a walker that is not falling far; choosing its own
			// type does nothing.
			if(m.Type == menu.activeFunction)
				return;
			if(m.Type != LemmingType.Walker)
				return;
			if(m.IsFallingFar)
				return;
			//don't let builders transform on the top of stairs...
			if(menu.activeFunction == LemmingType.Builder)
			{
				Console.WriteLine(m.IsFalling);
				// Builders also refuse any fall, however short.
				if(m.IsFalling)
					return;
			}
			// Null for Flame or an unrecognised type, and then the melling stays as it is.
			Melling l = m.ToLemmingType(menu.activeFunction);
			Console.WriteLine(menu.activeFunction);
			if(l != null)
			{
				m.Die(DeathBy.Undefined);	//time based death, no sound
				ModelManager.Singleton.AddSprites(false, l);
			}
		}
		public string SoundPath
		{
			get{return level.SoundPath;}
		}
		/// <summary>
		/// Converts a physical coordinate into a level coordinate
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public Point TransformPoint(Point p)
		{
			// Scales by level size over screen size and truncates. Example: a ratio of 1.5 maps
			// screen X 101 to 151.5, which becomes 151.
			double xRatio = (double)level.LevelWidth / (double)parent.ScreenSize.Width;
			int newX = (int)(p.X * xRatio);
			double yRatio = (double)level.LevelHeight / (double)parent.ScreenSize.Height;
			int newY = (int)(p.Y * yRatio);
			return new Point(newX, newY);
		}
		/// <summary>
		/// Does the same thing as transform point, only since it's a float it doesn't round
		/// some of the numbers - good for projetile travveling, speed, size of objects, etc
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public Vector2 TransformVector(Vector2 v)
		{
			// Same ratios as TransformPoint without truncation, so 101 at a ratio of 1.5 stays
			// 151.5.
			double xRatio = (double)level.LevelWidth / (double)parent.ScreenSize.Width;
			float newX = (float)(v.X * xRatio);
			double yRatio = (double)level.LevelHeight / (double)parent.ScreenSize.Height;
			float newY = (float)(v.Y * yRatio);
			return new Vector2(newX, newY);
		}
		public void RainLemmings(double interval)
		{
			// Each call starts one more repeating timer, and each of its ticks drops one walker.
			System.Timers.Timer t = new System.Timers.Timer(interval);
			t.Start();
			t.Elapsed += new System.Timers.ElapsedEventHandler(rainTimer_Elapsed);
		}
		private void rainTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// X anywhere in 0 to LevelWidth - 1 and Y in 0 to 99, since the upper bound of
			// Random.Next is exclusive.
			ModelManager.Singleton.CreateWalker(device, new Point(r.Next(0, level.LevelWidth), r.Next(0, 100)));
		}

		/// <summary>
		/// The size of the render area
		/// </summary>
		readonly Size RenderArea;
		/// <summary>
		/// The rectangle containing the render area
		/// </summary>
		readonly System.Drawing.Rectangle renderRect;

		InputHandler input;
		readonly System.Drawing.Rectangle menuRect;
		LemMenu menu;
		LemCursor cursor;
		LemmingExit exit;
		bool showCollisionMap = false;

		LemmingDrop dropper;
		System.Timers.Timer intro;	//ends the intro that started it

		Microsoft.DirectX.Direct3D.Font gameOverTitleFont;	//for the conclusion screen
		Microsoft.DirectX.Direct3D.Font gameOverFont;		//for the conclusion screen
		Microsoft.DirectX.Direct3D.Font introFont;		//for the intro screen
		string timeLeftAtEnd;
		Hashtable passwords;
		ArrayList passwordList;
		bool gameOver;
		bool won;
		bool paused = false;

		Form1 parent;
		#region Profiling Functions
		void t_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			//switch the level
			System.Timers.Timer t = (System.Timers.Timer)sender;
			// A timer from an earlier level, or one firing after ENTER already ended the intro, is
			// only disposed.
			if(state != GameState.Intro || t != intro)
			{
				t.Dispose();	//the intro already ended
				return;
			}
			// The setter starts the dropper as well, so the Started check below finds it already
			// running.
			State = GameState.MidLevel;

			t.Stop();
			t.EndInit();
			t.Dispose();	//birng the timer down

			if(!dropper.Started)
				dropper.Start();
		}
		public void NextLevel()
		{
			currentLevel ++;
			try
			{
				// Past the last entry the array index throws, which is caught below as the end of
				// the game; other load errors propagate.
				LevelParser.MellingLevel l = new LevelParser.MellingLevel(levelList[currentLevel]);
				BeginLevel(l);
			}
			catch(IndexOutOfRangeException)
			{
				currentLevel--;	//no level after the last: its screen stays, and repaints under the box draw it
				System.Windows.Forms.MessageBox.Show("You Win!");
				parent.Close();
			}
		}
		public void RestartLevel()
		{
			// Reparses the file, so a restart begins from the level's initial data.
			LevelParser.MellingLevel l = new LevelParser.MellingLevel(levelList[currentLevel]);
			BeginLevel(l);
		}
		public void BeginLevel(LevelParser.MellingLevel level)
		{
			won = false;
			if(splash != null)
				splash.Dispose();
			// The old manager goes with the previous level's objects; the new one must exist
			// before anything below adds to it.
			if(ModelManager.Singleton != null)
				ModelManager.Singleton.Dispose();
			ModelManager.Initialize(device);
			Particle.InitializeDevice(device);
			this.level = level;
			//notify those who care!
			OnSwitchedLevel(EventArgs.Empty);
			// OnSwitchedLevel fires after the level field is assigned, so listeners read the new
			// level's values.
			CollisionDetector.Initialize(level.LevelWidth, level.LevelHeight);
			//level object composition
			//display the menu
			if(menu != null)
				menu.Dispose();
			// The menu must exist before InitializeGraphics, which builds the minimap on it.
			CreateMenu();
			//create the exit

			InitializeGraphics();

			// Written to the field: the setter ignores a same-value assignment and has no Intro
			// case.
			state = GameState.Intro;
			// A System.Timers.Timer interval, so IntroDuration is in milliseconds.
			intro = new System.Timers.Timer(level.IntroDuration);
			intro.SynchronizingObject = parent;	//ends the intro on the window's thread, between frames
			intro.Elapsed += new System.Timers.ElapsedEventHandler(t_Elapsed);
			intro.Start();


			// Scroll limits: a level 1600 wide with an 800-wide render area gives MinX -800, so
			// the view pans at most 800 pixels; a level exactly the render width gives MinX 0 and
			// no panning.
			Transform t = ModelManager.Singleton.WorldTransform;
			t.MaxX = 0;
			t.MinX = -(level.LevelWidth - RenderArea.Width);
			t.MaxY = 0;
			t.MinY = -(level.LevelHeight - RenderArea.Height);

			if(currentLevel == 2)
				t.X = -350;

		}
		/// <summary>
		/// Handles objects in the level that need to be graphically displayed
		/// </summary>
		void InitializeGraphics()
		{
			//exit and dropper
			exit = new LemmingExit(device, level.ExitPath, level.MellingsToWin, TransformPoint(level.ExitLocation), level.ExitSize);
			// Locations are converted with TransformPoint; the sizes are passed unscaled.
			ModelManager.Singleton.AddCollisionObject(exit);
			dropper = new LemmingDrop(level.StartMellingCount, device, TransformPoint(level.DropperLocation), 
			level.DropSize, level.DropperPath);
			UnanimatedSprite foreground = new UnanimatedSprite(level.ForegroundPath, device, level.LevelSize, ModelManager.Singleton.WorldTransform);
			UnanimatedSprite background = new UnanimatedSprite(level.BackgroundPath, device, level.LevelSize, ModelManager.Singleton.WorldTransform);
			ModelManager.Singleton.SetBackground(background);

			ModelManager.Singleton.SetForeground(foreground);
			menu.CreateMinimap(foreground, background, new Size(150, 100));

			LevelParser.MellingLevel.OneWayArea[] areas = level.OneWayAreas;
			foreach(LevelParser.MellingLevel.OneWayArea a in areas)
			{
				MoveDirection d;
				// Any value except exactly "right", case included, gives a left-only area.
				if(a.AllowDirection == "right")
					d = MoveDirection.Right;
				else
					d = MoveDirection.Left;
				// The texture path "none" builds an invisible area from a rectangle, with the
				// location truncated to whole pixels.
				if(a.TexturePath == "none")
				{
					Vector2 v = TransformVector(a.Location);
					Point p = new Point((int)v.X, (int)v.Y);
					System.Drawing.Rectangle rect = new System.Drawing.Rectangle(p, a.Size);
					new OneWayObject(device, rect, d);
				}
				else
				{
					new OneWayObject(device, a.TexturePath, a.Size, TransformVector(a.Location), d);
				}
			}
			LevelParser.MellingLevel.Hazard[] hazards = level.Hazards;
			foreach(LevelParser.MellingLevel.Hazard h in hazards)
			{
				// Hazards without a texture are skipped entirely; every hazard that is added kills
				// by fire.
				if(h.TexturePath != "none")
				{
					Hazard hazard = new Hazard(device, h.TexturePath, h.Size, TransformVector(h.Location), DeathBy.Fire);
					ModelManager.Singleton.AddCollisionObject(hazard);
				}
			}
			Utility.Timer(DirectXTimer.Start);
			exit.Won +=new EventHandler(exit_Won);
		}

		/// <summary>
		/// Creates and initializes the cursor
		/// </summary>
		void CreateCursor()
		{
			cursor = new LemCursor(parent, device);
			ICursorController icc = new GameCursorController(input, this, cursor);
			cursor.SetCursorController(icc);
		}

		/// <summary>
		/// Initializes the lemming functions specified by the level handler
		/// </summary>
		void CreateMenu()
		{
			// Every button is 60 wide and 70 high.
			int size = 60;
			int smallSize = 70;
			menu = new LemMenu(device, parent, level.LevelSize, level.LevelTime, this, input);
			menu.GameOver += new EventHandler(menu_GameOver);
			//this becomes a sprite

			if(level.NumExploders > 0)
			{
				// Seventeen frames of 48 pixels make the 816-pixel texture width; at 0.2 seconds
				// each, one cycle lasts 3.4 seconds.
				SpriteTexture tex = new SpriteTexture(device,
				SpriteTexture.FilePath + "buttons\\exploder.tga", new Size(816, 64));
				AnimatedSprite spr = new AnimatedSprite(tex, device, 1, 17, new Size(48, 64), new Transform());
				spr.Column = 0;
				spr.SecondsPerFrame = .2f;
				menu.createButton(SpriteTexture.FilePath +  "buttons\\explodericon.tga", spr, 
					new Size(size, smallSize), LemmingType.Exploder, level.NumExploders);
			}

			// A button exists only for a function the level grants at least once.
			if(level.NumDiggers > 0)
			{
				menu.createButton(SpriteTexture.FilePath +  "buttons\\diggericon.tga", SpriteTexture.FilePath +  "buttons\\diggericon.tga", 
					new Size(size, smallSize), LemmingType.Digger, level.NumDiggers);
			}
			if(level.NumPlowers > 0)
			{
				menu.createButton(SpriteTexture.FilePath +  "buttons\\bashericon.tga",SpriteTexture.FilePath + "buttons\\bashericon.tga", 
					new Size(size, smallSize), LemmingType.Plower, level.NumPlowers);
			}
			if(level.NumFloaters > 0)
			{
				menu.createButton(SpriteTexture.FilePath + "buttons\\floatericon.tga", SpriteTexture.FilePath + "buttons\\floatericon.tga", 
					new Size(size, smallSize), LemmingType.Floater, level.NumFloaters);
			}
			if(level.NumBuilders > 0)
			{
				menu.createButton(SpriteTexture.FilePath + "buttons\\buildericon.tga", SpriteTexture.FilePath + "buttons\\buildericon.tga", 
					new Size(size, smallSize), LemmingType.Builder, level.NumBuilders);
			}
			if(level.NumStoppers > 0)
			{
				menu.createButton(SpriteTexture.FilePath + "buttons\\stoppericon.tga", 
					SpriteTexture.FilePath + "buttons\\stoppericon.tga", new Size(size, smallSize), LemmingType.Stopper, level.NumStoppers);
			}
			if(level.NumOvaters > 0)
			{
				menu.createButton(SpriteTexture.FilePath + "menu1.tga", SpriteTexture.FilePath + "menu1A.tga",
					new Size(size, smallSize), LemmingType.Ovater, level.NumOvaters);
			}
			if(level.NumOcras > 0)
			{
				menu.createButton(SpriteTexture.FilePath + "buttons\\raicon.tga", SpriteTexture.FilePath + "buttons\\raicon.tga",
					new Size(size, smallSize), LemmingType.Ocra, level.NumOcras);
			}
			// Nuke and pause are always present, whatever the level grants.
			menu.CreateNukeAllButton();
			menu.CreatePauseButton();
			
			//event for paused
			menu.PauseClick +=new EventHandler(menu_PauseClick);
			//event for nuke all
			menu.NukeAllClick +=new EventHandler(menu_NukeAllClick);
			//events for changing the selected button
			menu.ButtonChanged +=new EventHandler(menu_ButtonChanged);
		}
		#endregion
		#region Graphic Funcitons
		public void DrawIntro()
		{
			Color c = Color.Black;
			device.Clear(ClearFlags.Target, c, 1f, 0);
			device.BeginScene();
			introFont.DrawText(null, level.IntroText, new System.Drawing.Rectangle(50, 50, 700, 600), DrawTextFormat.WordBreak, Color.Red);
				
			device.EndScene();
			device.Present();

		}
		#endregion

		#region Public Functions
		public bool Paused
		{
			get
			{
				return paused;
			}
			set
			{
				// The events fire before the field changes, so handlers reading Paused still see
				// the old value.
				if(value == true)	//pausing
					OnPause(EventArgs.Empty);
				else
					OnUnpause(EventArgs.Empty);
				paused = value;
			}
		}
		/// <summary>
		/// Randomizes the locations of the mellings - used when the splash screen appears
		/// </summary>
		public void RandomizeMellings()
		{
			ModelManager.Singleton.RandomizeMellings(level);
		}

		public void DrawConclusion()
		{
			string c = level.ConclusionText;
			Color color = Color.Black;
			device.Clear(ClearFlags.Target, color, 1f, 0);
			device.BeginScene();
			introFont.DrawText(null, c, new System.Drawing.Rectangle(50, 50, 700, 600), DrawTextFormat.WordBreak, Color.Green);
			// Shows the password on the current level's line. StartLevelPassword adds one through
			// NextLevel, so this password opens the following level.
			gameOverTitleFont.DrawText(null, "PW = " + passwordList[currentLevel], new System.Drawing.Rectangle(50, 240, 700, 400), DrawTextFormat.Center | DrawTextFormat.VerticalCenter, Color.Red);
			device.EndScene();
			device.Present();
		}
		public void DrawStats()
		{
			Color c = Color.Black;
			device.Clear(ClearFlags.Target, c, 1f, 0);
			device.BeginScene();
			if(won)
				gameOverTitleFont.DrawText(null, "YOU WON!", new Point(0, 0), Color.Red);
			else
				gameOverTitleFont.DrawText(null, "YOU LOST!", new Point(0, 0), Color.Red);
			gameOverFont.DrawText(null, "Number of mellings you had to save: " + exit.NumberToWin.ToString(), new Point(0, 200), Color.Green);
			gameOverFont.DrawText(null, "Number of mellings you saved      : " + exit.LemmingsSaved.ToString(), new Point(0, 250), Color.Green);
			//create the time span
			TimeSpan t = new TimeSpan(0,0,0, (int)level.LevelTime);
			//format it
			string timeSpanNum = String.Format("{0:0}:{1:00}", t.Minutes, t.Seconds);
			// Start time treats LevelTime as seconds, truncated, so 185 shows as 3:05.
			gameOverFont.DrawText(null, "Start time                           : " + timeSpanNum, new Point(0, 350), Color.Green);
			gameOverFont.DrawText(null, "Time left                            : " + timeLeftAtEnd, new Point(0, 400), Color.Green);
			
			device.EndScene();
			device.Present();
		}
		public void DrawLevel()
		{
			Color c = Color.Black;
			device.Clear(ClearFlags.Target, c, 1f, 0);
			device.BeginScene();
			// Only model updates stop while paused; the menu and cursor still update and draw.
			if(!Paused)
			{
				//iterate through all of the mellings here including big ones
				ModelManager.Singleton.UpdateAll(exit);
			}
			menu.Update(ModelManager.Singleton.AverageTime);
			//render sprites in the model manger
			if(showCollisionMap)
			{
				// The collision view replaces the normal render with the matrix plus animated
				// sprites only.
				CollisionDetector.Singleton.BlitMatrix(device, level.LevelWidth, 500);
				ModelManager.Singleton.RenderAnimatedSprites();
			}
			else
				ModelManager.Singleton.RenderAll();

			//draw the exit
			exit.draw();
			//update the cursor
			cursor.Update(ModelManager.Singleton.AverageTime);

			//draw the menu
			device.Clear(ClearFlags.Target, c, 1f, 0, new System.Drawing.Rectangle[] { menuRect });
			menu.drawMenu();
			//draw the cursor
			cursor.Draw();
				
			device.EndScene();
			device.Present();
		}
		#endregion

		#region Construction and Initializing
		/// <summary>
		/// Reads the level list and passwords and sets up input; NextLevel() opens the first level.
		/// </summary>
		public LevelHandler(Microsoft.DirectX.Direct3D.Device device, Form1 parent)
		{
			this.device = device;
			this.parent = parent;
			r = new Random();
			// The bottom 100 pixels hold the menu. An 800x600 screen gives an 800x500 render area
			// and an 800x100 menu rectangle at (0, 500).
			RenderArea = new Size(parent.ScreenSize.Width, parent.ScreenSize.Height - 100);
			renderRect = new System.Drawing.Rectangle(new Point(0, 0), RenderArea);
			menuRect = new System.Drawing.Rectangle(0, RenderArea.Height, RenderArea.Width, parent.ScreenSize.Height - RenderArea.Height);
			ReadLevelList();
			// One password per line, with line i for level i; if a line is duplicated, the later
			// index wins.
			passwordList = new ArrayList(File.ReadAllLines(SpriteTexture.FilePath + "passwords.txt"));
			passwords = new Hashtable();
			for(int i = 0; i < passwordList.Count; i++)
				passwords[passwordList[i]] = i;
			InitializeFonts();
			input = new InputHandler(parent, this);
			CreateCursor();
			// NextLevel increments before loading, so -1 makes its first call open index 0.
			currentLevel = -1;
		}
		void InitializeFonts()
		{
			System.Drawing.Font f = new System.Drawing.Font("Arial", 30, FontStyle.Bold);
			gameOverTitleFont = new Microsoft.DirectX.Direct3D.Font(device, f);
			f.Dispose();
			f = new System.Drawing.Font("Arial", 25);
			gameOverFont = new Microsoft.DirectX.Direct3D.Font(device, f);
			f.Dispose();
			f = new System.Drawing.Font("Arial", 18);
			introFont = new Microsoft.DirectX.Direct3D.Font(device, f);
			f.Dispose();

		}

		#endregion

		#region Main Class Methods
		/// <summary>
		/// used to tell the drawers which one to draw
		/// </summary>
		public void Draw()
		{
			//if we are showing the splash screen, draw it
			if(state == GameState.SplashScreen)
			{
				splash.Update();
				return;
			}
			if(state == GameState.Intro)
			{
				DrawIntro();
				return;
			}

			//if there are no lemmings left to generate, and there's no lemmings
			//feel free to display stats
			if(ModelManager.Singleton.NumLemmings <= 0 && dropper.LemmingsLeft <= 0
				&& state != GameState.EndStats && state != GameState.Conclusion)
			{
				// Reached only after the splash and intro have returned, when no mellings remain
				// in play or in the hatch; going through State captures the time left.
				State = GameState.EndStats;
			}

			if(state == GameState.Conclusion)
			{
				DrawConclusion();
				return;
			}
			if(state == GameState.MidLevel)
			{
				DrawLevel();
				return;
			}
			DrawStats();



		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Raises the <see cref="Pause"/>
		/// event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnPause(EventArgs e)
		{
			dropper.Pause();
			if(Pause != null)
				Pause(this, e);
		}
		/// <summary>
		/// Raises the <see cref="Unpause"/>
		/// event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnUnpause(EventArgs e)
		{
			dropper.Unpause();
			Utility.Timer(DirectXTimer.Start);	//the pause is not play time
			if(Unpause != null)
				Unpause(this, e);
		}
		private void menu_GameOver(object sender, EventArgs e)
		{
			//display the stats
			State = GameState.EndStats;
		}

		/// <summary>
		/// Gets and sets the game state.
		/// </summary>
		public GameState State
		{
			get{return state;}
			set
			{
				// Same-value assignments are ignored, so each side effect below runs once per
				// change of state.
				if(value == state)
					return;
				
				switch(value)
				{
					case GameState.MidLevel:
						if(level.SoundPath.EndsWith("fence.wav"))
						{
							Particle p = new Particle(8000, level.LevelWidth/2f, -10, level.LevelWidth/2f, 0, 0f,0,-75,-125, Particle.Gradient(Color.SkyBlue, Color.Blue, 30),0,device);
							p.Recycle();
						}
						Utility.Timer(DirectXTimer.Start);	//the intro is not play time
						dropper.Start();
						break;
					// The time left is captured once on entry, so the stats screen shows it
					// frozen.
					case GameState.EndStats:
						//set that value
						timeLeftAtEnd = menu.TimeLeft;
						break;
					case GameState.SplashScreen:
						SoundManager.StopTrack();

						// A fresh splash screen is built on every entry into this state.
						splash = new SplashScreen(parent, device, this);
						splash.Start +=new EventHandler(splash_Start);
						break;
				}
				state = value;

			}
		}
		private void conc_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			System.Timers.Timer t = (System.Timers.Timer)sender;
			t.Stop();
			State = GameState.Conclusion;
		}
		private void exit_Won(object sender, EventArgs e)
		{
			won = true;
		}
		/// <summary>
		/// Starts a level with a password.
		/// </summary>
		/// <param name="pw"></param>
		public void StartLevelPassword(string pw)
		{
			if(IsPasswordValid(pw))
			{
				currentLevel = (int)passwords[pw];
				NextLevel();
			}
		}

		/// <summary>
		/// Checks if a password exists
		/// </summary>
		/// <param name="pw"></param>
		/// <returns></returns>
		public bool IsPasswordValid(string pw)
		{
			return passwords.ContainsKey(pw);
		}

		void menu_NukeAllClick(object sender, EventArgs e)
		{
			//kill one lemming every 100 milliseconds
			System.Timers.Timer t = new System.Timers.Timer(100);
			// Each click adds its own timer, which stops and disposes itself once no unnuked
			// melling is left.
			t.Elapsed +=new System.Timers.ElapsedEventHandler(nukeTimer_Elapsed);
			t.Start();
		}
		/// <summary>
		/// Switches the states of the game.  Use when user presses ENTER.
		/// </summary>
		public void NextLevelState()
		{
			switch(state)
			{
				case GameState.Intro:
					State = GameState.MidLevel;
					break;
				case GameState.MidLevel:
					State = GameState.EndStats;
					break;
				case GameState.EndStats:
					// A win goes to the conclusion, where ENTER opens the next level; a loss
					// reloads the same level. Other states ignore ENTER.
					if(won)
						State = GameState.Conclusion;
					else
						RestartLevel();
					break;
				case GameState.Conclusion:
					NextLevel();
					break;
			}	
		}
		void nukeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			for(int i = 0; i < 1; i++)
			{	//kill a lemming
				// This only marks the melling exploding; its own countdown, 5 seconds by default,
				// does the killing.
				Melling m = ModelManager.Singleton.GetUnnukedMelling();
				if(m == null)
				{
					//stop the timer
					System.Timers.Timer t = (System.Timers.Timer)sender;
					t.Stop();
					t.Dispose();
					return;
				}
				else
				{
					m.IsExploding = true;
				}
			}
		}
		void menu_PauseClick(object sender, EventArgs e)
		{
			Paused = !Paused;
		}
		void menu_ButtonChanged(object sender, EventArgs e)
		{
			SoundManager.PlaySound(SpriteTexture.FilePath + "beep.wav");
		}

		#endregion

		void splash_Start(object sender, EventArgs e)
		{
			// Acts only while the splash is showing, and sets index 0 directly instead of going
			// through NextLevel.
			if(State == GameState.SplashScreen)
			{
				currentLevel = 0;
				BeginLevel(new LevelParser.MellingLevel(levelList[0]));
			}
		}
		void ReadLevelList()
		{
			string path = SpriteTexture.FilePath + "levels.txt";
			System.IO.StreamReader rstream = new System.IO.StreamReader(path);
			string list = rstream.ReadToEnd();
			rstream.Close();
			// The file is one comma-separated list and entries are not trimmed, so spaces or a
			// line break stay part of a name.
			levelList = list.Split(',');
			//hack, but file loading goes straight tot he files subdir
			for(int i = 0; i < levelList.Length; i++) 
				levelList[i] = SpriteTexture.FilePath + levelList[i];
		}
	}
}
