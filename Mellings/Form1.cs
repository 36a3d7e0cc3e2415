using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Mellings.Handlers;

namespace Mellings
{
	/// <summary>
	/// The game's window: it owns the device and draws a frame each time it paints.
	/// </summary>
	public class Form1 : Form
	{
		static int backBufferHeight;
		Device device;
		HMainMenu mainMenu;

		public Form1()
		{
			Text = "Mellings";
			ClientSize = new Size(800, 600);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			// The window paints itself fully in OnPaint and never erases its background. The
			// device's output is then not wiped between frames.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.UserPaint, true);
			PresentParameters presentParams = new PresentParameters();
			presentParams.Windowed = true;
			presentParams.SwapEffect = SwapEffect.Discard;
			device = new Device(0, DeviceType.Hardware, this, CreateFlags.SoftwareVertexProcessing, presentParams);
			// This is the height that the Digger and Floater fall limits are measured against.
			backBufferHeight = ClientSize.Height;

			// The shared font and textures are made once on the device before the main menu is
			// built.
			SoundManager.Initialize(this);
			Melling.InitializeFont(device);
			MenuButton.Initialize(device);
			Walker.CreateTexture(device);
			Builder.CreateTexture(device);
			mainMenu = new HMainMenu(device, this, "Main Menu");
		}

		public static int BackBufferHeight
		{
			get{return backBufferHeight;}
		}
		public Size ScreenSize
		{
			get{return ClientSize;}
		}

		/// <summary>
		/// Draws a frame and asks for the next, unless a modal box has the window disabled.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if(!Enabled)
				return;
			mainMenu.Update();
			SoundManager.Update();
			base.OnPaint(e);
			// Invalidate queues the next paint, so painting drives the frame loop. While the
			// window is disabled, no further paint is queued.
			Invalidate();
		}

		/// <summary>
		/// Plays the new level's sound track.
		/// </summary>
		public void levelHandler_SwitchedLevel(object sender, EventArgs e)
		{
			SoundManager.PlayTrack(((LevelHandler)sender).SoundPath);
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}
	}
}
