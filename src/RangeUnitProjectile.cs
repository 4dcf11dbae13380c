/*
 * Pooled projectile fired by a ranged unit. Create takes a hidden instance from the static queue
 * or builds a new one, and Reload resets its motion, image, position and facing for the shooter.
 * Each update while visible and not paused adds gravity to velocity, moves the widget and tests
 * for hits, buildings before units. The first hit hides the projectile, returns it to the queue
 * and passes the target to the shooter's Damage; falling near the parent's bottom returns it too.
 * Motion is applied per update and does not use elapsedTime.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO {
	// Optimization prupose class
	public class RangeUnitProjectile : Widget {

		/// <summary>
		/// Two entries per opera, read at (int)opera*2 plus 1 for siege units and 0 for all others.
		/// </summary>
		private static string[] _proj_imgs = {
			"/Application/Assets/images/armies/army_butterfly/units/butterfly_archer_arrow.png", "/Application/Assets/images/armies/army_butterfly/units/butterfly_siege_arrow.png",
			"/Application/Assets/images/armies/army_carmen/units/carmen_arrow.png", "/Application/Assets/images/armies/army_carmen/units/carmen_arrow.png",
			"/Application/Assets/images/armies/army_aida/units/aida_arrow.png", "/Application/Assets/images/armies/army_aida/units/aida_arrow.png",
			"/Application/Assets/images/armies/army_valkiria/units/valkiria_arrow.png", "/Application/Assets/images/armies/army_valkiria/units/valkiria_arrow.png",
			"/Application/Assets/images/armies/army_salome/units/salome_arrow.png", "/Application/Assets/images/armies/army_salome/units/salome_siege_arrow.png"
		};
		/// <summary>
		/// Holds projectiles hidden by Destroy until Create hands them out again.
		/// </summary>
		private static Queue<RangeUnitProjectile> projectiles = new Queue<RangeUnitProjectile>();
		public static RangeUnitProjectile Create(MenuBase container, UnitAI uAnim, float scale_xy = 3f/2) {
			if(projectiles.Count > 0) {
				RangeUnitProjectile rup = projectiles.Dequeue();
				rup.Reload(container, uAnim, scale_xy);
				rup.Visible = true;
				return rup;
			} else return new RangeUnitProjectile(container, uAnim, scale_xy);
		}

		private UnitAI unitAnim = null;
		/// <summary>
		/// Pixels per update: 5 forward and 2 upward, since larger Y is lower. Gravity adds 0.05 to
		/// Y each update, so the arc peaks after 40 updates.
		/// </summary>
		private Vector2 velocity = new Vector2(5f, -2f);
		private Vector2 gravity = new Vector2(0f,  0.05f);
		private UISprite sprite = new UISprite(1);

		private RangeUnitProjectile(MenuBase container, UnitAI uAnim, float scale_xy = 3f/2) {
			Reload(container, uAnim, scale_xy);
		}
		private void Reload(MenuBase container, UnitAI uAnim, float scale_xy = 3f/2) {
			Visible = true;
			// A pooled instance still holds the values from its last flight, including a flipped
			// X, so both vectors are reset.
			velocity.X = 5f;
			velocity.Y = -2f;
			gravity.X = 0f;
			gravity.Y = 0.05f;
			unitAnim = uAnim;

			int utype = (uAnim.UnitType == Game.OperaUnitType.Siege ? 1 : 0);
			Game.OperaType otype = uAnim.OperaType;
			// For example, opera value 2 with a siege shooter gives img 2*2+1 = 5.
			int img = (int)otype*2+utype;
			sprite.Image = container.LoadImage(_proj_imgs[img]);
			sprite.ShaderType = ShaderType.Texture;
			UISpriteUnit unit = sprite.GetUnit(0);
			unit.SetSize(sprite.Image.Width*scale_xy, sprite.Image.Height*scale_xy);
			unit.U1 = 0;
			unit.V1 = 0;
			unit.U2 = 1;
			unit.V2 = 1;

			SetSize(unit.Width, unit.Height);
			// Centres the projectile on the shooter's box.
			SetPosition(uAnim.X+uAnim.Width/2-unit.Width/2, uAnim.Y+uAnim.Height/2-unit.Height/2);
			RootUIElement.AddChildLast(sprite);

			// Flip as the unit heading to left if is the player is heading to right or the other way
			Game.Profile p = Game.profile[Game.active_profile];
			Game.EffectMultiplier aem = Game.professionEffectMultipliers[(int)uAnim.AlterationEffect];
			bool inverted = p.opera != otype || uAnim.Alternative != 0;
			bool inverted_alt = aem.Inverted;
			// The projectile flips when exactly one condition holds: the shooter is on the other
			// side (different opera or non-zero alternative), or its alteration effect inverts it;
			// both together cancel out. Flipping negates the X speed and swaps U1 and U2 to mirror
			// the image.
			if((inverted && !inverted_alt) || (inverted_alt && !inverted)) {
				velocity.X = -velocity.X;
				unit.U1 = 1;
				unit.U2 = 0;
			}
		}

		protected override void OnUpdate (float elapsedTime) {
			base.OnUpdate (elapsedTime);
			Game.EffectMultiplier aem = Game.professionEffectMultipliers[(int)unitAnim.AlterationEffect];
			bool inverted_alt = aem.Inverted;
			// Paused or pooled projectiles neither move nor collide.
			if(Visible && !Game.options.paused) {
				velocity += gravity;
				SetPosition(X+velocity.X, Y+velocity.Y);
				// Within 100 pixels of the parent's bottom, the projectile counts as landed and
				// goes back to the pool.
				if(Y >= Parent.Height-100) {
					Destroy();
				} else {

					// Both edges are pulled inward by CollissionMultiplier times the width and
					// converted to screen space, so they compare with targets converted the same
					// way.
					Vector2 leftEdge = Parent.ConvertLocalToScreen(new Vector2(X+Width*UnitAI.CollissionMultiplier, Y));	// Left collision (rocket position)
					Vector2 rightEdge = Parent.ConvertLocalToScreen(new Vector2(X+Width-Width*UnitAI.CollissionMultiplier, Y));	// Right collission (rocket position)
					// 1st is the building check, so castle collission detection is firsty checked than units
					for(int i = 0; i < UnitAI.SceneBuildings.Length; i++) {
						if(UnitAI.SceneBuildings[i] != null) {
							Building b = UnitAI.SceneBuildings[i];
							Game.Profile p = Game.profile[Game.active_profile];
							// A building is a target when its owner or alternative differs and the
							// shooter is not inverted by its alteration. Shooters outside the
							// player's opera may hit only the player's alternative-0 buildings.
							bool inverted = b.Opera != unitAnim.OperaType || b.Alternative != unitAnim.Alternative;
							inverted = (inverted && !inverted_alt);
							if(unitAnim.OperaType != p.opera)	// Just onvert if building is of the player and units of the enemy
								inverted = inverted && (b.Opera == p.opera && b.Alternative == 0);
							// An inverted shooter targets buildings of its own side instead.
							bool hitsOwnSide = (b.Opera == unitAnim.OperaType && b.Alternative == unitAnim.Alternative && inverted_alt);
							// True for castles and for living towers; level-0 towers are never hit.
							bool hittable = b.BuildingType == Game.BuildingType.Castle || (b.BuildingType == Game.BuildingType.Tower && b.Level > 0);
							Vector2 targetLeft = Parent.ConvertLocalToScreen(new Vector2(b.X+b.Width*UnitAI.CollissionMultiplier, b.Y));	// Left collission (building position)
							Vector2 targetRight = Parent.ConvertLocalToScreen(new Vector2(b.X+b.Width-b.Width*UnitAI.CollissionMultiplier, b.Y));	// Right collission (building position)
							// For buildings pivoted at the top right, which InitCastle gives to
							// every castle except the player's alternative-0 one, the span is
							// moved one width left.
							if(b.PivotType == PivotType.TopRight) {
								targetLeft.X -= b.Width;
								targetRight.X -= b.Width;
							}
							bool collision;
							// A hit needs the projectile above the building's bottom and either
							// projectile edge inside the building's span.
							if((inverted || hitsOwnSide) && hittable && Y < b.Y+b.Height) {
								collision = ((rightEdge.X >= targetLeft.X && rightEdge.X <= targetRight.X) ||
											(leftEdge.X >= targetLeft.X && leftEdge.X <= targetRight.X));
							} else collision = false;
						    // Destroy runs before Damage and the method returns, so one projectile
						    // hits at most one target.
						    if(collision) {
								Destroy();
								unitAnim.Damage(b);
								return;
							}
						}
					}
					// 2nd is the unit check
					for(int i = UnitAI.SceneUnits.Length-1; i >= 0; i--) {	//Check the units with priority (the last ones appended)
						// Units are scanned from the end of the array, so later entries are hit
						// first.
						if(UnitAI.SceneUnits[i] != null) {	// Check collision with the units
							UnitAI un = UnitAI.SceneUnits[i];
							Vector2 targetLeft = Parent.ConvertLocalToScreen(new Vector2(un.X+un.Width*UnitAI.CollissionMultiplier, un.Y));	// Left collission (Unit position)
							Vector2 targetRight = Parent.ConvertLocalToScreen(new Vector2(un.X+un.Width-un.Width*UnitAI.CollissionMultiplier, un.Y));	// Right collission (Unit position)
							bool unit_inverted = Game.professionEffectMultipliers[(int)un.AlterationEffect].Inverted;
							// Units of the other side count only when shooter and target share the
							// same alteration inversion. hitsOwnSide below covers same-side units
							// whose inversion differs.
							bool inverted = (un.OperaType != unitAnim.OperaType || (un.OperaType == unitAnim.OperaType && unitAnim.Alternative != un.Alternative)) && inverted_alt == unit_inverted;	// If the unit belongs to the oponent the inverted = true
							Game.Profile p = Game.profile[Game.active_profile];
							if(unitAnim.OperaType != p.opera)	// Just onvert if units are of the player and units of the enemy
								inverted = inverted && (un.OperaType == p.opera && un.Alternative == 0);
							bool hitsOwnSide = (un.OperaType == unitAnim.OperaType && un.Alternative == unitAnim.Alternative && inverted_alt != unit_inverted);
							bool collision = (leftEdge.X >= targetLeft.X && leftEdge.X <= targetRight.X ||
											  rightEdge.X >= targetLeft.X && rightEdge.X <= targetRight.X) && (inverted || hitsOwnSide);
							if(collision) {
								Destroy();
								// The flag is true when the shooter's unit type value is not below
								// the target's.
								unitAnim.Damage(un, ((int)unitAnim.UnitType >= (int)un.UnitType));
								return;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// The hidden projectile stays in the widget tree; OnUpdate skips it until Create reloads
		/// it.
		/// </summary>
		private void Destroy() {
			Visible = false;
			projectiles.Enqueue(this);
		}
	}
}
