using System;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;

namespace MELTAZO {
	public partial class Building : Panel {

		/// <summary>
		/// The shake offset starts at 5 pixels, flips sign every frame and decays by 0.92 per frame
		/// while the castle is alive.
		/// </summary>
		private float ShakeStart = 5f;
		private float ShakeValue = 0f, ShakeDegradate = 0.92f;
		/// <summary>
		/// A destroyed castle sinks by this many pixels every frame.
		/// </summary>
		private float SinkSpeed = 0.1f;

		private float smokeElapsedTime = 0f;
		private float smokeAnimationTime = Timings.DEATH_SMOKE_BUILDING_ANIMATION; // 5 images
		private MenuBase container;
		private ImageAsset smokeAsset;

		public int index = 0;	// 0 is not valid, 1 = Allied building 1, 2 = Enemy building 3...
		private float scale_xy;
		private int alternative;
		private Game.OperaType opera;
		private Game.BuildingType _bType;

		private UISprite building = new UISprite(1);
		private UISprite smoke = null;

		/// <summary>
		/// Life begins at BuildingLife; with level 0 a tower starts at 0 life and cannot be
		/// damaged.
		/// </summary>
		public Building(MenuBase container, Game.OperaType opera, Game.BuildingType type, int alternative_building = 0, float scale_xy = 3f/2) : base() {
			this.container = container;
			smokeAsset = container.LoadImage("/Application/Assets/images/backgrounds/common/death_smoke.png");
			alternative = alternative_building;
			this.scale_xy = scale_xy;
			_level = 0;
			this.opera = opera;
			damaged = 0;	// NOT DAMAGED
			_bType = type;
			building.ShaderType = ShaderType.Texture;

			RootUIElement.AddChildLast(building);
			switch(_bType) {
			case Game.BuildingType.Castle:
				InitCastle();
				break;
			case Game.BuildingType.Tower:
				InitTower();
				break;
			case Game.BuildingType.Neutral:
				InitNeutral();
				break;
			}
		}

		private void InitCastle() {
			Game.Profile p = Game.profile[Game.active_profile];
			// Only the player's castle with alternative 0 is drawn unmirrored and anchored on the
			// left; every other castle is mirrored and anchored on the right.
			if(p.opera == Opera && Alternative == 0) 	// If its a player user castle, then pivot to the left
				PivotType = PivotType.TopLeft;
			else PivotType = PivotType.TopRight;	// If it is an enemy, then pivot to the right
			// For example level 1 with alternative 1 selects column 3.
			int index = _level*2+alternative;		// Alternatives = 0, 0_alt, 1, 1_alt, 2, 2_alt  where level = index >> 1 and alt = index % 2 == 1
			building.Image = container.LoadImage(constructions[(int)opera, index]);
			UISpriteUnit unit = building.GetUnit(0);
			// Half the texture height is shown because the bottom half holds the cracked image.
			unit.SetSize(building.Image.Width*scale_xy, building.Image.Height/2*scale_xy);
			unit.U1 = 0;
			unit.V1 = 0 + 0.5f*damaged;
			unit.U2 = 1;
			unit.V2 = 0.5f + 0.5f*damaged;
			if(opera != p.opera || (opera == p.opera && Alternative != 0)) {
				building.Transform3D = Matrix4.Scale(-1, 1, 1);	// Inverted building
				// Mirroring flips the sprite around x=0, so it is shifted by its own width to stay
				// inside the panel.
				building.SetPosition(unit.Width, 0);
			} else {
				building.Transform3D = Matrix4.Identity;
				building.SetPosition(0, 0);
			}
			SetSize(unit.Width, unit.Height);
			SetPosition(X, AppMain.viewport.Height/2);

			life = BuildingLife;

			// Every call makes a new smoke sprite and adds it to the panel.
			smoke = new UISprite(1);	// Smoke animation to show when castle dies
			smoke.ShaderType = ShaderType.Texture;
			smoke.Image = smokeAsset;

			UISpriteUnit unit_smoke = smoke.GetUnit(0);
			// The smoke sheet has 5 stacked frames, so each frame is 0.2 of the height, anchored
			// at the bottom of the castle.
			unit_smoke.SetSize(smoke.Image.Width*scale_xy, smoke.Image.Height*0.2f*scale_xy);
			unit_smoke.SetPosition(0, Height-unit_smoke.Height);
			unit_smoke.U1 = 0;
			unit_smoke.V1 = 0;
			unit_smoke.U2 = 1;
			unit_smoke.V2 = 0.2f;

			smoke.Visible = false;
			RootUIElement.AddChildLast(smoke);
		}
		private void InitTower() {
			building.Image = container.LoadImage(constructions[(int)opera, 6+alternative]);
			PivotType = PivotType.BottomCenter;	// Pivot to middle
			// The centre is computed before the size changes so the tower stays centred where it
			// was.
			float init_x = X+Width*0.5f;		// Pos to pivot from middle
			UISpriteUnit unit = building.GetUnit(0);
			// The tower sheet holds 5 frames side by side.
			unit.SetSize(building.Image.Width/5f*scale_xy, building.Image.Height*scale_xy);
			unit.U1 = 0;
			unit.V1 = 0;
			unit.U2 = 0.2f;
			unit.V2 = 1;

			Game.Profile p = Game.profile[Game.active_profile];
			if(opera != p.opera || (opera == p.opera && Alternative != 0)) {
				building.Transform3D = Matrix4.Scale(-1, 1, 1);
				unit.SetPosition(unit.Width*0.25f, 0);
			} else {
				building.Transform3D = Matrix4.Identity;
				unit.SetPosition(-unit.Width*0.25f, 0);
			}

			// The panel is half the frame width, so the quarter-width offsets keep the drawn frame
			// centred over it.
			SetSize(unit.Width*0.5f, unit.Height);
			X = init_x-Width*0.5f;	// Pivot to the middle

			life = BuildingLife;
		}
		private void InitNeutral() {
			PivotType = PivotType.TopLeft;	// Pivot to normal
			building.Image = container.LoadImage("/Application/Assets/images/backgrounds/common/null_tower.png");
			building.Transform3D = Matrix4.Identity;
			UISpriteUnit unit = building.GetUnit(0);
			unit.SetSize(building.Image.Width*scale_xy, building.Image.Height*scale_xy);
			unit.U1 = 0;
			unit.V1 = 0;
			unit.U2 = 1;
			unit.V2 = 1;
			unit.SetPosition(-unit.Width, 0); // Position to not overlap other structures (like water)

			SetSize(unit.Width, unit.Height);
			SetPosition(X, AppMain.viewport.Height/2);
		}

		protected override void OnTouchEvent (TouchEventCollection touchEvents) {
			base.OnTouchEvent (touchEvents);
			foreach(TouchEvent te in touchEvents) {
				if(te.Type == TouchEventType.Down && _bType != Game.BuildingType.Neutral) {
					if(OnSelected != null) OnSelected(this);
				}
			}
		}
		protected override void OnUpdate (float elapsedTime) {
			base.OnUpdate (elapsedTime);

			// Shake, left and right
			// Because of the shaking, the position of the castle can't be put as 0, because sometimes it can get a -0.2 position and then even modifying the position as 0, you will get -0.2.
			// -0.2 position means bad rendering, pixelation.
			UISpriteUnit unit = building.GetUnit(0);
			Game.Profile p = Game.profile[Game.active_profile];
			bool inverted_bui = p.opera != Opera || (p.opera == Opera && alternative != 0);
			bool dead_castle = (Life <= 0 && BuildingType == Game.BuildingType.Castle);
			// A mirrored sprite is drawn from x=unit.Width, so the shake is added to that base
			// instead of to 0.
			float shake_x = ShakeValue + (inverted_bui ? unit.Width : 0);	// If its inverted building, then compensate shake
			// Adding to the current Y makes the dead castle keep sinking every frame.
			float shake_y = (dead_castle ? SinkSpeed + building.Y : 0);
			building.SetPosition(shake_x, shake_y);
			// Flipping the sign every frame gives the left-right shake; a dead castle keeps full
			// amplitude because the decay is skipped.
			ShakeValue = -ShakeValue;
			if(!dead_castle)
				ShakeValue *= ShakeDegradate;
			else {
				// Smoking
				if(smoke != null) {
					smokeElapsedTime += elapsedTime;
					// The time wraps so the 5-frame smoke loops; index stays between 0 and 4.
					if(smokeElapsedTime >= smokeAnimationTime)
						smokeElapsedTime = 0;
					int index = (int)(smokeElapsedTime/smokeAnimationTime*5f);
					float frameHeight = .2f;
					UISpriteUnit smoke_unit = smoke.GetUnit(0);
					smoke_unit.V1 = frameHeight*index;
					smoke_unit.V2 = frameHeight*(index+1);
				}
			}
		}
	}
}
