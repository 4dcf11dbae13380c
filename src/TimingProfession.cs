/*
 * Shows a profession gauge centred at the top of the screen: a sphere dial behind a frame, with a
 * symbol for each profession the active profile has. While the profile owns a profession and the
 * game is unpaused, OnUpdate turns the dial from StartRot to MaxRot over ROTATION_TIME_ANIM
 * milliseconds. It then fires OnProfessionEnabled once and keeps pulsing the sphere's colour.
 * ActivePower reports that finished state, and Reset returns the dial to its start so the cycle
 * can run again.
 */
#define DEBUG


using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO {
	public class TimingProfession : Widget {
		
		/// <summary>
		/// Both durations are in milliseconds and divide the same 1.95 rad span, so at the defaults
		/// the dial takes 30 s to turn.
		/// </summary>
		public float ROTATION_TIME_ANIM = 30000.0f;	//ms
		public float COLOR_TIME_ANIM = 1000.0f;		//ms
		
		//rotation
		private float rot = StartRot;
		/// <summary>
		/// The turn runs from StartRot down to MaxRot, a span of StartRot - MaxRot = 1.95 rad.
		/// </summary>
		private const float StartRot = -3.75f;
		private const float MaxRot = -5.7f;
		
		//animation flag
		private int completed_animation = 0;
		
		//events
		public event ActionEvent OnProfessionEnabled;
		
		//elements
		private UISprite highlight = new UISprite(6);
		private UISprite sphere = new UISprite(1);
		
		//scale
		private float scale_xy;
		
		
		public float CurrentRotation {
			get { return rot; }
			set { rot = value; }
		}
		
		public bool ActivePower {
			// True from the moment the dial finishes turning until Reset, and only while the
			// profile owns a profession.
			get { return (completed_animation != 0 && Game.profile[Game.active_profile].OwnsProfession); }
		}
		
		public TimingProfession (MenuBase container, float scale_xy = 1.5f) : base()
		{
			this.scale_xy = scale_xy;
			
			//background
			UISprite background = new UISprite(1);
			background.Image = container.LoadImage("/Application/Assets/images/menu/hud/Profesiones/profesion_hud.png");
			background.ShaderType = ShaderType.Texture;
			UISpriteUnit unit = background.GetUnit(0);
			unit.SetSize (background.Image.Width * scale_xy,background.Image.Height * scale_xy);
			unit.SetPosition(0f,0f);
			
			TouchResponse = false;
			SetSize (background.Image.Width * scale_xy,background.Image.Height * scale_xy);
			// SetSize must come first, since the horizontal centring reads Width.
			SetPosition(AppMain.viewport.Width/2.0f - Width/2.0f,0);
			
			//timer
			sphere.Image = container.LoadImage("/Application/Assets/images/menu/hud/Profesiones/profesiones_esfera_tiempo.png");
			sphere.ShaderType = ShaderType.Texture;
			sphere.Transform3D = Matrix4.RotationZ(rot);
			sphere.SetPosition(Width/2.0f - 1.5f*scale_xy,Height/2.0f + 1.5f*scale_xy);
			UISpriteUnit unit_sphere = sphere.GetUnit(0);
			unit_sphere.SetSize(sphere.Image.Width * scale_xy,sphere.Image.Height * scale_xy);
			// Offsetting the unit by half its size puts the sprite's origin at the sphere's
			// centre, so the Z rotation spins it in place.
			unit_sphere.SetPosition(-unit_sphere.Width/2.0f,-unit_sphere.Height/2.0f);
			
			
			//highlights
			highlight.Alpha = 1f;
			highlight.Image = container.LoadImage("/Application/Assets/images/menu/hud/Profesiones/profesion_hud_simbolos.png");
			highlight.ShaderType = ShaderType.Texture;
			highlight.SetPosition(12f*scale_xy,12f*scale_xy);
			int sprite_width = highlight.Image.Width;
			int sprite_height = highlight.Image.Height/6;
			int map_order,i;
			// Unit i draws strip order[i] of the six stacked symbol strips and sits in column
			// order[i]. For example, unit 1 uses V 4/6 to 5/6 at x = 4 * width * scale.
			int[] order = new int[]{0,4,2,1,3,5};
			UISpriteUnit unit_high;
			for (i = 0; i < 6; i++){
				map_order = order[i];
				unit_high = highlight.GetUnit(i);
				// Scaling by the profile's professions entry shows or hides each symbol: a value
				// of 0 shrinks the unit to nothing, and 1 gives full size.
				unit_high.SetSize(sprite_width*scale_xy*Game.profile[Game.active_profile].professions[i],
				                  sprite_height*scale_xy*Game.profile[Game.active_profile].professions[i]);
				unit_high.SetPosition(sprite_width*map_order*scale_xy,0f);
				unit_high.U1 = 0f;
				unit_high.V1 = (1f/6f)*map_order;
				unit_high.U2 = 1f;
				unit_high.V2 = (1f/6f)*(map_order+1);
			}
			
			RootUIElement.AddChildLast(sphere);
			RootUIElement.AddChildLast(background);
			RootUIElement.AddChildLast(highlight);
		}
		
		protected override void OnUpdate (float elapsedTime)
		{
			base.OnUpdate (elapsedTime);
			
			if(Game.profile[Game.active_profile].OwnsProfession && !Game.options.paused){
				// The dial turns down from StartRot to MaxRot: 1.95 / 30000 * 16 ms is about
				// -0.001 rad per frame.
				if( rot > MaxRot) rot -= (StartRot-MaxRot)/ROTATION_TIME_ANIM*elapsedTime;
				else if(completed_animation == 0){
					
					// Reached only on the first frame after the turn ends, since
					// completed_animation is nonzero afterwards. The last step may leave rot
					// slightly beyond MaxRot.
					completed_animation = 1;
					if(OnProfessionEnabled != null) OnProfessionEnabled();
					
				}
				UISpriteUnit unit;
				// completed_animation 1 lowers green and blue until blue reaches 0, then -1 raises
				// them until blue reaches 1, so the sphere keeps pulsing.
				if(completed_animation > 0){
					unit = sphere.GetUnit(0);
					// At the default COLOR_TIME_ANIM, green and blue change by 1.95 per second, so
					// each half of the pulse takes about half a second.
					unit.Color = new UIColor(unit.Color.R,
					                unit.Color.G-(StartRot-MaxRot)/COLOR_TIME_ANIM*elapsedTime,
					                unit.Color.B-(StartRot-MaxRot)/COLOR_TIME_ANIM*elapsedTime,
					                1.0f);
					
					if(unit.Color.B <= 0.0f) completed_animation = -1;
				} else if(completed_animation < 0){
					unit = sphere.GetUnit(0);
					unit.Color = new UIColor(unit.Color.R,
					                         unit.Color.G + (StartRot-MaxRot)/COLOR_TIME_ANIM*elapsedTime,
					                         unit.Color.B + (StartRot-MaxRot)/COLOR_TIME_ANIM*elapsedTime,
					                1.0f);
					
					if(unit.Color.B >= 1.0f) completed_animation = 1;
				}
				
				// RotationZ carries no translation, so the sphere's offset is applied again after
				// the new rotation matrix is assigned.
				sphere.SetPosition(0,0);
				sphere.Transform3D = Matrix4.RotationZ(rot);
				sphere.SetPosition(Width/2.0f - 1.5f*scale_xy,Height/2.0f + 1.5f*scale_xy);
				
			}
		}
		
		public void Reset(){
			UISpriteUnit unit = sphere.GetUnit(0);
			// Restores white and the start angle; the dial starts turning again on the next update
			// in which the profile owns a profession.
			unit.Color = new UIColor(1.0f,1.0f,1.0f,1.0f);
			
			completed_animation = 0;
			rot = StartRot;
		}
		
	}
}
