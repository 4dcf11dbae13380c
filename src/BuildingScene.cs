/*
 * Holds a building's game state and the public calls that change it: life, damage, level, owner
 * and type. Each change of owner, level or type re-runs the matching InitCastle, InitTower or
 * InitNeutral, so the sprite's image, frame and mirroring follow the new state, and events tell
 * listeners before and after. TakeDamage lowers life through a weather multiplier and switches to
 * the cracked look once life falls below three quarters of full life. On reaching zero it shows
 * the smoke and raises OnDestroyed, then ignores every later hit until RestoreLife resets life and
 * the damaged flag.
 */
using System;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;

namespace MELTAZO {
	public partial class Building : Panel {

		/// <summary>
		/// One row per opera, indexed by (int)opera. Columns 0 to 5 are castle images for levels 0,
		/// 1 and 2, each followed by its alternative, which InitCastle picks as
		/// level*2+alternative. Columns 6 and 7 are the tower and its alternative, which InitTower
		/// picks as 6+alternative.
		/// </summary>
		private static string[,] constructions = {
			{ "/Application/Assets/images/armies/army_butterfly/constructions/butterfly_castle_1.png",  "/Application/Assets/images/armies/army_butterfly/constructions/butterfly_castle_1_alt.png", "/Application/Assets/images/armies/army_butterfly/constructions/butterfly_castle_2.png",  "/Application/Assets/images/armies/army_butterfly/constructions/butterfly_castle_2_alt.png", "/Application/Assets/images/armies/army_butterfly/constructions/butterfly_castle_3.png", "/Application/Assets/images/armies/army_butterfly/constructions/butterfly_castle_3_alt.png", "/Application/Assets/images/armies/army_butterfly/constructions/butterfly_tower.png", "/Application/Assets/images/armies/army_butterfly/constructions/butterfly_tower_alt.png" },
			{ "/Application/Assets/images/armies/army_carmen/constructions/carmen_castle_1.png",  "/Application/Assets/images/armies/army_carmen/constructions/carmen_castle_1_alt.png",       "/Application/Assets/images/armies/army_carmen/constructions/carmen_castle_2.png",  "/Application/Assets/images/armies/army_carmen/constructions/carmen_castle_2_alt.png",       "/Application/Assets/images/armies/army_carmen/constructions/carmen_castle_3.png",       "/Application/Assets/images/armies/army_carmen/constructions/carmen_castle_3_alt.png",       "/Application/Assets/images/armies/army_carmen/constructions/carmen_tower.png",       "/Application/Assets/images/armies/army_carmen/constructions/carmen_tower_alt.png" },
			{ "/Application/Assets/images/armies/army_aida/constructions/aida_castle_1.png",       "/Application/Assets/images/armies/army_aida/constructions/aida_castle_1_alt.png",             "/Application/Assets/images/armies/army_aida/constructions/aida_castle_2.png",       "/Application/Assets/images/armies/army_aida/constructions/aida_castle_2_alt.png",             "/Application/Assets/images/armies/army_aida/constructions/aida_castle_3.png",             "/Application/Assets/images/armies/army_aida/constructions/aida_castle_3_alt.png",             "/Application/Assets/images/armies/army_aida/constructions/aida_tower.png",             "/Application/Assets/images/armies/army_aida/constructions/aida_tower_alt.png" },
			{ "/Application/Assets/images/armies/army_valkiria/constructions/valkiria_castle_1.png", "/Application/Assets/images/armies/army_valkiria/constructions/valkiria_castle_1_alt.png", "/Application/Assets/images/armies/army_valkiria/constructions/valkiria_castle_2.png", "/Application/Assets/images/armies/army_valkiria/constructions/valkiria_castle_2_alt.png", "/Application/Assets/images/armies/army_valkiria/constructions/valkiria_castle_3.png", "/Application/Assets/images/armies/army_valkiria/constructions/valkiria_castle_3_alt.png", "/Application/Assets/images/armies/army_valkiria/constructions/valkiria_tower.png", "/Application/Assets/images/armies/army_valkiria/constructions/valkiria_tower_alt.png" },
			{ "/Application/Assets/images/armies/army_salome/constructions/salome_castle_1.png",    "/Application/Assets/images/armies/army_salome/constructions/salome_castle_1_alt.png",          "/Application/Assets/images/armies/army_salome/constructions/salome_castle_2.png",    "/Application/Assets/images/armies/army_salome/constructions/salome_castle_2_alt.png",          "/Application/Assets/images/armies/army_salome/constructions/salome_castle_3.png",          "/Application/Assets/images/armies/army_salome/constructions/salome_castle_3_alt.png",          "/Application/Assets/images/armies/army_salome/constructions/salome_tower.png",          "/Application/Assets/images/armies/army_salome/constructions/salome_tower_alt.png" },
		};

		/// <summary>
		/// Raised by TakeDamage only on the hit that brings life to zero or below.
		/// </summary>
		public event BuildingEvent OnDestroyed;
		/// <summary>
		/// Raised by OnTouchEvent for each touch-down on a building that is not Neutral.
		/// </summary>
		public event BuildingEvent OnSelected;

		/// <summary>
		/// Raised by Conquer after the owner, type, level and life have all been reset.
		/// </summary>
		public event BuildingEvent OnConquered;
		/// <summary>
		/// Raised by Conquer before anything changes, so its handlers still see the previous owner
		/// and type.
		/// </summary>
		public event BuildingEvent OnLostConquered;
		/// <summary>
		/// Raised on each surviving hit only while the building is not yet cracked; once damaged is
		/// 1 it stays silent until RestoreLife.
		/// </summary>
		public event BuildingEvent OnDamage;

		// If Building is a Tower: {0: Destroyed, 1: ..., 2: ..., 3: Almost perfect}
		// If Building is a Castle: 0 is without crack, 1 is with crack
		private int _level = -1;
		/// <summary>
		/// 0 means intact and 1 means cracked. It selects the lower half of a castle image and the
		/// second frame of each tower level's pair.
		/// </summary>
		private int damaged = 0;

		public void Conquer(UnitsAnimations unit) {
			Conquer(unit.OperaType, unit.Alternative);
		}
		public void Conquer(Game.OperaType _opera, int alt) {
			// Nothing happens while a unit is touching the building, not only when the owner and
			// alternative are unchanged.
			if(touching != null || (_opera == opera && alt == alternative))	// If the building is already transfered, can't be conquered again
				return;

			// Notify to the childs
			if(OnLostConquered != null)
				OnLostConquered(this);

			// The fields are set before InitTower so the image comes from the new owner's row.
			// Because BuildingLife is 0 for a level-0 tower, the life restored below is 0, and
			// TakeDamage ignores the tower until its Level is raised.
			alternative = alt;
			_level = 0;
			opera = _opera;
			_bType = Game.BuildingType.Tower;
			// Change image to a tower with its level at 0
			InitTower();
			// Restore life
			RestoreLife();

			// Notify to the childs
			if(OnConquered != null)
				OnConquered(this);
		}
		/// <summary>
		/// While this is not null, Conquer returns without changing anything.
		/// </summary>
		public UnitsAnimations touching = null;

		// Return the alternative, that is a coloration alternative to the building
		public int Alternative {
			get { return alternative; }
		}

		private int life;
		public int Life { get { return life; } set { life = value; } }
		/// <summary>
		/// Full life for the current owner, type and level. RestoreLife and InitCastle/InitTower
		/// copy it into life.
		/// </summary>
		public int BuildingLife {
			get {
				if(_bType == Game.BuildingType.Neutral || (_bType == Game.BuildingType.Tower && _level == 0))
					return 0;
				// Stat column is Castle0 + level + 2*type; for example a building with level 1 and
				// type value 1 reads column 7 (UpgradeTower1).
				return Game.unitStats[(int)opera, (int)Game.OperaUnitType.Castle0+_level+2*(int)_bType].Life;
			}
		}
		/// <summary>
		/// It also rebuilds the sprite, which undoes the crack. For a tower, InitTower resets the
		/// frame to the first one, so Level is reassigned to restore the frame for the current
		/// level.
		/// </summary>
		public void RestoreLife() {
			life = BuildingLife;
			damaged = 0;   // NOT DAMAGED

			switch(_bType) {
			case Game.BuildingType.Castle:
				InitCastle();
				break;
			case Game.BuildingType.Tower:
				InitTower();
				Level = _level;
				break;
			case Game.BuildingType.Neutral:
				InitNeutral();
				break;
			}
		}
		public void TakeDamage(int damage, bool shake = true) {
			// Neutral buildings and level-0 towers ignore damage, in line with their BuildingLife
			// of 0.
			if(_bType == Game.BuildingType.Neutral || (_bType == Game.BuildingType.Tower && _level == 0))
				return;
			if(life <= 0)
				return; // can't die more than 1 time

			float mult = Game.operaWeatherMultiplier[(int)Opera, (int)UnitsAnimations.weather*2+1];	// damage = [0, 1],
			// The cast truncates toward zero: damage 10 with a multiplier of 0.75 removes 7 life,
			// and small hits may remove none.
			life -= (int)(damage * mult);

			// OnUpdate reads ShakeValue, flips its sign each frame and scales it by
			// ShakeDegradate, so the building wobbles from 5 pixels and settles.
			if(shake)
				ShakeValue = ShakeStart;

			if(life <= 0) {
				// Clamping to 0 lets the life<=0 check above stop every later hit.
				life = 0;
				Music.PlaySound(Music.SFXSong.CastleDestroy);

				// Show the smoke effect if death
				if(smoke != null) {
					// smoke is created only in InitCastle, so a building that has never run it
					// dies without smoke.
					smoke.Visible = true;
				}
				// Notify to the childs
				if(OnDestroyed != null)
					OnDestroyed(this);
			} else {
				// The crack check runs only while undamaged, so the crack is applied at most once
				// between calls to RestoreLife.
				if(damaged == 0) {
					// Notify to the childs
					if(OnDamage != null)
						OnDamage(this);
					// Check if semi destroyed
					if(life < BuildingLife/4*3) {
						// The limit uses integer division first: with full life 100 it is 100/4*3
						// = 75, and with full life 10 it is 2*3 = 6.
						Music.PlaySound(Music.SFXSong.CastleCrack);
						damaged = 1;
						UISpriteUnit unit;
						switch(_bType) {
						case Game.BuildingType.Castle:
							unit = building.GetUnit(0);
							// This moves from the top half to the bottom half of the castle image,
							// the same halves InitCastle selects with damaged.
							unit.V1 += 0.5f;
							unit.V2 += 0.5f;
							break;
						case Game.BuildingType.Tower:
							unit = building.GetUnit(0);
							// Tower images are strips of five frames, each 0.2 wide. With damaged
							// now 1, level 1 shows 0.4 to 0.6 and level 2 shows 0.8 to 1.0.
							unit.U1 = 0.2f*(_level*2-(1-damaged));
							unit.U2 = 0.2f*(_level*2-(1-damaged)+1);
							break;
						case Game.BuildingType.Neutral:
							InitNeutral();
							break;
						}
					}
				}
			}
		}

		// If Building is a Tower: 0 is destroyed, > 0 is growth
		// If Building is a Castle: N/A
		public int Level {
			get { return _level; }
			set {
				// For a castle, the level chooses another image through InitCastle; Neutral
				// buildings ignore it. Life is not changed here.
				_level = value;
				switch(_bType) {
				case Game.BuildingType.Castle:
					InitCastle();
					break;
				case Game.BuildingType.Tower:
					UISpriteUnit unit = building.GetUnit(0);
					// With damaged 0, level 1 maps to 0.2 to 0.4 and level 2 to 0.6 to 0.8, so
					// each level's intact frame sits just before its cracked one.
					unit.U1 = 0.2f*(_level*2-(1-damaged));
					unit.U2 = 0.2f*(_level*2-(1-damaged)+1);
					// Level 0 would give U1 = -0.2 from the formula, so it is pinned to the first
					// frame.
					if(_level == 0) {
						unit.U1 = 0;
						unit.U2 = 0.2f;
					}
					break;
				}
			}
		}

		// Opera theme of the building
		public Game.OperaType Opera {
			get { return opera; }
			set {
				// Assigning the current owner does nothing. A real change rebuilds the sprite but
				// leaves life and damaged as they were.
				if(value != opera) {
					opera = value;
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
			}
		}

		// Type of building
		public Game.BuildingType BuildingType {
			get { return _bType; }
			set {
				// Only a real change rebuilds the sprite; life and level are left unchanged.
				if(_bType != value) {
					_bType = value;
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
			}
		}
	}
}
