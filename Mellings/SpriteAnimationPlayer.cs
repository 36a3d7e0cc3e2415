/*
 * Plays one-pass sprite animations in place and fires actions on chosen frames.
 * PlayAnimationAtPoint registers a sprite with a table of actions keyed by frame, and
 * UpdateAnimations advances every sprite. The ColumnChanged handler applies the action for each
 * new frame, such as a new vertical speed or a one-time particle splash. A sprite whose column
 * returns to 0 has finished and is removed.
 */
namespace Mellings
{
	using System;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using System.Collections;
	using System.Drawing;

	public class SpriteAnimationPlayer
	{
		private Device device;
		ArrayList animations;
		Hashtable animationInfo;
		Queue removeQueue;

		public class AnimationInfo : IComparable
		{
			public int FrameNumber;
			public bool ChangeMoveSpeed = false;
			public bool PlayedParticleEffect = false;
			public float MoveSpeedY;
			public ParticleEffects PartEffect;

			public AnimationInfo(int frameNumber, ParticleEffects effect)
			{
				FrameNumber = frameNumber;
				PartEffect = effect;
			}
			public AnimationInfo(int frameNumber, float moveSpeedY)
			{
				FrameNumber = frameNumber;
				MoveSpeedY = moveSpeedY;
				ChangeMoveSpeed = true;
			}

			#region IComparable Members

			public int CompareTo(object obj)
			{
				if (obj is AnimationInfo)
				{
					AnimationInfo other = (AnimationInfo)obj;
					// Ordering uses the frame number alone.
					return this.FrameNumber.CompareTo(other.FrameNumber);
				}
				return -1;
			}

			#endregion
		}

		public SpriteAnimationPlayer(Device device)
		{
			this.device = device;
			animations = new ArrayList();
			animationInfo = new Hashtable();
			removeQueue = new Queue();
		}

		public void PlayAnimationAtPoint(AnimatedSprite s, params AnimationInfo[] info)
		{
			// Stops horizontal movement so the animation plays where the sprite stands.
			s.MoveDirX = MoveDirection.None;
			animations.Add(s);
			s.ColumnChanged+=new EventHandler(s_ColumnChanged);
			SortedList list = new SortedList();
			foreach (AnimationInfo i in info)
			{
				// When two entries share a frame, the first one wins.
				if (!(list.ContainsKey(i.FrameNumber)))
				{
					list.Add(i.FrameNumber, i);
				}
			}
			// Hashtable.Add throws if the same sprite is already playing.
			animationInfo.Add(s, list);
		}

		public void DrawAnimations()
		{
			foreach(AnimatedSprite s in animations)
			{
				s.Render();
			}
		}        

		public void UpdateAnimations(float lastElapsed)
		{
			foreach(AnimatedSprite s in animations)
			{
				s.Update(lastElapsed);
			}
			// ColumnChanged fires inside s.Update during the loop above, so removals wait in the
			// queue until it ends.
			while (removeQueue.Count > 0)
			{
				animations.Remove(removeQueue.Dequeue());
			}
		}

		private void s_ColumnChanged(object sender, EventArgs e)
		{
			AnimatedSprite anim = (AnimatedSprite)sender;
			if (anim.Column == 0)
			{
				removeQueue.Enqueue(sender);
				animationInfo.Remove(anim);
			}else if (animationInfo.ContainsKey(anim))
			{
				SortedList animList = (SortedList)animationInfo[anim];
				if (animList.ContainsKey(anim.Column))
				{
					AnimationInfo info = (AnimationInfo)animList[anim.Column];                    
					if (info.ChangeMoveSpeed)
					{
						anim.MoveSpeedY = info.MoveSpeedY;
					}
					if ((info.PartEffect == ParticleEffects.Splash) && (!info.PlayedParticleEffect))
					{

						int offset = 15;
						// Starting 15 pixels above the sprite's bottom at its centre, this moves
						// up one pixel at a time until it finds an open pixel, so the splash
						// starts just above the surface.
						while (CollisionDetector.Singleton[(int)(anim.Location.X + .5f*anim.Rectangle.Width), (int)(anim.Location.Y+anim.Rectangle.Height - offset)] != CollisionValue.AllowAll)
						{
							offset++;
						}
						Particle.Splash(400, anim.Location.X+.5f*anim.Rectangle.Width, anim.Location.Y+anim.Rectangle.Height-offset, anim.Rectangle.Width, 50, Particle.MellingColor, 1.0f, device);
						// Marks the effect as played, so later visits to this frame skip it.
						info.PlayedParticleEffect = true;
					}
				}
			}
		}
	}
}
