/*
 * Drives the computer-controlled battle units: a static pool of reusable instances, a packed array
 * of the units on the field, and per-frame movement, collision and attack logic. Initialize fills
 * the pool and clears SceneUnits. Create takes a pooled unit, or makes one, and Reload registers
 * it in the next free slot. Each frame OnUpdate moves walking units and scans buildings, then
 * units, for something to conquer or attack. When the attack animation ends the unit deals damage
 * or fires a projectile, and when the die animation ends it calls Destroy, which unregisters the
 * unit and plays the rope or fade-out before the pool takes it back.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;

namespace MELTAZO
{
	public class UnitAI : UnitsAnimations
	{
		/// <summary>
		/// Idle units, filled by Initialize and refilled by Recover and by the end of a death
		/// effect.
		/// </summary>
		internal static Queue<UnitAI>					units = null;
		
		/// <summary>
		/// Fraction of a sprite's width trimmed from each side to form its collision span: with a
		/// width of 100, the span is the middle 50 pixels.
		/// </summary>
		public static float CollissionMultiplier = 0.25f;
		
		/// <summary>
		/// Count of occupied SceneUnits slots. Reload appends at this slot and Recover shifts
		/// entries down, so the occupied slots stay packed from 0.
		/// </summary>
		public static int SlotCount 			= 0;
		/// <summary>
		/// Returned by OwnCastle when SceneBuildings holds no castle for the unit's side.
		/// </summary>
		public static Building IgnoredCastle = null;

		public static Building[] SceneBuildings = null;
		/// <summary>
		/// Must be allocated before Initialize, which only nulls its entries.
		/// </summary>
		public static UnitAI[] SceneUnits		= null;

		private float 				_speed;
		private bool				attacking	= false;
		/// <summary>
		/// Reach past the unit's edge in screen pixels. Reload replaces this value for every unit.
		/// </summary>
		private float				_AttackDistance = 200;
		private int					index;
		private UnitAI				_uTarget	= null;
		private Building			_bTarget	= null;
		
		/// <summary>
		/// One rope per unit, reused on each of its deaths.
		/// </summary>
		private DeathRope			rope;
		
		private FadeOutEffect		fadeout;
		private MenuBase			container;
		
		private static float RangeAttackDistance = 200;
		
		protected UnitAI(MenuBase container,Game.OperaType opera,Game.OperaUnitType unit,int alternative_unit = 0,float scale_xy = 1.5f) : base (container,opera,unit,alternative_unit,scale_xy) {
			this.container = container;
			rope = new DeathRope(container, this, scale_xy);
			
			fadeout = new FadeOutEffect(this,Timings.DEATH_ANIMATION,FadeOutEffectInterpolator.Linear);
			fadeout.EffectStopped += (object sender, EventArgs e) => {
				Visible = false;
				// Back to the pool only now, so Create never hands out a unit still fading out.
				units.Enqueue(this);
			};
		}
		
		public static void Initialize(MenuBase container) {
			Game.Profile profile = Game.profile[Game.active_profile];
						
			// Eighteen units of the active profile's opera: four infantry, four archers, five
			// cavalry and five siege. Because Reload reconfigures a unit, Create can hand any of
			// them out for any type.
			units = new Queue<UnitAI> ();
			
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Infantry) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Archer) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Cavalry) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Siege) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Infantry) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Archer) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Cavalry) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Siege) );
			
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Infantry) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Archer) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Cavalry) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Siege) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Infantry) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Archer) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Cavalry) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Siege) );
			
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Cavalry) );
			units.Enqueue(new UnitAI(container,profile.opera,Game.OperaUnitType.Siege) );
			
			for(int i = 0; i < SceneUnits.Length; i++)
				SceneUnits[i] = null;
		}
						
		/// <summary>
		/// Makes a new unit when every pooled one is in use or still dying. Event handlers are
		/// cleared so that a reused unit does not fire the callbacks of its previous life.
		/// </summary>
		public static UnitAI Create(MenuBase container,Game.OperaType opera,Game.OperaUnitType unit,int alternative_unit = 0,float scale_xy = 1.5f) {
			// The pool is first-in first-out whatever the type, and Reload turns the dequeued unit
			// into the requested opera and unit type.
			UnitAI created = units.Count > 0 ? units.Dequeue () : new UnitAI(container,opera,unit,alternative_unit,scale_xy);
			created.Reload(container,opera,unit,alternative_unit,scale_xy);
			created.Visible = true;
			created.ClearOnDead();
			created.ClearOnEndOfOpera();
			created.ClearOnSelected();
			
			return created;
		}
		

		public int Index {
			get { return index; }
		}
		
		private void	SetTarget(UnitAI		unit) {
			_uTarget = unit;
			_bTarget = null;
		}
		
		private void	SetTarget(Building		building) {
			_uTarget = null;
			_bTarget = building;
		}
		
		/// <summary>
		/// Stored in pixels per millisecond-scale units: setting 5 stores 0.005, and the getter
		/// returns 5 again.
		/// </summary>
		public float Speed {
			get { return _speed*1000; }
			set { _speed = ( value )*0.001f; }
		}
		
		public override void SetDirection (int dir)
		{
			// The sign of _speed is the walking direction, so only the sign changes here and the
			// magnitude set by Reload is kept.
			_speed = (dir > 0 ? FMath.Abs (_speed) : -FMath.Abs (_speed));
			base.SetDirection (dir);
		}
		
		public void ChangeDirection() {
			_speed = -_speed;
			// Negating the speed turns the unit, and the base direction is then set from the new
			// sign so that the sprite and the motion agree.
			base.SetDirection (_speed > 0 ? 1 : -1);
		}

		public Building		OwnCastle	{
			get { 
				if(SceneBuildings != null) {
					for(int i = 0; i < SceneBuildings.Length; i++) {
						// The first castle of the same opera and alternative wins. If
						// SceneBuildings is set but holds none, IgnoredCastle is returned, and
						// null is returned when SceneBuildings is unset.
						if(SceneBuildings[i] != null && 
							SceneBuildings[i].Opera == OperaType && 
							SceneBuildings[i].Alternative == Alternative && 
							SceneBuildings[i].BuildingType == Game.BuildingType.Castle) 
							return SceneBuildings[i];
					}
					
					return IgnoredCastle;
				} else return null;
			}
		}
		
		protected override void Reload (MenuBase container,Game.OperaType opera,Game.OperaUnitType unit,int alternative_unit = 0,float scale_xy = 1.5f) {
			base.Reload (container, opera, unit, alternative_unit, scale_xy);
			
			Game.UnitStat stats = Game.unitStats [(int)opera, (int)unit];
			Speed = stats.Speed;

			Game.Profile profile = Game.profile[Game.active_profile];
			
			// Ranged reach scales with the sprite, so 200 becomes 300 at a scale of 1.5. Melee
			// units get 0 and need contact.
			_AttackDistance = (stats.AttackType == Game.AttackType.Range ? RangeAttackDistance * scale_xy : 0);

			// Units of the active profile's opera with alternative 0 walk in direction +1, and
			// every other side walks in direction -1.
			if(profile.opera == opera && alternative_unit == 0) {
				SetDirection (1);
			} else {	
				SetDirection (-1);
			}
			
			// A negative count is treated as zero, so the next slot used is 0.
			if(SlotCount < 0)
				SlotCount = 0;
			
			index = SlotCount;
			
			// When every slot is taken, the unit is not entered in SceneUnits and SlotCount does
			// not grow, so other units' scans do not see it.
			if(index < SceneUnits.Length) {
				SceneUnits[SlotCount] = this;
				SlotCount++;
			} else {
				Visible = false;
			}
				
		}
		
		/// <summary>
		/// Returns the unit to the pool and removes it from SceneUnits, shifting the later entries
		/// down so that the array stays packed and each unit's index matches its slot. If the unit
		/// is not found, nothing else changes. A dying unit goes back to the pool only when its
		/// rope or fade-out ends.
		/// </summary>
		public void Recover() {
			if(State != Game.OperaUnitAnimationType.Die)
				units.Enqueue(this);
			
			int i = -1;
			// The stored index normally points at the unit's own slot. Otherwise a scan from slot
			// 0 looks for it, and if it is absent the method returns without touching SlotCount or
			// buildings.
			if(SceneUnits[index] == this) {
				i = index;
				SlotCount--;
			} else {
				do {
					i++;
				} while(i < SceneUnits.Length && SceneUnits[i] != this);
				
				if(i < SceneUnits.Length && SceneUnits[i] == this)
					SlotCount--;
				else return;
			}
			
			// For example, removing A from [A, B, C] moves B to slot 0 and drops its index from 1
			// to 0, moves C to slot 1, and leaves slot 2 null.
			for(; i < SceneUnits.Length-1; i++) {
				UnitAI a = SceneUnits[i+1];
				if(a != null)
					a.index--;
				
				SceneUnits[i] = SceneUnits[i+1];
				SceneUnits[i+1] = null;
			}
			
			// Releases any building this unit was touching, so that another unit can take it.
			for(i = 0; i < SceneBuildings.Length; i++) {
				Building b = SceneBuildings[i];
				if(b != null && b.touching == this)
					b.touching = null;
			}
		}
		
		/// <summary>
		/// Recover runs first so the dead unit stops being targeted while its death animation
		/// plays; the end of that animation returns it to the pool. Siege units fade out; the
		/// others are hauled away by the rope.
		/// </summary>
		public void Destroy() {
			Recover();
			
			if(UnitType != Game.OperaUnitType.Siege) {
				Ground ground = Parent as Ground;
				// Parent must be a Ground. The rope goes in just before this unit in the ground's
				// widget order.
				ground.AddGameWidgetBefore(rope,this);
				rope.startAnimation();	
			} else {
				// The fade lasts one full Timings.DEATH_ANIMATION, the same total time as the
				// rope's drop and lift.
				fadeout.Start();
			}
		}
		
		protected override void OnUpdate (float elapsedTime)
		{
			base.OnUpdate (elapsedTime);
			
			if(!Game.options.paused) {
				
				Game.EffectMultiplier effect_multiplier = Game.professionEffectMultipliers[(int)AlterationEffect];
				
				// A dying unit neither moves nor scans, and it releases any building it touches on
				// every frame until Destroy runs.
				if(State == Game.OperaUnitAnimationType.Die) {
					for(int i = 0; i < SceneBuildings.Length; i++) {
						if(SceneBuildings[i] != null && SceneBuildings[i].touching == this)
							  SceneBuildings[i].touching = null;
					}
				} else {
					// As an example, _speed 0.005, elapsedTime 16 and a speed multiplier of 1 move
					// the unit by 0.08 along X.
					if(State == Game.OperaUnitAnimationType.Walk)
						SetPosition (X + ((_speed) * elapsedTime * effect_multiplier.Speed), Y);
				
					if(State != Game.OperaUnitAnimationType.Attack) {
						// Buildings are checked first. If that scan starts an attack, the
						// attacking flag makes the unit scan do nothing on this frame.
						CheckBuildingCollisions ();
						CheckUnitsCollisions ();
					}
				
					// The flag only matters within one frame. It is cleared here so that the next
					// frame scans again.
					if(attacking)
						attacking = false;
				}
			}
		}
		
		private void CheckUnitsCollisions() {
			
			Game.EffectMultiplier effect_multiplier = Game.professionEffectMultipliers[(int)AlterationEffect];
			
			if(SceneUnits != null && !attacking) {
				// The scan runs from the last slot down and stops at the first match, so units in
				// later slots are chosen first.
				for(int i = SceneUnits.Length-1; i > -1; i--) {
					UnitAI unit = SceneUnits[i];
					
					// The points lie at the feet, 5 pixels above the bottom edge, and in screen
					// space, so units under different parents can be compared.
					Vector2 ur = Parent.ConvertLocalToScreen(new Vector2((X + Width), (Y + Height)-5));
					Vector2 ul = Parent.ConvertLocalToScreen(new Vector2(X, (Y + Height)-5));
					Vector2 right = new Vector2(ur.X + _AttackDistance, ur.Y);
					Vector2 left = new Vector2(ul.X - _AttackDistance, ul.Y);
					Vector2 center = (ur + ul)/2;
					
					if(unit != null) {
						
						bool thisInvert = effect_multiplier.Inverted;
						bool otherInvert = Game.professionEffectMultipliers[(int)unit.AlterationEffect].Inverted;
						
						Game.Profile profile = Game.profile[Game.active_profile];
						
						// A unit is an enemy when it has another opera, or the same opera with
						// another alternative, and both have the same inversion state. A unit
						// never matches itself, since it is then neither enemy nor friend.
						bool isEnemy = ((unit.OperaType != OperaType || (unit.OperaType == OperaType && Alternative != unit.Alternative)) && (thisInvert == otherInvert));
						
						// Sides other than the player's fight only the player's alternative-0
						// units, not each other.
						if(OperaType != profile.opera)
							isEnemy = (isEnemy && (unit.OperaType == profile.opera && unit.Alternative == 0));
						
						// A same-side unit whose inversion state differs is also a target, so an
						// inverted unit turns on its own side.
						bool isFriend = ((unit.OperaType == OperaType && unit.Alternative == Alternative) && (thisInvert != otherInvert));
						
						if(unit.Parent != null) {
							// The target's trimmed edges make a hit when its left edge lies
							// between this unit's centre and its right reach, or its right edge
							// lies between the left reach and the centre.
							Vector2 slp = unit.Parent.ConvertLocalToScreen(new Vector2((unit.X + (unit.Width * CollissionMultiplier)), (unit.Y + Height)-5));
							Vector2 brp = unit.Parent.ConvertLocalToScreen(new Vector2((unit.X + unit.Width) - (unit.Width * CollissionMultiplier), (unit.Y + unit.Height)-5));
							
							// si el centro del personaje esta dentro de unit bounds && is enemy
							if(((center.X <= slp.X && right.X >= slp.X) || (center.X >= brp.X && left.X <= brp.X)) && (isEnemy ||isFriend)) {
								attacking = true;
								Attack ();
								SetTarget (unit);
								break;
							}
						}
					}
				}
			}
		}
		
		private void CheckBuildingCollisions() {
			
			Game.EffectMultiplier effect_multiplier = Game.professionEffectMultipliers[(int)AlterationEffect];
			
			if(SceneBuildings != null) {
				for(int i = 0; i < SceneBuildings.Length; i++) {
					Building building = SceneBuildings[i];
					// Unlike the unit scan, this unit's own span is trimmed by
					// CollissionMultiplier on both sides.
					Vector2 ur = Parent.ConvertLocalToScreen(new Vector2((X + Width) - (Width * CollissionMultiplier), (Y + Height)-5));
					Vector2 ul = Parent.ConvertLocalToScreen(new Vector2(X + (Width * CollissionMultiplier), (Y + Height)-5));
					Vector2 right = new Vector2(ur.X + _AttackDistance, ur.Y);
					Vector2 left = new Vector2(ul.X - _AttackDistance, ul.Y);
					Vector2 center = (ur + ul)/2;

					if(building != null) {
						
						bool invert = effect_multiplier.Inverted;
					
						bool isEnemy = ((building.Opera != this.OperaType || (building.Opera == this.OperaType && Alternative != building.Alternative)) && !invert);
						
						Game.Profile profile = Game.profile[Game.active_profile];
					
						if(OperaType != profile.opera)
							isEnemy = (isEnemy && (building.Opera == profile.opera && building.Alternative == 0));
						
						bool isFriend = ((building.Opera == this.OperaType && building.Alternative == Alternative) && invert);
					
						Vector2 slp = building.Parent.ConvertLocalToScreen(new Vector2((building.X + (building.Width * CollissionMultiplier)), (building.Y + Height)-5));
						Vector2 brp = building.Parent.ConvertLocalToScreen(new Vector2((building.X + building.Width) - (building.Width * CollissionMultiplier), (building.Y + building.Height)-5));
						
						// For a TopRight pivot, the edges are moved left by the building's width.
						if(building.PivotType == PivotType.TopRight) {
							slp.X -= building.Width;
							brp.X -= building.Width;
						}
						
						// Only buildings with Life above 0 are attacked, and the centre
						// comparisons are strict here, unlike the unit scan.
						if(isEnemy || isFriend) {
							
							// Neutral buildings and level-0 towers nobody touches are taken by
							// standing on them: if either trimmed edge of this unit is inside the
							// building's span, Conquer runs and the building is marked as touched
							// by it. Leaving the span clears that mark.
							if(building.BuildingType == Game.BuildingType.Neutral ||
								(building.BuildingType == Game.BuildingType.Tower && 
								building.Level == 0 && building.touching == null)) {
								if((ur.X >= slp.X && ur.X <= brp.X) || (ul.X >= slp.X && ul.X <= brp.X)) {
									building.Conquer(this);
									building.touching = this;
								} else if(building.touching == this) building.touching = null;
								
							} else {
								// si el centro del personaje esta dentro de unit bounds && is enemy
								if(building.Life > 0 && ((center.X < slp.X && right.X >= slp.X) || (center.X > brp.X && left.X <= brp.X))) {
									attacking = true;
									Attack ();
									SetTarget (building);
									break;
								} else if(building.touching == this) building.touching = null;
							}
						} else {
							// Claiming by standing on a building works for non-hostile sides too.
							if(building.BuildingType == Game.BuildingType.Neutral ||
								(building.BuildingType == Game.BuildingType.Tower && 
								building.Level == 0 && building.touching == null)) {
								if((ur.X >= slp.X && ur.X <= brp.X) || (ul.X >= slp.X && ul.X <= brp.X)) {
									building.Conquer(this);
									building.touching = this;
								} else if(building.touching == this) building.touching = null;
								
							}
						}
					}
				}
			}
		}
		
		protected override void OnAnimationEnd (Game.OperaUnitAnimationType anim)
		{
			if(anim == Game.OperaUnitAnimationType.Attack) {
				
				// suicida is true only for Carmen or Aida siege units still in the Attack state.
				// After their melee strike they also damage themselves.
				bool suicida = (State == Game.OperaUnitAnimationType.Attack && (OperaType == Game.OperaType.Carmen || OperaType == Game.OperaType.Aida) && UnitType == Game.OperaUnitType.Siege);
				Game.UnitStat stats = Game.unitStats[(int)OperaType,(int)UnitType];
				
				// Ranged units deal no direct damage here; the projectile added to the ground
				// carries the attack.
				if(stats.AttackType == Game.AttackType.Range) {
					Ground ground = Parent as Ground;
					RangeUnitProjectile projectile = RangeUnitProjectile.Create(container,this,scale_xy);
					ground.AddGameWidget(projectile,false);
				} else {
					// A building target takes precedence over a unit target.
					if(_bTarget != null)
						Damage (_bTarget);
					else if(_uTarget != null) {
						// The flag compares unit types by their enum order.
						Damage(_uTarget, (UnitType >= _uTarget.UnitType));
					}
					
					if(suicida)
						Damage(this,false);
				}
				
			} else if(anim == Game.OperaUnitAnimationType.Die) {
				
				// The end of the die animation unregisters the unit and starts its rope or
				// fade-out.
				Destroy ();
				
			}
		}

		public override void ApplyEffect (Game.ProfessionType profession)
		{
			Game.EffectMultiplier multiplier = Game.professionEffectMultipliers[(int)profession];
			
			if(multiplier.Repair)
				RestoreLife();
			
			if(profession == Game.ProfessionType.Sceneshifter) {
				// Sceneshifter deals a fifth of the base life, rounded down, so a base life of 52
				// gives 10.
				int damage = (int)FMath.Floor (Game.unitStats[(int)OperaType,(int)UnitType].Life * 0.2f);
				TakeDamage (damage, false);
			}
			
			// Direction flips only when the new effect inverts and the old one did not, or the other
			// way round, so a second inverting effect does not turn the unit back and a
			// non-inverting one does.
			if(multiplier.Inverted != Game.professionEffectMultipliers[(int)AlterationEffect].Inverted)
				ChangeDirection ();
			// Stored only after the comparison above, which needs the previous effect.
			AlterationEffect = profession;
			
			base.ApplyEffect (profession);
		}
		
		public override void EndEffect ()
		{
			Game.EffectMultiplier multiplier = Game.professionEffectMultipliers[(int)AlterationEffect];
			
			// Undoes the turn that ApplyEffect made for an inverting effect.
			if(multiplier.Inverted)
				ChangeDirection();
				
			base.EndEffect ();
		}
	}
}
