/*
 * Simulates a burst of coloured points drawn as a Direct3D point list. The constructor scatters
 * points around an origin with random speeds and registers with ModelManager. Each Update moves
 * the points, lowers their vertical speed by gravity and writes them into a dynamic vertex buffer
 * that Draw renders. Points entering a pixel that is not fully open either restart, when
 * recycling, or decay and die. The effect frees its buffer and unregisters once all points are
 * dead or about four seconds of update time have passed.
 */
namespace Mellings
{
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using System;
	using System.Collections;
	using System.Drawing;

	public partial class Particle
	{
		private Random rand = new Random();
		private ArrayList points = new ArrayList();

		private VertexBuffer toDraw = null;

		private float gravity;
		private int size;
		private bool recycle = false;
		private float totalUpdateTime = 0;
		private float timeBeforeDeath = 4; // 4 seconds;

		private int delay = 0;
		private int deathCount = 0;
		private Device device;

		public static void InitializeDevice(Device d)
		{
			d.RenderState.CullMode = Cull.None;
			// The negative height flips y so screen coordinates grow downward; the depth range
			// 1.0–1.01 brackets the z of 1 that Update gives every vertex.
			d.Transform.Projection = Matrix.OrthoLH(800f, -600f, 1.0f, 1.01f);
			d.RenderState.Lighting = false;
			d.VertexFormat = VertexFormats.Diffuse | VertexFormats.Position;
		}

		// fireworks effect
		public static Particle Explosion(int num, float x, float y, float speed, Color[] colors, float gravity, Device device)
		{
			// Zero spread puts every point at (x, y); both speed components come from [-speed,
			// speed].
			return new Particle(num, x,y,
				0,0,
				-speed, speed,
				-speed, speed,
				colors,gravity,device);
		}

		// lemming splash
		public static Particle Splash(int num, float x, float y, float width, float speed, Color[] colors, float gravity, Device device)
		{
			// Points spread half the width either side of x; vertical speed lies in [0, speed].
			return new Particle(num, x,y,
				width*.5f,0,
				-speed, speed,
				0, speed,
				colors,gravity,device);
		}
		public Particle(int num, float x, float y, float varX, float varY, float minSpeedX, float maxSpeedX, float minSpeedY, float maxSpeedY, Color[] colors, float gravity, Device device)
		{
			toDraw = new VertexBuffer(typeof(CustomVertex.PositionColored), num, device,
				Usage.Dynamic,
				CustomVertex.PositionColored.Format,
				Pool.Default);

			this.gravity = gravity;

			for (int a=0;a<num; a++)
			{
				// colors needs at least one entry; each point takes one at random.
				points.Add(new MovingPoint(
							x+RandBetween(-varX,varX), y+RandBetween(-varY,varY), 
							RandBetween(minSpeedX,maxSpeedX), RandBetween(minSpeedY,maxSpeedY),
						colors[rand.Next(0,colors.Length)]));
			}

			size = num;

			this.device = device;

			// Fills the vertex buffer before the first Draw without advancing time.
			Update(0);

			ModelManager.Singleton.AddParticle(this);

		}

		public static Color[] MellingColor
		{
			get
			{
				Color[] toReturn = {Color.FromArgb(0x06,0x00,0x80),
			Color.FromArgb(0x79,0x3D,0x00),
			Color.FromArgb(0xD0,0xB0,0x90),
			Color.FromArgb(0xB0,0xC0,0x60)};
				return toReturn;
			}
		}

		public static Color[] Gradient(Color start, Color end, int num)
		{
			Color[] toReturn = new Color[num];
				
			// The steps divide by num, so the last entry stops one step short of end: R from 0 to
			// 100 with num 4 gives 0, 25, 50, 75. A num of 0 returns an empty array.
			double incR = ((double)(end.R-start.R))/((double)num);
			double incG = ((double)(end.G-start.G))/((double)num);
			double incB = ((double)(end.B-start.B))/((double)num);

			for (int a=0;a<num;a++)
			{
				toReturn[a]= System.Drawing.Color.FromArgb((int)(start.R+a*incR), (int)(start.G+a*incG), (int)(start.B+a*incB));
			}
			return toReturn;
		}

		public void Update(float lastTime)
		{
			totalUpdateTime+=lastTime;
			CustomVertex.PositionColored[] verts = (CustomVertex.PositionColored[])toDraw.Lock(0,0);
			int count = 0;
			foreach(MovingPoint current in points)
			{
				// When recycling, only points with index up to delay move, so one more is released
				// per update: on the third update delay is 2 and points 0–2 move.
				if (delay >= count || !recycle)
				{
					current.Update(lastTime);
					current.Speed = new Vector2(current.Speed.X, current.Speed.Y-gravity);
				}

				// A point on a pixel that is not fully open gets no new vertex position and keeps
				// the last one written.
				if (CollisionDetector.Singleton[(int)current.Position.X, (int)current.Position.Y] != CollisionValue.AllowAll)
				{
					if (recycle)
					{
						current.Restart();
					}else
					{
						// Without recycling, a point first gets a decay of 50; once its decay
						// reads 0 it is marked dead and counted once.
						if (current.GetDecay() == 0 && !current.Dead())
						{
							deathCount++;
							current.Die();
						}else if (current.GetDecay() == -1)
						{
							current.StartDecay(50);
						}
					}
				}else
				{
					verts[count].Position = new Vector3(current.Position.X,current.Position.Y,1);
				}

				verts[count].Color = System.Drawing.Color.FromArgb(255,current.Color).ToArgb();
				count++;
			}
			toDraw.Unlock();
			// deathCount reaches size once every point has died; either condition disposes the
			// buffer, after which Vertices no longer holds a usable buffer.
			if (deathCount >= size || totalUpdateTime > timeBeforeDeath)
			{
				totalUpdateTime = 0;
				deathCount = 0;
				toDraw.Dispose();
				ModelManager.Singleton.RemoveParticle(this);
			}
			delay++;
		}

		public VertexBuffer Vertices
		{
			get { return toDraw; }
		}
		public int Size
		{
			get { return size; }
		}
		
		public void Draw(Device d)
		{
			// The orthographic view is centred on the origin, so subtracting half of 800×600 puts
			// screen (0, 0) at the top-left; the world offset then scrolls the effect with the
			// level.
			d.Transform.World = Matrix.Translation( ModelManager.Singleton.WorldTransform.X-400, ModelManager.Singleton.WorldTransform.Y-300, 0f );
			d.SetStreamSource(0, Vertices, 0);
			d.DrawPrimitives(PrimitiveType.PointList, 0, Size);

		}
		
		public void Recycle()
		{
			recycle = !recycle;
		}

		
		public void Decay(int decay)
		{
			foreach (MovingPoint mp in points)
			{
				// Each point gets its own random decay in [0, decay).
				mp.StartDecay(rand.Next(decay));
			}
		}
		
		public float RandBetween(float min, float max)
		{
			// Uniform in [min, max); with min equal to max it returns min.
			return (max - min) * (float)rand.NextDouble() + min;
		}


		public partial class MovingPoint
		{
			private Vector2 position;
			private Vector2 speed;
			private Vector2 origin;
			private Vector2 startSpeed;
			private bool isDead = false;
			private int decay = -1;
			private int decayMax = -1;
			private Color color;

			public MovingPoint(float x, float y, float speedX, float speedY, Color color)
			{
				position.X = x;
				position.Y = y;
				origin = position;

				speed.X = speedX;
				speed.Y = speedY;
				startSpeed = speed;
				this.color = color;
			}

			public Vector2 Speed
			{
				get { return speed; }
				set { speed = value; }
			}

			public Vector2 Position
			{
				get { return position; }
				set { position = value; }
			}

			public Color Color
			{
				get { return color; }
			}

			public void Restart()
			{
				position = origin;
				speed = startSpeed;
				// Restores the value from the last StartDecay, or -1 if none; isDead is left
				// unchanged.
				decay = decayMax;
			}

			public void Die()
			{
				isDead = true;
			}

			public bool Dead()
			{
				return isDead;
			}
			
			public int GetDecay()
			{
				return decay;
			}
			
			public void StartDecay(int decay)
			{
				this.decay = decay;
				this.decayMax = this.decay;
			}
		}
	}
}
