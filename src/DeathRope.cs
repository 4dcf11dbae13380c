/*
 * Shows a rope that drops onto a dead unit and then hauls it up out of view. startAnimation places
 * the rope above the unit and starts the first slide. The slides are chained, and the last one
 * hides both widgets and puts the unit back into UnitAI.units.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class DeathRope : Widget
	{
		private ImageAsset			asset;
		private SlideInEffect		animIn;
		
		private UISprite			sprite = new UISprite();
		private UnitAI 				deadUnit;
		private float				scale_xy;
		
		public DeathRope(MenuBase container,UnitAI deadUnit,float scale_xy = 1.5f) : base()
		{
			asset = container.LoadImage ("/Application/Assets/images/menu/profiles/profile_string.png");
			this.deadUnit = deadUnit;
			this.scale_xy = scale_xy;
			sprite.Image = asset;
			sprite.ShaderType = ShaderType.Texture;
			// The quarter turn about Z stands the image on its side, so the widget size below
			// takes the sprite's height as its width and its width as its height.
			sprite.Transform3D = Matrix4.RotationZ(FMath.PI / 2);
			UISpriteUnit unit = sprite.GetUnit(0);
			unit.SetSize(sprite.Image.Width * scale_xy, sprite.Image.Height * scale_xy);
			unit.SetPosition(0,0);
			
			RootUIElement.AddChildLast(sprite);
			this.SetSize(unit.Height,unit.Width);
			
			this.Visible = false;
			
			// Each slide takes half of Timings.DEATH_ANIMATION, so the drop and the lift together
			// last one full death animation, and the rope and the unit rise at the same time.
			animIn = new SlideInEffect(this, Timings.DEATH_ANIMATION/2, FourWayDirection.Down, SlideInEffectInterpolator.Linear);
			SlideOutEffect animOut = new SlideOutEffect(this,Timings.DEATH_ANIMATION/2,FourWayDirection.Up,SlideOutEffectInterpolator.Linear);
			SlideOutEffect unitOut = new SlideOutEffect(deadUnit,Timings.DEATH_ANIMATION/2,FourWayDirection.Up,SlideOutEffectInterpolator.Linear);
			
			animOut.EffectStopped += (object sender, EventArgs e) => {
				deadUnit.Visible = false;
				Visible = false;
				// Back to the pool only now, so Create never hands out a unit still on the rope.
				UnitAI.units.Enqueue(deadUnit);
			};
			
			animIn.EffectStopped += (object sender, EventArgs e) => {
				animOut.Start();
				unitOut.Start();
			};
		}
		
		public void startAnimation() {
			// The rope starts at the unit's horizontal middle and one rope height above it,
			// lowered by 10 times the scale (15 at 1.5) so that it overlaps the unit's top.
			SetPosition(deadUnit.X + deadUnit.Width/2,(deadUnit.Y - Height) + (10 * scale_xy));
			animIn.Start();
		}
	}
}
