/*
 * Builds a background layer of animated sprites from per-city resource tables and drives them all
 * from one clock. The Layer constructor picks a resource array by city name and id, makes
 * num_instances sprites per resource with a subclass chosen by its behavior, sizes and places each
 * one, and adds it as a child. Layer.Update advances a day/night timer, calls Switching on every
 * child when the timer reaches its duration, then calls _Update on each child. _Update loops each
 * sprite through an animation phase, in which the virtual Update sets transforms, positions or
 * texture coordinates from totalTime, and then a wait phase.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	/// <summary>
	/// I create that to aggregate an update function to sprite to gain more control.
	/// </summary>
	public class UpdateSprite : UISprite
	{
		/// <summary>
		/// Stores the current position as an offset, so that later Update calls work relative to
		/// the origin and the offset is added back afterwards; for example, fixed at (100,50), a
		/// whale Update that places itself at (0,-300) ends at (100,-250).
		/// </summary>
		public void Fix()
		{
			x = X;
			y = Y;
			isFixed = true;
		}
		protected float StartOffset = 0.0f;
		protected float totalTime = 0.0f;
		protected float AnimationTime = 0.0f;
		protected float WaitTime = 0.0f;
		/// <summary>
		/// While true, _Update stops advancing totalTime, so animations freeze during a slide
		/// effect.
		/// </summary>
		protected bool isSwitching = false;
		
		private float x = 0.0f;
		private float y = 0.0f;
		private bool isFixed = false;
		
		public Game.BGResource resource = null;
		
		public UpdateSprite() : base(1)
		{
			// Derived constructor bodies set StartOffset only after this runs, so totalTime starts
			// at zero rather than at their offset.
			totalTime = StartOffset;
		}
		
		public void _Update(float elapsedTime)
		{
			if (Game.options.paused) return;
			
			if (!isSwitching) totalTime += elapsedTime;
			// With AnimationTime 4, WaitTime 2 and StartOffset 0, Update runs while totalTime is
			// below 4, nothing happens from 4 to 6, and at 6 the cycle restarts.
			if (totalTime < AnimationTime + StartOffset)
			{
				if (isFixed)
				{
					// Update runs with the sprite at the origin, so any position it sets is
					// relative, and then the stored offset is added on top.
					SetPosition(0.0f,0.0f);
					Update();
					SetPosition(X+x,Y+y);
				}
				else Update();
			}
			else if(totalTime >= AnimationTime + WaitTime + StartOffset) totalTime = StartOffset;
		}
		
		protected virtual void Update()
		{
			
		}
		
		public virtual void Switching()
		{
			// The int value of objType indexes two-entry arrays below, so only values 0 and 1 pick
			// a direction.
			if (resource.objType == Game.BGResourceObject.None || resource.type == Game.BGResourceType.DayAndNight) return;
			// A visible sprite slides out and is hidden when the effect stops; a hidden one slides
			// in.
			if (Visible)
			{
				FourWayDirection[] dirs = {FourWayDirection.Up, FourWayDirection.Down};
				UISlideOut slideOut = new UISlideOut(this,Timings.BACKGROUND_SWITCH_DAY_NIGHT,dirs[(int)resource.objType]);
				slideOut.EffectStopped += (object sender, EventArgs e) =>
				{
					Visible = false;
					isSwitching = false;	
				};
				slideOut.Start();
				isSwitching = true;
			}
			else
			{
				FourWayDirection[] dirs2 = {FourWayDirection.Down, FourWayDirection.Up};
				UISlideIn slideIn = new UISlideIn (this,Timings.BACKGROUND_SWITCH_DAY_NIGHT,dirs2[(int)resource.objType]);
				slideIn.EffectStopped += (object sender, EventArgs e) =>
				{
					isSwitching = false;	
				};
				slideIn.Start();
				isSwitching = true;
			}
		}
	}
	
	public class InvertedXSprite : UpdateSprite
	{
		public InvertedXSprite()
		{
			Transform3D = Matrix4.Scale(-1.0f,1.0f,1.0f);
		}
	}
	
	public class WhaleSprite : UpdateSprite
	{
		public WhaleSprite() : base()
		{
			AnimationTime = Timings.WHALE_ANIMATION;
			WaitTime = Timings.WHALE_STOP_TIME;
			StartOffset = AnimationTime * 0.5f;
		}
		
		protected override void Update()
		{
			// The angle goes from 0 to 2π across one animation phase; a quarter of the way through
			// gives π/2 and a y of -300.
			float angle = 2 * FMath.PI * ( (totalTime - StartOffset) / AnimationTime);
			Transform3D = Matrix4.RotationZ(angle);
			
			SetPosition(0.0f, -FMath.Sin(angle) * 300);
		}
	}

	public class TrainSprite : UpdateSprite
	{
		protected float HalfAnimation;
		protected bool inverse = false;
		
		public TrainSprite() : base()
		{	
			WaitTime = Timings.TRAIN_STOP_TIME;
			// One cycle is a forward run, a stop, a return run and a second stop, and the base
			// wait then adds one more WaitTime.
			AnimationTime = Timings.TRAIN_ANIMATION * 2.0f + WaitTime * 2.0f;
			HalfAnimation = Timings.TRAIN_ANIMATION;
			StartOffset = 0.0f;
		}
		
		protected override void Update()
		{
			// Skips the stop windows, leaving the sprite where the last run ended. With
			// HalfAnimation 10 and WaitTime 5, runs happen over 0–10 and 15–25.
			if ((totalTime > HalfAnimation && totalTime < HalfAnimation + WaitTime) 
				|| totalTime > HalfAnimation * 2.0f + WaitTime) return;
			
			inverse = totalTime > AnimationTime * 0.5f;
			float progress;
			var unit = GetUnit(0);
			if (inverse)
			{
				unit.U1 = 0.0f;
				unit.U2 = 1.0f;
				// Runs from 1 back to 0 on the return leg: at totalTime 20, (30-5-20)/10 gives
				// 0.5.
				progress = (AnimationTime - WaitTime - totalTime) / HalfAnimation;
			}
			else 
			{
				// Swapped U values mirror the texture horizontally, so the image faces the
				// direction of travel.
				unit.U1 = 1.0f;
				unit.U2 = 0.0f;
				progress = totalTime / HalfAnimation;
			}
			// Progress 0 to 1 moves the sprite across four viewport widths.
			SetPosition(AppMain.viewport.Width * 4.0f * progress,Y);
		}
	}
	
	public class Animation2Sprite : UpdateSprite
	{
		bool updateSize = true;
		public Animation2Sprite()
		{
			AnimationTime = Timings.ANIMATION2_TIME;
			StartOffset = 0;
			WaitTime = 0;
		}
		
		protected override void Update()
		{
			base.Update();
			var unit =  GetUnit(0);
			if (updateSize)
			{
				updateSize = false;
				// Halved once because the texture holds two frames side by side.
				unit.SetSize(unit.Width * 0.5f,unit.Height);
			}
			// Gives frame 0 in the first half of the animation phase and frame 1 in the second,
			// since Update only runs while totalTime is below AnimationTime.
			float i = FMath.Floor(totalTime / (AnimationTime*0.5f) );
			unit.U1 = 0.5f * i;
			unit.V1 = 0.0f;
			unit.U2 = 0.5f * (i+1.0f);
			unit.V2 = 1.0f;
		}
		
	}
	
	public class Animation2Train : TrainSprite
	{
		float Animation2Time;
		bool updateSize = true;
		public Animation2Train()
		{
			Animation2Time = Timings.ANIMATION2_TIME;
		}
		
		protected override void Update()
		{
			// The base call may return early during stops, but the frame below still alternates,
			// so the sprite keeps animating while it waits.
			base.Update();
			var unit =  GetUnit(0);
			if (updateSize)
			{
				updateSize = false;
				unit.SetSize(unit.Width * 0.5f,unit.Height);
			}
			// Alternates 0 and 1 every half of Animation2Time and wraps with modulo because the
			// train cycle is longer than two frames.
			int index = (int)FMath.Floor(totalTime / (Animation2Time*0.5f) ) % 2;
			if (inverse) 
			{
				unit.U1 = 0.5f * index;
				unit.V1 = 0.0f;
				unit.U2 = 0.5f * (index+1.0f);
				unit.V2 = 1.0f;
			}
			else
			{
				unit.U1 = 0.5f * (index+1.0f);
				unit.V1 = 0.0f;
				unit.U2 = 0.5f * index;
				unit.V2 = 1.0f;
			}
		}
		
	}
	
	public class InvertedXAnimation2Sprite : Animation2Sprite
	{
		protected override void Update()
		{
			base.Update();
			var unit = GetUnit(0);
			// Swapping U1 and U2 mirrors whichever frame the base picked.
			var tmp = unit.U1;
			unit.U1 = unit.U2;
			unit.U2 = tmp;
		}
	}
	
	public class RotationBall : TrainSprite
	{
		bool set_unitAlign = true;
		public RotationBall()
		{	
			WaitTime = Timings.TRAIN_STOP_TIME;
			AnimationTime = Timings.ROTATION_BALL_ANIM_TIME * 2.0f + WaitTime * 2.0f;
			HalfAnimation = Timings.ROTATION_BALL_ANIM_TIME;
			StartOffset = 0;
		}
		
		protected override void Update()
		{
			base.Update();
			
			if (set_unitAlign) 
			{
				var unit = GetUnit (0);
				// Centres the image on the sprite origin so the rotation pivots around its middle.
				unit.SetPosition(-unit.Width * 0.5f, -unit.Height * 0.5f);
				set_unitAlign = false;
			}
			
			// Assigning Transform3D replaces the whole matrix, including the translation that
			// holds X and Y, so the position set by the train motion is saved and written back.
			var oldX = X; var oldY = Y;
			SetPosition(0.0f,0.0f);
			// One full turn per ROTATION_BALL_TIME; the sign flips on the return leg.
			if (!inverse) Transform3D = Matrix4.RotationZ(2 * FMath.PI / Timings.ROTATION_BALL_TIME * totalTime);
			else Transform3D = Matrix4.RotationZ(-2 * FMath.PI / Timings.ROTATION_BALL_TIME * totalTime);
			SetPosition(oldX, oldY);
		}
	}
	
	public class SlopedSprite : UpdateSprite
	{
		protected Matrix4 rot = Matrix4.RotationZ(0.5f);
		
		public SlopedSprite()
		{
			// With WaitTime 0, the fixed transform is applied every frame and the cycle simply
			// restarts at 1000.
			AnimationTime = 1000.0f;
		}
		
		protected override void Update()
		{
			base.Update();
			Transform3D = rot;
		}
	}
	
	public class HorizontalMountain : SlopedSprite
	{
		public HorizontalMountain()
		{
			// Replaces the base rotation of 0.5 radians because the derived constructor runs after
			// the base one.
			rot = Matrix4.RotationZ(0.25f) * Matrix4.Scale(-1.0f,1.0f,1.0f);
		}
	}
	
	public class LiedSprite : SlopedSprite
	{
		public LiedSprite()
		{
			rot = Matrix4.RotationZ(FMath.PI / 2);
		}
	}
	
	public class SlopedInvertedX : SlopedSprite
	{
		public SlopedInvertedX()
		{
			rot = Matrix4.RotationZ(FMath.PI / 2) * Matrix4.Scale(-1.0f,1.0f,1.0f);
		}
	}
	
	public class RotatorBackground : UpdateSprite
	{
		public RotatorBackground()
		{
			AnimationTime = Timings.BACKGROUND_DAY_NIGHT_DURATION * 2.0f;
			StartOffset = Timings.BACKGROUND_DAY_NIGHT_DURATION * 0.5f;
			WaitTime = 0;
		}
		
		protected override void Update()
		{
			float angle = 2 * FMath.PI;
			// A full turn spans two day/night periods; at totalTime equal to StartOffset plus half
			// the duration, c is 0.25, a quarter turn.
			float c = (totalTime - StartOffset) / AnimationTime;
			Transform3D = Matrix4.RotationZ(c * angle);
		}
	}
	
	public class Layer : UIElement
	{	
		protected float scale_xy;
		float TotalElapsedTime = 0.0f;
		
		public Layer(MenuBase container, City city, int id, float scale_xy = 1.5f) : base()
		{
			this.scale_xy = scale_xy;
			Console.WriteLine("CityName'{0}=>{1}' id=\"{2}\"",city.CityName,(int)city.CityName,id);
			// Indexes the resource tables first by the city name's int value, then by layer id.
			SetupLayer(container,Game.cities_resources[(int)city.CityName][id]);
		}
		
		protected void SetupLayer(MenuBase container, Game.BGResource[] city_res)
		{
			foreach(var res in city_res)
			{
				// One image is loaded per resource and shared by all its instances.
				ImageAsset image = container.LoadImage(res.resource);
				float w = image.Width * scale_xy; float h = image.Height * scale_xy;
				UpdateSprite sprite = null;
				for(int j = 0; j < res.num_instances; ++j)
				{
					switch(res.behavior)
					{
						case Game.BGResourceBehavior.RotationBall:
							sprite = new RotationBall();
							break;
						case Game.BGResourceBehavior.Animation2:
							sprite = new Animation2Sprite();
							break;
						case Game.BGResourceBehavior.Train:
							sprite = new TrainSprite();
							break;
						case Game.BGResourceBehavior.Animation2Train:
							sprite = new Animation2Train();
							break;
						case Game.BGResourceBehavior.RotatorBackground:
							sprite = new RotatorBackground();
							break;
						case Game.BGResourceBehavior.InvertXAxis:
							sprite = new InvertedXSprite();
							break;
						case Game.BGResourceBehavior.Whale:
							sprite = new WhaleSprite();
							break;
						case Game.BGResourceBehavior.InvertXAnimation2:
							sprite = new InvertedXAnimation2Sprite();
							break;
						case Game.BGResourceBehavior.Lied:
							sprite = new LiedSprite();
							break;
						case Game.BGResourceBehavior.Sloped:
							sprite = new SlopedSprite();
							break;
						case Game.BGResourceBehavior.HorizontalMountain:
							sprite = new HorizontalMountain();
							break;
						case Game.BGResourceBehavior.LiedInvertX:
							sprite = new SlopedInvertedX();
							break;
						default:
							sprite = new UpdateSprite();
							break;
					}
					sprite.resource = res;
					sprite.Image = image;
					sprite.ShaderType = ShaderType.Texture;
					
					var unit = sprite.GetUnit(0);
					// Extra vertical stretch for screens taller than 544: a height of 1088 gives
					// 0.5, adding half the image height, while 544 gives 0.
					float scale_y = (AppMain.viewport.Height / 544.0f - 1.0f) * 0.5f;
					
					// Scale factors are read modulo their length, so a short array repeats across
					// instances, and Abs drops any sign.
					unit.SetSize(w * FMath.Abs(res.scalations[(j*2) % res.scalations.Length]),h * FMath.Abs(res.scalations[(j*2+1) % res.scalations.Length]) + h * scale_y);
					unit.SetPosition(-unit.Width/2.0f,-unit.Height/2.0f);
					// Locations are not wrapped, so they must hold two entries per instance.
					// Adding half the size makes a location the top-left corner, because the unit
					// is centred on the sprite.
					sprite.SetPosition(res.locations[j*2] * scale_xy + unit.Width/2.0f,res.locations[j*2+1] * scale_xy + res.locations[j*2+1] * scale_y + unit.Height/2.0f);
					if (res.behavior != Game.BGResourceBehavior.None) sprite.Fix();
					// Night resources start hidden and appear at the first switch.
					sprite.Visible = (res.type != Game.BGResourceType.Night);
					AddChildLast(sprite);
				}
			}
		}
		
		void SwitchDayNight()
		{
			foreach(var child in Children)
			{
				// The cast requires every child of a layer to be an UpdateSprite.
				UpdateSprite upsprite = (UpdateSprite)child;
				upsprite.Switching();
			}
		}
		
		public void Update(float elapsedTime)
		{
			if (!Game.options.paused)
			{
				TotalElapsedTime += elapsedTime;
				if (TotalElapsedTime >= Timings.BACKGROUND_DAY_NIGHT_DURATION)
				{
					SwitchDayNight();
					// Resetting to zero discards any overshoot past the duration, and the switch
					// happens before the children update in the same frame.
					TotalElapsedTime = 0.0f;
				}			
				foreach(var child in Children)
				{
					UpdateSprite upsprite = (UpdateSprite)child;
					upsprite._Update(elapsedTime);
				}
			}
		}
	}
}
