/*
 * Draws a horizontal battle map at the bottom centre of the screen. Two castles, three flags and
 * eighteen puppets are placed by 0 to 1 positions between a margin on each side. Each update
 * recolours the castles and compares unit colours with PlayerColor and EnemyColor. It then fills
 * the band from the left inner edge to the furthest player unit, and from the nearest enemy unit
 * to the right inner edge. A tap is turned back into a 0 to 1 position and raised through
 * OnTranslateRequest.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class Minimap : Widget
	{
		/// <summary>
		/// Unit 0 is a transparent box marking the inner area, and the fills reuse its height;
		/// units 1 and 2 are the player and enemy fills.
		/// </summary>
		UISprite backColor = new UISprite(3);
		UISprite bg		   = new UISprite(1);
		UISprite castles   = new UISprite(2);
		UISprite flags	   = new UISprite(3);
		/// <summary>
		/// A fixed pool of eighteen puppet slots, reused through ResetPuppets and SetPuppet.
		/// </summary>
		UISprite puppets   = new UISprite(18);

		/// <summary>
		/// Margin on each side, before scaling.
		/// </summary>
		private float _margin = 36f;
		private float scale_xy;

		/// <summary>
		/// Index 0 is neutral, 1 is player and 2 is enemy; SetFlagColor takes these indices.
		/// </summary>
		private UIColor[] colors = new UIColor[] {
			new UIColor (1, 1, 1, 1),
			new UIColor (1, 0, 1, 1),
			new UIColor (1, 0, 0, 1)
		};
		public UIColor PlayerColor {
			get { return colors[1]; }
			set { colors[1] = value; }
		}
		public UIColor EnemyColor {
			get { return colors[2]; }
			set { colors[2] = value; }
		}
		public UIColor NeutralColor {
			get { return colors[0]; }
			set { colors[0] = value; }
		}
		public Minimap(MenuBase container, float scale_xy = 1.5f)
		{
			var image_assets = new ImageAsset[]{
				container.LoadImage("/Application/Assets/images/menu/hud/castles_hud.png"),
				container.LoadImage("/Application/Assets/images/menu/hud/flag_hud.png"),
				container.LoadImage("/Application/Assets/images/menu/hud/puppets_hud.png")
			};

			this.scale_xy = scale_xy;

			bg.Image = container.LoadImage("/Application/Assets/images/menu/hud/minimap.png");
			bg.ShaderType = ShaderType.Texture;
			var bg_unit = bg.GetUnit(0);
			bg_unit.SetSize(bg.Image.Width * scale_xy, bg.Image.Height * scale_xy);
			this.SetSize(bg_unit.Width, bg_unit.Height);
			// Centred horizontally, 12 * scale_xy above the bottom of the viewport.
			SetPosition(AppMain.viewport.Width/2f - this.Width/2f, AppMain.viewport.Height - this.Height - 12 * scale_xy);

			castles.Image = image_assets[0];
			castles.ShaderType = ShaderType.Texture;
			castles.SetPosition(0, 8 * scale_xy);

			flags.Image = image_assets[1];
			flags.ShaderType = ShaderType.Texture;
			flags.SetPosition(0, 0 * scale_xy);

			puppets.Image = image_assets[2];
			puppets.ShaderType = ShaderType.Texture;
			puppets.SetPosition(0, 4 * scale_xy);

			RootUIElement.AddChildLast(bg);
			RootUIElement.AddChildLast(castles);
			RootUIElement.AddChildLast(flags);
			RootUIElement.AddChildLast(puppets);

			backColor.SetPosition(_margin * scale_xy, 5 * scale_xy);
			var backColor_unit = backColor.GetUnit(0); // Full size background
			// Alpha 0, so this unit only supplies a size.
			backColor_unit.Color = new UIColor(0, 0, 0, 0);
			backColor_unit.SetSize(this.Width - 2 * _margin * scale_xy, this.Height - 10 * scale_xy);
			// Added first, so it comes before the background image and every marker.
			RootUIElement.AddChildFirst(backColor);

			SetPlayerCastle();
			// Flags start neutral, so OnUpdate counts none of them until SetFlagColor gives them a
			// side.
			for (int i = 0; i < flags.UnitCount; ++i)
				flags.GetUnit(i).Color = NeutralColor;
			
			HookChildTouchEvent = true;

			var tapDetector = new TapGestureDetector();
			tapDetector.TapDetected += (object sender, TapEventArgs e) => {
				// The tap is passed on as a 0 to 1 fraction of the width between the margins, where
				// SetPuppet, SetFlag and the castles draw the ground.
				var offset = (e.LocalPosition.X - _margin * scale_xy) / (this.Width - 2 * _margin * scale_xy);
				Console.WriteLine("Target Offset: {0}", offset);
				if(OnTranslateRequest != null)
					OnTranslateRequest(offset);
			};
			this.AddGestureDetector(tapDetector);
		}


		public event VolumeChangedEvent OnTranslateRequest;
		public void SetPlayerCastle () 
		{
			var castle_unit = castles.GetUnit(0);
			castle_unit.SetSize (this.castles.Image.Width * scale_xy, this.castles.Image.Height * scale_xy);
			castle_unit.SetPosition(_margin * scale_xy, 0);
		}

		/// <summary>
		/// Sets the enemy castle.
		/// </summary>
		/// <param name="offset">(0 to 1) where the castle should be displayed.</param>
		public void SetEnemyCastle(float offset = 1)
		{
			var castle_unit = castles.GetUnit (1);
			castle_unit.SetSize (this.castles.Image.Width * scale_xy, this.castles.Image.Height * scale_xy);
			// The castle's right edge sits at the position, so offset 1 puts it flush with the
			// right margin.
			castle_unit.SetPosition((this.Width - 2 * _margin * scale_xy) * offset + _margin * scale_xy - castle_unit.Width, 0);
		}

		public void SetFlag(int flag, float pos)
		{
			var flag_unit = flags.GetUnit(flag);
			flag_unit.SetSize(this.flags.Image.Width * scale_xy, this.flags.Image.Height * scale_xy);
			// The flag's left edge sits at the position. With scale 1.5 and a map 600 wide, each
			// margin is 54, so pos 0.5 gives X = 492 * 0.5 + 54 = 300.
			flag_unit.SetPosition((this.Width - 2 * _margin * scale_xy) * pos + _margin * scale_xy, 0);
		}

		public void SetFlagColor(int flag, int color = 0)
		{
			UISpriteUnit unit = flags.GetUnit(flag);
			// The colour is the flag's side, and OnUpdate compares it.
			unit.Color = colors[color];
		}

		public void ResetPuppets()
		{
			int count = puppets.UnitCount;
			for (int i = 0; i < count; ++i)
			{
				UISpriteUnit unit = puppets.GetUnit(i);
				// Zero size hides the slot, and the neutral colour keeps it out of OnUpdate's
				// counts.
				unit.SetSize (0, 0);
				unit.SetPosition(0, 0);
				unit.Color = NeutralColor;
			}
		}
		public void SetPuppet(int puppet, float pos, bool inverted)
		{
			// A position outside 0 to 1 leaves the slot unchanged.
			if (pos < 0 || pos > 1)
				return;

			UISpriteUnit unit = puppets.GetUnit(puppet);
		
			unit.SetSize (this.puppets.Image.Width * scale_xy, this.puppets.Image.Height * scale_xy);
			unit.SetPosition((this.Width - 2 * (_margin * scale_xy)) * pos + _margin * scale_xy, 0);
			// Player puppets are mirrored by swapping U1 and U2; enemy puppets get the normal
			// orientation back, so a slot can switch sides.
			if (inverted)
			{
				unit.Color = PlayerColor;
				unit.U1 = 1;
				unit.U2 = 0;
			}
			else
			{
				unit.Color = EnemyColor;
				unit.U1 = 0;
				unit.U2 = 1;
			}
		}

		protected override void OnUpdate (float elapsedTime)
		{
			base.OnUpdate (elapsedTime);

			UISpriteUnit playerCastle = castles.GetUnit (0);
			UISpriteUnit enemyCastle = castles.GetUnit (1);
			// Set again on every update, so changes to PlayerColor or EnemyColor show on the
			// castles.
			playerCastle.Color = PlayerColor;
			enemyCastle.Color = EnemyColor;

			float maxPlayerUnit = 0;
			float minEnemyUnit = float.MaxValue;

			// A player puppet counts by its right edge and an enemy puppet by its left edge; units
			// of any other colour are ignored.
			for (int i = 0; i < puppets.UnitCount; i++) 
			{
				UISpriteUnit unit = puppets.GetUnit(i);
				if(unit.Color == PlayerColor)
					maxPlayerUnit = FMath.Max(unit.X + unit.Width, maxPlayerUnit);
				else if(unit.Color == EnemyColor)
					minEnemyUnit = FMath.Min(unit.X, minEnemyUnit);
			}
			// Flags count the other way round: a player flag by its left edge and an enemy flag by
			// its right edge.
			for (int i = 0; i < flags.UnitCount; i++) 
			{
				UISpriteUnit unit = flags.GetUnit(i);
				if(unit.Color == PlayerColor)
					maxPlayerUnit = FMath.Max(unit.X, maxPlayerUnit);
				else if(unit.Color == EnemyColor)
					minEnemyUnit = FMath.Min(unit.X + unit.Width, minEnemyUnit);
			}

			UISpriteUnit background = backColor.GetUnit(1);
			// With no player units maxPlayerUnit stays 0 and the fill is hidden. Unit 1 keeps
			// position 0 inside backColor, which starts at the left inner edge, so the fill ends
			// at maxPlayerUnit.
			if (maxPlayerUnit >= _margin && maxPlayerUnit < this.Width) 
			{
				background.Color = PlayerColor;
				background.SetSize(maxPlayerUnit - _margin * scale_xy, backColor.GetUnit(0).Height);
			} else {
				background.SetSize(0,0);
			}

			UISpriteUnit backgroundE = backColor.GetUnit(2);
			backgroundE.Color = EnemyColor;
			// With no enemy units minEnemyUnit stays float.MaxValue and the fill is hidden.
			if (minEnemyUnit >= _margin && minEnemyUnit < this.Width) 
			{
				// backColor is offset by the margin, so subtracting it puts the fill at
				// minEnemyUnit in map coordinates, and the width carries it to the right inner
				// edge.
				backgroundE.SetPosition(minEnemyUnit - _margin * scale_xy, 0);
				backgroundE.SetSize(this.Width - backgroundE.X - _margin * 2 * scale_xy, backColor.GetUnit(0).Height);
			} else {
				backgroundE.SetSize(0,0);
			}
		}
	}
}
