/*
 * Timed effects that move a UISprite. The base class measures progress as a fraction of the
 * duration and leaves out time spent while the game is paused. The slide effects fix their start
 * and end positions in OnStart, then interpolate linearly between them on each update. Only Up and
 * Down are handled; any other direction throws in OnStart.
 */
using System;
using System.Linq;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;

namespace MELTAZO
{
	/// <summary>
	/// UIEffect. This is the base effect used for defining
	/// animations and other timed events.
	/// </summary>
	public class UIEffect : Effect
	{
		#region Fields
		protected UISprite Target;
		protected float AnimationTime;
		/// <summary>
		/// Time spent paused since the effect started, removed from the elapsed time.
		/// </summary>
		protected float StoppedTime;
		#endregion
		
		#region Properties
		protected float ElapsedAnim {
			// Example: with a duration of 2, 3 seconds elapsed and 1 second paused give 1.0, so
			// the effect finishes.
			get { return (TotalElapsedTime - StoppedTime) / AnimationTime; }
		}
		#endregion

		#region Constructor
		public UIEffect(UISprite target, float time) {
			Target = target;
			AnimationTime = time;
			StoppedTime = 0;
		}
		#endregion
		
		#region Methods
		protected override void OnStart() { }
		protected override void OnStop() { }

		protected override EffectUpdateResponse OnUpdate(float elapsedTime) {
			if (Game.options.paused) {
				// Paused time is banked so progress stays frozen, and the effect cannot finish
				// while paused.
				StoppedTime += elapsedTime;
				return EffectUpdateResponse.Continue;
			} else if (ElapsedAnim >= 1) {
				return EffectUpdateResponse.Finish;
			} else return EffectUpdateResponse.Continue;
		}
		#endregion
	}

	/// <summary>
	/// UISlideIn. This effect makes the provided UISprite slide into
	/// view from off of the screen in the specified direction.
	/// </summary>
	public class UISlideIn : UIEffect {
		#region Fields
		protected Vector2 endPos;
		protected Vector2 startPos;
		protected FourWayDirection Direction;
		#endregion

		#region Constructor
		public UISlideIn (UISprite target, float time, FourWayDirection dir) : base(target, time) {
			Direction = dir;
		}
		#endregion
		
		#region Methods
		protected override void OnStart() {
			endPos = new Vector2(Target.X, Target.Y);

			// Starts below any real extent so the first unit replaces it; spriteY ends as the
			// lowest unit bottom edge relative to the sprite.
			float spriteX = -99999999999999999999999.0f;
			float spriteY = -99999999999999999999999.0f;

			for (int i = 0; i < Target.UnitCount; i++) 
			{
				var unit = Target.GetUnit(i);
				spriteX = FMath.Max(unit.X + unit.Width, spriteX);
				spriteY = FMath.Max(unit.Y + unit.Height, spriteY);
			}

			switch (Direction) {
				case FourWayDirection.Down:
					// Down starts above the top edge by the sprite's full depth; Up starts below
					// the viewport by half of that depth.
					startPos = new Vector2(Target.X, -FMath.Abs(spriteY));
					break;
				case FourWayDirection.Up:
					startPos = new Vector2(Target.X, AppMain.viewport.Height + spriteY * 0.5f);
					break;
				default: throw new NotSupportedException();
			}
			// Moved to the start and shown before the first update, so the sprite is not seen at
			// its end position first.
			Target.SetPosition(startPos.X, startPos.Y);
			Target.Visible = true;
		}
		protected override EffectUpdateResponse OnUpdate(float elapsedTime) {
			if (base.OnUpdate(elapsedTime) == EffectUpdateResponse.Finish) {
				// Snaps to the exact end, since the last interpolated step may fall short of it.
				Target.SetPosition(endPos.X, endPos.Y);
				return EffectUpdateResponse.Finish;
			} else {
				// Linear interpolation; while paused ElapsedAnim does not advance, so the sprite
				// holds still.
				Vector2 current = startPos + (endPos - startPos) * ElapsedAnim;
				Target.SetPosition(current.X, current.Y);
				return EffectUpdateResponse.Continue;
			}
		}
		#endregion
	}

	/// <summary>
	/// UISlideOut. This effect makes the provided UISprite slide out of
	/// view from the center of the screen in the specified direction.
	/// </summary>
	public class UISlideOut : UIEffect {
		#region Fields
		protected Vector2 endPos;
		protected Vector2 startPos;
		protected FourWayDirection Direction;
		#endregion

		#region Constructor
		public UISlideOut (UISprite target, float time, FourWayDirection dir) : base(target, time) {
			Direction = dir;
		}
		#endregion
		
		#region Methods
		protected override void OnStart() {
			// The slide starts wherever the sprite is now.
			startPos = new Vector2(Target.X, Target.Y);

			float spriteX = -99999999999999999999999.0f;
			float spriteY = -99999999999999999999999.0f;
			
			for (int i = 0; i < Target.UnitCount; i++) 
			{
				var unit = Target.GetUnit(i);
				spriteX = FMath.Max(unit.X + unit.Width, spriteX);
				spriteY = FMath.Max(unit.Y + unit.Height, spriteY);
			}
			
			switch (Direction) {
				case FourWayDirection.Up:
					// Up leaves over the top edge by the sprite's full depth; Down goes past the
					// bottom by half of it.
					endPos = new Vector2(Target.X, -FMath.Abs(spriteY));
					break;
				case FourWayDirection.Down:
					endPos = new Vector2(Target.X, AppMain.viewport.Height + spriteY * 0.5f);
					break;
				default: throw new NotSupportedException();
			}
			Target.SetPosition(startPos.X, startPos.Y);
			Target.Visible = true;
		}
		protected override EffectUpdateResponse OnUpdate(float elapsedTime) {
			if (base.OnUpdate(elapsedTime) == EffectUpdateResponse.Finish) {
				// On finish the sprite is put back where it started.
				Target.SetPosition(startPos.X, startPos.Y);
				return EffectUpdateResponse.Finish;
			} else {
				Vector2 current = startPos + (endPos - startPos) * ElapsedAnim;
				Target.SetPosition(current.X, current.Y);
				return EffectUpdateResponse.Continue;
			}
		}
		#endregion
	}
}
