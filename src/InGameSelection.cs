/*
 * Draws a bottom-right HUD panel with two icons and two numbers for the selected unit or building.
 * The two selection handlers swap icons and text and remember what was picked, and OnUpdate
 * re-runs the matching handler every frame so the numbers follow the selection's changing life or
 * level.
 */
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;

namespace MELTAZO
{
	public class InGameSelection : Widget
	{
		private float				scale_xy;
		/// <summary>
		/// Index 3 goes with life values for both units and buildings, and index 2 goes with a
		/// building's level. A unit's attack type, cast to int, picks the right-hand icon, so its
		/// values must stay inside 0 to 3.
		/// </summary>
		private ImageAsset[]		_imgs;		
		
		private ImageAsset			imgStats;
		private UISprite			bgStats = new UISprite();
		private UISprite			icoLeft = new UISprite();
		private UISprite			icoRight = new UISprite();
		private Label				lLeft = new Label();
		private Label				lRight = new Label();
		
		private Building			building = null;
		private UnitsAnimations		unit = null;
	
		public InGameSelection(MenuBase container,float scale_xy = 1.5f) {
			_imgs = new ImageAsset[]{
				container.LoadImage ("/Application/Assets/images/menu/hud/ataque.png"),
				container.LoadImage ("/Application/Assets/images/menu/hud/arco.png"),
				container.LoadImage ("/Application/Assets/images/menu/hud/nivel.png"),
				container.LoadImage ("/Application/Assets/images/menu/hud/corazon.png")
			};
			
			imgStats = container.LoadImage("/Application/Assets/images/menu/hud/background_stats.png");
			
			this.scale_xy = scale_xy;
			
			bgStats.Image = imgStats;
			icoLeft.Image = _imgs[0];
			icoRight.Image = _imgs[1];
			
			bgStats.ShaderType = ShaderType.Texture;
			icoLeft.ShaderType = ShaderType.Texture;
			icoRight.ShaderType = ShaderType.Texture;
			
			UISpriteUnit bgStatsUnit = bgStats.GetUnit(0);
			UISpriteUnit icoLUnit = icoLeft.GetUnit(0);
			UISpriteUnit icoRUnit = icoRight.GetUnit(0);
			
			bgStatsUnit.SetSize(imgStats.Width * scale_xy, imgStats.Height * scale_xy);
			
			icoLUnit.SetSize(icoLeft.Image.Width * scale_xy, icoLeft.Image.Height * scale_xy);
			// The left icon sits 10 times the scale from the panel's left edge (15 at 1.5) and is
			// centred vertically, while the right icon starts at the panel's horizontal middle.
			icoLUnit.SetPosition(10 * scale_xy,(bgStatsUnit.Height/2) - (icoLUnit.Height/2));
			
			icoRUnit.SetSize(icoRight.Image.Width * scale_xy, icoRight.Image.Height * scale_xy);
			icoRUnit.SetPosition(bgStatsUnit.Width/2,(bgStatsUnit.Height/2) - (icoRUnit.Height/2));
			
			RootUIElement.AddChildLast(bgStats);
			RootUIElement.AddChildLast(icoLeft);
			RootUIElement.AddChildLast(icoRight);
			
			SetSize(bgStatsUnit.Width,bgStatsUnit.Height);
			
			// Anchors the panel to the viewport's bottom-right corner with margins of 10 and 9
			// times the scale, which gives 15 and 13.5 pixels at 1.5.
			SetPosition(AppMain.viewport.Width - Width - (10 * scale_xy), AppMain.viewport.Height - Height - (9 * scale_xy));
			
			lLeft.SetSize(lLeft.Width,Height);
			lRight.SetSize(lRight.Width,Height);
			
			// Each label starts where its icon ends and spans the full panel height.
			lLeft.SetPosition((icoLUnit.X + icoLUnit.Width),0);
			lRight.SetPosition(icoRUnit.X + icoRUnit.Width,0);
			
			lLeft.Font = Game.resource.font._19;
			lRight.Font = lLeft.Font;
			AddChildLast(lLeft);
			AddChildLast(lRight);
			
			Visible = false;
		}
		
		public void OnUnitSelected(UnitsAnimations unit) {
			Game.UnitStat stats = Game.unitStats[(int)unit.OperaType,(int)unit.UnitType];
			icoLeft.Image = _imgs[3];
			icoRight.Image = _imgs[(int)stats.AttackType];
			lLeft.Text = unit.Life.ToString ();
			lRight.Text = stats.MinAttack + " - " + stats.MaxAttack;
			Visible = true;
			this.unit = unit;
			building = null;
		}
		
		public void OnBuildingSelected(Building b) {
			// A neutral building changes nothing, so the panel and the stored selection stay as
			// they were.
			if(b.BuildingType == Game.BuildingType.Neutral) return;
			icoLeft.Image = _imgs[2];
			icoRight.Image = _imgs[3];
			lLeft.Text = b.Level.ToString ();
			lRight.Text = b.Life.ToString ();
			Visible = true;
			this.building = b;
			unit = null;
		}
		
		protected override void OnUpdate (float elapsedTime)
		{
			base.OnUpdate (elapsedTime);
			
			// Each handler clears the other reference, so at most one of these is set.
			if(building != null)
				OnBuildingSelected (building);
			else if(unit != null)
				OnUnitSelected (unit);
		}
	}
}
