using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Mellings
{
	/// <summary>
	/// A texture drawn at a location that moves by its directions and speeds.
	/// </summary>
	public abstract class GraphicSprite : IDisposable
	{
		/// <summary>
		/// Speeds in pixels a second that new sprites move at.
		/// </summary>
		public static float DefaultSpeedX = 50, DefaultSpeedY = 80;

		protected SpriteTexture tex;
		protected Sprite sprite;
		protected Vector2 location;
		protected float lastFallIncrement;
		/// <summary>
		/// Each sprite copies the default speeds when it is built; ResetYSpeed reads the static
		/// again.
		/// </summary>
		protected float moveSpeedY = DefaultSpeedY;
		float moveSpeedX = DefaultSpeedX;
		float lastHorizontalIncrement;
		MoveDirection moveDirX;
		MoveDirection moveDirY = MoveDirection.None;
		Size renderSize;
		Transform worldTransform;
		Device device;

		/// <summary>
		/// Occurs before the sprite moves; cancel it, or change where to.
		/// </summary>
		public event MovingEventHandler Moving;
		/// <summary>
		/// Occurs after the sprite moved.
		/// </summary>
		public event MovedEventHandler Moved;
		public event ChangeMoveDirectionEventHandler MoveDirectionXChanged;

		protected GraphicSprite(SpriteTexture texture, Device device, Size renderSize, Transform worldTransform)
		{
			this.tex = texture;
			this.device = device;
			this.renderSize = renderSize;
			this.worldTransform = worldTransform;
			this.sprite = new Sprite(device);
		}

		#region Movement
		public Vector2 Location
		{
			get{return location;}
			set
			{
				// Moving handlers may cancel the move or change NewLocation, and Moved receives
				// the old location. LocationNoEvent skips both events, and with them every
				// collision handler.
				MovingEventArgs e = new MovingEventArgs(value);
				if(Moving != null)
					Moving(this, e);
				if(e.Cancel)
					return;
				Vector2 old = location;
				location = e.NewLocation;
				if(Moved != null)
					Moved(this, new MovedEventArgs(old));
			}
		}
		public Vector2 LocationNoEvent
		{
			get{return location;}
			set{location = value;}
		}
		public Point PointLocation
		{
			get{return new Point((int)location.X, (int)location.Y);}
			// Setting PointLocation goes through Location and raises the events;
			// PointLocationNoEvent does not.
			set{Location = new Vector2(value.X, value.Y);}
		}
		public Point PointLocationNoEvent
		{
			get{return PointLocation;}
			set{location = new Vector2(value.X, value.Y);}
		}
		public MoveDirection MoveDirX
		{
			get{return moveDirX;}
			set
			{
				// The event fires only on a real change and carries the old direction.
				if(value == moveDirX)
					return;
				MoveDirection old = moveDirX;
				moveDirX = value;
				OnMoveDirectionXChanged(new MoveDirectionEventArgs(old));
			}
		}
		public MoveDirection MoveDirY
		{
			get{return moveDirY;}
			set{moveDirY = value;}
		}
		public float MoveSpeedX
		{
			get{return moveSpeedX;}
			set{moveSpeedX = value;}
		}
		public float MoveSpeedY
		{
			get{return moveSpeedY;}
			set{moveSpeedY = value;}
		}
		public void ResetYSpeed()
		{
			moveSpeedY = DefaultSpeedY;
		}
		/// <summary>
		/// The vertical step of the last update (down is positive).
		/// </summary>
		public float LastFallIncrement
		{
			get{return lastFallIncrement;}
		}
		/// <summary>
		/// The horizontal step of the last update (right is positive).
		/// </summary>
		public float LastHorizontalIncrement
		{
			get{return lastHorizontalIncrement;}
		}
		protected virtual void OnMoveDirectionXChanged(MoveDirectionEventArgs e)
		{
			if(MoveDirectionXChanged != null)
				MoveDirectionXChanged(this, e);
		}

		/// <summary>
		/// Takes one step for the elapsed seconds through the Moving and Moved events.
		/// </summary>
		public virtual void Update(float elapsedTime)
		{
			// A step is speed times seconds: 50 px/s over 0.02 s is 1 pixel. Down and right are
			// positive because screen Y grows downward.
			lastHorizontalIncrement = moveDirX == MoveDirection.Right ? moveSpeedX * elapsedTime
				: moveDirX == MoveDirection.Left ? -moveSpeedX * elapsedTime : 0;
			lastFallIncrement = moveDirY == MoveDirection.Down ? moveSpeedY * elapsedTime
				: moveDirY == MoveDirection.Up ? -moveSpeedY * elapsedTime : 0;
			// The increments are kept even if a Moving handler cancels, so they hold the step that
			// was attempted.
			Location = new Vector2(location.X + lastHorizontalIncrement, location.Y + lastFallIncrement);
		}
		public virtual void Update()
		{
		}
		#endregion

		#region Drawing
		public virtual Rectangle Rectangle
		{
			get{return new Rectangle(PointLocation, renderSize);}
		}
		public Size RenderSize
		{
			get{return renderSize;}
			set{renderSize = value;}
		}
		public SpriteTexture SpriteTexture
		{
			get{return tex;}
		}
		public Device Device
		{
			get{return device;}
			set{device = value;}
		}
		public Transform WorldTransform
		{
			get{return worldTransform;}
		}
		/// <summary>
		/// The part of the texture that is drawn.
		/// </summary>
		protected virtual Rectangle SourceRectangle
		{
			get{return new Rectangle(new Point(0, 0), renderSize);}
		}
		public void Render()
		{
			OnDraw(EventArgs.Empty);
		}
		protected virtual void OnDraw(EventArgs e)
		{
			if(tex == null)
				return;
			sprite.Begin(SpriteFlags.AlphaBlend);
			// The sprite is drawn at its level position shifted by the world transform, which is
			// the scroll.
			sprite.Draw(tex, SourceRectangle, new Vector3(), new Vector3(location.X + worldTransform.X, location.Y + worldTransform.Y, 0), Color.White);
			sprite.End();
		}
		#endregion

		public virtual void Dispose()
		{
			// Disposing the sprite also disposes the texture it holds.
			sprite.Dispose();
			if(tex != null)
				tex.Dispose();
		}
	}
}
