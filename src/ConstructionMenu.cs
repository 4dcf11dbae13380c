/*
 * Builds and drives a slide-in build menu for a castle or tower, drawing every button as one cell
 * of a sprite sheet. The constructor lays out a scaled background and one sprite unit per button
 * slot. The Set methods record each button's state, or which action the shared slot shows, and
 * each then calls UpdateIndexes to refresh texture coordinates. Touch handling moves buttons
 * between Up and Down states and raises OnConstructPressed with the unit type when a pressed
 * button is released inside its slot. Show and Hide run slide effects, and the animating flag
 * blocks overlapping animations.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using static MELTAZO.Game;
using MELTAZO;

namespace MELTAZO {
	
	public class ConstructionMenu : Widget {
		
		/// <summary>
		/// Background image per building, indexed by the integer value of BuildingType.
		/// </summary>
		private static string[] image_type = {
			"/Application/Assets/images/menu/hud/hud_background_castle.png",
			"/Application/Assets/images/menu/hud/hud_background_tower.png"
		};
		
		/// <summary>
		/// Button sheet per opera, indexed by the integer value of OperaType; each sheet is cut
		/// into a 3 by 7 grid of cells.
		/// </summary>
		private static string[] constru_hud = {
			"/Application/Assets/images/menu/hud/constru_hud_butterfly.png",
			"/Application/Assets/images/menu/hud/constru_hud_carmen.png",
			"/Application/Assets/images/menu/hud/constru_hud_aida.png",
			"/Application/Assets/images/menu/hud/constru_hud_valkiria.png",
			"/Application/Assets/images/menu/hud/constru_hud_salome.png"
		};
		
		/// <summary>
		/// Texture rectangles (U1, V1, U2, V2) of the 3 by 7 grid: twelve floats per button index,
		/// four per state column. Index 6 (cancel) repeats one cell, so its image ignores state.
		/// </summary>
		private static float[] convers = {
			0f, 0f, 0.33333334f, 0.14285715f, // 1
			0.33333334f, 0f, 0.6666667f, 0.14285715f, // 2
			0.6666667f, 0f, 1f, 0.14285715f, // 3
			
			0f, 0.14285715f, 0.33333334f, 0.2857143f, // 1
			0.33333334f, 0.14285715f, 0.6666667f, 0.2857143f, // 2
			0.6666667f, 0.14285715f, 1f, 0.2857143f, // 3
			
			0f, 0.2857143f, 0.33333334f, 0.42857143f, // 1
			0.33333334f, 0.2857143f, 0.6666667f, 0.42857143f, // 2
			0.6666667f, 0.2857143f, 1f, 0.42857143f, // 3
			
			0f, 0.42857143f, 0.33333334f, 0.5714286f, // 1
			0.33333334f, 0.42857143f, 0.6666667f, 0.5714286f, // 2
			0.6666667f, 0.42857143f, 1f, 0.5714286f, // 3
			
			0f, 0.5714286f, 0.33333334f, 0.71428573f, // 1
			0.33333334f, 0.5714286f, 0.6666667f, 0.71428573f, // 2
			0.6666667f, 0.5714286f, 1f, 0.71428573f, // 3
			
			0f, 0.71428573f, 0.33333334f, 0.85714287f, // 1
			0.33333334f, 0.71428573f, 0.6666667f, 0.85714287f, // 2
			0.6666667f, 0.71428573f, 1f, 0.85714287f, // 3
			
			0.6666667f, 0.85714287f, 1f, 1f, // 3
			0.6666667f, 0.85714287f, 1f, 1f, // 3
			0.6666667f, 0.85714287f, 1f, 1f // 3
		};
		
		/// <summary>
		/// Unit type raised for each button index; entry 4 is rewritten by SetUpgrade for the
		/// building and level.
		/// </summary>
		private OperaUnitType[] _army = {
			OperaUnitType.Infantry, OperaUnitType.Archer,
			OperaUnitType.Cavalry, OperaUnitType.Siege, // 0, 1, 2, 3
			
			OperaUnitType.UpgradeCastle1, OperaUnitType.Repair// 4, 5
		};
		
		/// <summary>
		/// Maps slot to button index: entries 0 to 4 serve the castle's five slots, entries 5 to 7
		/// the tower's three. Entries 4 and 7 are the shared action slot showing upgrade (4),
		/// repair (5) or cancel (6).
		/// </summary>
		private int[] _indexes = {
			0, 1, 2, 3, 4,
			1, 0, 4
		};
		
		/// <summary>
		/// State per button index; its integer value picks the column in convers.
		/// </summary>
		private OperaUnitButtonState[] _states = new OperaUnitButtonState[8];
		
		/// <summary>
		/// Invisible, non-touch widget moved over each slot during touch handling so its HitTest
		/// can check the touch point.
		/// </summary>
		private Widget helper = new Widget();
		private Label upgrade = new Label();
		private UIColor orange = new UIColor(1.0f, 0.5f, 0.0f, 1.0f);
		
		private ChooseArmyUnitEvent onConstructPressed;
		
		private BuildingType type;
		private OperaType opera;
		
		private float scale_xy;
		
		private UISprite constru;
		
		private SlideInEffect slideIn;
		private SlideOutEffect slideOut;
		
		private bool animating = false;
		
		private MenuBase container;
		
		/// <summary>
		/// Handlers are kept in onConstructPressed and called when a button is released.
		/// </summary>
		public event ChooseArmyUnitEvent OnConstructPressed {
			add {
				onConstructPressed = (ChooseArmyUnitEvent) Delegate.Combine(onConstructPressed, value);
			}

			remove {
				onConstructPressed = (ChooseArmyUnitEvent) Delegate.Remove(onConstructPressed, value);
			}
		}
		
		/// <summary>
		/// Castle menus get five slots and tower menus three; sizes and positions are multiplied by
		/// scale_xy.
		/// </summary>
		public ConstructionMenu(MenuBase container, BuildingType type = BuildingType.Castle, OperaType opera = OperaType.Butterfly, float scale_xy = 1.5f) {
			this.container = container;
			
			Visible = false;
			
			slideIn = new SlideInEffect (this, Timings.CONSTRUCT_MENU_ANIMATION, FourWayDirection.Down);
			slideOut = new SlideOutEffect (this, Timings.CONSTRUCT_MENU_ANIMATION, FourWayDirection.Up);
			
			slideIn.EffectStopped += (object sender, EventArgs e) => {
				animating = false;
			};
			
			// Hiding only when the slide-out ends keeps the menu drawn during the animation.
			slideOut.EffectStopped += (object sender, EventArgs e) => {
				animating = false;
				Visible = false;
			};
			
			this.scale_xy = scale_xy;
			this.type = type;
			this.opera = opera;
			
			UISprite spite;
			UISpriteUnit unit;
			
			spite = new UISprite(1);
			spite.Image = container.LoadImage(image_type[(int) type]);
			spite.SetPosition(0.0f, 0.0f);
			spite.ShaderType = ShaderType.Texture;
			
			unit = spite.GetUnit(0);
			unit.SetPosition(0.0f, 0.0f);
			unit.SetSize(spite.Image.Width * scale_xy, spite.Image.Height * scale_xy);
			
			RootUIElement.AddChildLast(spite);
			
			float[] menuX = {50f, 350f};
			
			// Castle sits at x 50 and tower at x 350 before scaling; the widget takes the scaled
			// background's size.
			SetPosition(menuX[(int) type] * scale_xy, 0f);
			SetSize(unit.Width, unit.Height);
			
			// Castle (0) gives 5 units, tower (1) gives 3.
			int leng = 5 - 2 * (int) type;
			
			constru = new UISprite(leng);
			constru.Image = container.LoadImage(constru_hud[(int) opera]);
			constru.ShaderType = ShaderType.Texture;
			constru.SetPosition(0.0f, 0.0f);
			
			float[] slotPositions = {
				94f, 8.5f,
				57f, 60f,
				130f, 60f,
				93f, 112f,
				
				21.5f, 8.5f, // 4
				94f, 60f,
				57f, 112f,
				22f, 60f
			};
			
			// One cell of the 3 by 7 sheet.
			int width = constru.Image.Width / 3;
			int height = constru.Image.Height / 7;
			
			int i, j;
			
			for(i = 0; i < leng; i++) {
				unit = constru.GetUnit(i);
				
				// Castle reads pairs 0 to 8 of slotPositions, tower starts at element 10, so tower
				// unit 1 is placed at (94, 60) times the scale.
				j = i * 2 + 10 * (int) type;
				
				unit.SetSize(width * scale_xy, height * scale_xy);
				unit.SetPosition(slotPositions[j] * scale_xy, slotPositions[j+1] * scale_xy);
			}
			
			// Must run before the constru sprite is shown so every unit has texture coordinates.
			UpdateIndexes();
			
			RootUIElement.AddChildLast(constru);
			
			helper.TouchResponse = false;
			helper.Visible = false;
			AddChildLast(helper);
			
			// SetRepair runs first and SetUpgrade then puts the upgrade button back in the shared
			// slot. Castle starts at upgrade level 1, tower at level 0.
			SetRepair(OperaUnitButtonState.Disabled);
			SetUpgrade(1 - (int) type, OperaUnitButtonState.Disabled);
			
			SetInfantry(OperaUnitButtonState.Disabled);
			SetArcher(OperaUnitButtonState.Disabled);
			SetCavalry(OperaUnitButtonState.Disabled);
			SetSiege(OperaUnitButtonState.Disabled);
			
			upgrade.Font = resource.font._14;
			upgrade.TouchResponse = false;
			upgrade.PivotType = PivotType.MiddleCenter;
			upgrade.TextColor = orange;
			upgrade.Visible = true;
			upgrade.Width = 100f;
			upgrade.Height = 80f;
			
			// Cost label sits over the shared action slot, whose position differs between castle
			// and tower.
			if(type == BuildingType.Castle) {
				upgrade.SetPosition(60f * scale_xy, 47f * scale_xy);
			} else if(type == BuildingType.Tower) {
				upgrade.SetPosition(60f * scale_xy, 100f * scale_xy);
			}
			
			AddChildLast(upgrade);
		}
		
		public void SetInfantry(OperaUnitButtonState state) {
			_states[0] = state;
			UpdateIndexes();
		}
		
		public void SetArcher(OperaUnitButtonState state) {
			_states[1] = state;
			UpdateIndexes();
		}
		
		public void SetCavalry(OperaUnitButtonState state) {
			_states[2] = state;
			UpdateIndexes();
		}
		
		public void SetSiege(OperaUnitButtonState state) {
			_states[3] = state;
			UpdateIndexes();
		}
		
		public void SetRepair(OperaUnitButtonState state) {
			_indexes[4] = 5;
			_indexes[7] = 5;
			_states[5] = state;
			UpdateIndexes();
		}
		
		/// <summary>
		/// Upgrade type is UpgradeCastle1 plus level plus 2 for towers. A tower at level 0 gives
		/// UpgradeCastle1 + 2. The label shows that type's cost for the current opera.
		/// </summary>
		public void SetUpgrade(int level, OperaUnitButtonState state) {
			_indexes[4] = 4;
			_indexes[7] = 4;
			_states[4] = state;
			_army[4] = (OperaUnitType) ((int) OperaUnitType.UpgradeCastle1 + level + (2 * (int) type)); // castle = 0, 1; tower = 2, 3
			
			UnitStat stats = unitStats[(int) opera, (int) _army[4]];
			
			upgrade.Text = stats.Cost.ToString();
			UpdateIndexes();
		}
		
		/// <summary>
		/// Cancel shows its single cell, and Disabled keeps it from reacting to touch.
		/// </summary>
		public void SetCancel() {
			_indexes[4] = 6;
			_indexes[7] = 6;
			_states[6] = OperaUnitButtonState.Disabled;
			UpdateIndexes();
		}
		
		/// <summary>
		/// Only indexes 0 to 4 change; repair (5) and cancel (6) keep their state.
		/// </summary>
		public void DisableAll() {
			_states[0] = OperaUnitButtonState.Disabled;
			_states[1] = OperaUnitButtonState.Disabled;
			_states[2] = OperaUnitButtonState.Disabled;
			_states[3] = OperaUnitButtonState.Disabled;
			_states[4] = OperaUnitButtonState.Disabled;
			UpdateIndexes();
		}
		
		/// <summary>
		/// Offset is index times 12 plus 4 times the state value. Index 2 with state value 1 gives
		/// offset 28, reading 0.33333334, 0.2857143, 0.6666667, 0.42857143.
		/// </summary>
		public void UpdateIndexes() {
			UISpriteUnit unit;
			int index;
			int offset;
			
			for(int i = 0; i < constru.UnitCount; i++) {
				unit = constru.GetUnit(i);
				
				index = _indexes[i + 5 * (int) type];
				
				offset = index * 12;
				offset += 4 * (int) _states[index];
				
				unit.U1 = convers[offset++];
				unit.V1 = convers[offset++];
				unit.U2 = convers[offset++];
				unit.V2 = convers[offset];
			}
		}
		
		public void Show() {
			// A call while a slide runs is ignored, not queued.
			if(animating || Visible) return;
			
			slideIn.Start();
			
			animating = true;
		}
		
		public void Hide() {
			if(animating || !Visible) return;
			
			slideOut.Start();
			
			animating = true;
		}
		
		protected override void OnTouchEvent(TouchEventCollection touchEvents) {
			base.OnTouchEvent(touchEvents);
			
			Vector2 touchv;
			
			UISpriteUnit unit;
			int op;
			int j;
			
			foreach(TouchEvent touch in touchEvents) {
				touchv = this.ConvertLocalToScreen(touch.LocalPosition);
				
				// On Down, only an Up button under the touch becomes Down; disabled buttons stay
				// as they are.
				if (touch.Type == TouchEventType.Down) {
					for(j = 0; j < constru.UnitCount; j++) {
						unit = constru.GetUnit(j);
						helper.SetPosition(unit.X, unit.Y);
						helper.SetSize(unit.Width, unit.Height);
						
						op = _indexes[j + 5 * (int) type];
						
						if (helper.HitTest(touchv) && _states[op] == OperaUnitButtonState.Up) {
							_states[op] = OperaUnitButtonState.Down;
						}
					}
					
					UpdateIndexes();
				} else if (touch.Type == TouchEventType.Up) {
					for(j = 0; j < constru.UnitCount; j++) {
						unit = constru.GetUnit(j);
						helper.SetPosition(unit.X, unit.Y);
						helper.SetSize(unit.Width, unit.Height);
						
						op = _indexes[j + 5 * (int) type];
						
						// On release, every Down button returns to Up, but the event fires only if
						// the release point is still inside that button's slot, so dragging off
						// cancels the press.
						if (_states[op] == OperaUnitButtonState.Down) {
							_states[op] = OperaUnitButtonState.Up;
							
							if (helper.HitTest(touchv)) {
								if(onConstructPressed != null) onConstructPressed(_army[op]);
							}
						}
					}
					
					UpdateIndexes();
				}
			}
		}
		
	}
	
	
}
