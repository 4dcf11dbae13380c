/*
 * Runs one match: the constructor builds the player castle, the enemy castle, up to three neutral
 * towers with their construction queues, the menus, the two resource managers, the minimap and the
 * pause menu, and wires all their events. Each frame, Update advances the AIs, the queues and the
 * resource managers by wall-clock milliseconds and refreshes the minimap. A menu press goes to
 * RequestContruction, which charges money and queues the item on active_queue. The queue later
 * calls back UnitConstructed or CancelConstruction, which spawn units, raise building levels or
 * refund the cost. Selecting a building sets active_menu, active_queue and active_building, which
 * these handlers read. Ending the game sets game_ended, so ChangeScene plays a closing animation
 * before the switch.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	/// <summary>
	/// Game scene shared by conquest, siege and survival matches. It keeps its world in shared
	/// statics (UnitAI.SceneUnits, UnitAI.SceneBuildings, SaveSceneData), so only one instance
	/// should be live at a time.
	/// </summary>
	public class GameBaseScene : MenuBase
	{
		/// <summary>
		/// Decides whether a unit or upgrade may be offered at a building. It uses the popularity
		/// level (_pop_level 0 to 2), the building's own level and, for towers, the player castle's
		/// level. Example: popularity 2, tower level 0, castle level 1, UpgradeTower1 passes and
		/// returns true, while UpgradeTower2 returns false because it needs castle level 2.
		/// </summary>
		protected bool CheckUnblocked(Game.OperaUnitType unit, Building building)
		{
			// At the top popularity level, only building levels limit the choice.
			if(_pop_level == 2)
			{				
				if(building.BuildingType == Game.BuildingType.Castle)
				{
					// At castle level 2 everything is allowed, at level 1 everything but Siege,
					// and at level 0 neither Cavalry nor Siege.
					if(building.Level == 2)
						return true;
					else if(building.Level == 1 && unit != Game.OperaUnitType.Siege)
						return true;
					else if(building.Level == 0 && unit != Game.OperaUnitType.Cavalry && unit != Game.OperaUnitType.Siege)
						return true;
				}
				else if(building.BuildingType == Game.BuildingType.Tower)
				{
					// A tower at level 0 needs the player castle above level 0 and refuses
					// Cavalry, Archer and Infantry. A tower above level 0 (the next branch)
					// refuses Cavalry and Siege, keeps Infantry and Archer until the tower is
					// level 2, and applies the same castle-level limits to tower upgrades.
					if(building.Level == 0 && castle.Level > 0 && unit != Game.OperaUnitType.Cavalry && unit != Game.OperaUnitType.Archer && unit != Game.OperaUnitType.Infantry)
					{
						// && binds tighter than ||, so this reads (UpgradeTower1 with castle below
						// 1) or (UpgradeTower2 with castle below 2).
						if(unit == Game.OperaUnitType.UpgradeTower1  && castle.Level < 1 || unit == Game.OperaUnitType.UpgradeTower2 && castle.Level < 2)
							return false;
						return true;
					}
					else if(building.Level > 0 && unit != Game.OperaUnitType.Cavalry && unit != Game.OperaUnitType.Siege && 
						!(unit == Game.OperaUnitType.UpgradeTower1 && castle.Level < 1 || unit == Game.OperaUnitType.UpgradeTower2 && castle.Level < 2 ||
							(unit == Game.OperaUnitType.Infantry && building.Level < 2 || unit == Game.OperaUnitType.Archer && building.Level < 2)))
						return true;
				}
			}
			else if(_pop_level == 1)
			{
				// At popularity 1, second-tier upgrades and Siege are never offered.
				if(unit != Game.OperaUnitType.UpgradeTower2 && unit != Game.OperaUnitType.UpgradeCastle2 && unit != Game.OperaUnitType.Siege)
				{
					if(building.BuildingType == Game.BuildingType.Castle)
					{
						// A castle above level 0 allows the rest, and a castle at level 0 still
						// refuses Cavalry.
						if(building.Level > 0)
							return true;
						else if(building.Level == 0 && unit != Game.OperaUnitType.Cavalry)
							return true;
					}
					else if(building.BuildingType == Game.BuildingType.Tower && 
						unit != Game.OperaUnitType.Cavalry && unit != Game.OperaUnitType.Archer && unit != Game.OperaUnitType.Infantry)
					{
						// Building.Level >= 0 holds for any non-negative level, so only the castle
						// level matters here.
						if(building.Level >= 0 && castle.Level > 0)
							return true;
					}
				}
			}
			else if(_pop_level == 0)
			{
				// At popularity 0, no upgrades, Cavalry or Siege are offered.
				if(unit != Game.OperaUnitType.UpgradeTower1 && unit != Game.OperaUnitType.UpgradeTower2 && unit != Game.OperaUnitType.UpgradeCastle1 && unit != Game.OperaUnitType.UpgradeCastle2 && unit != Game.OperaUnitType.Cavalry && unit != Game.OperaUnitType.Siege)
				{
					// Parsed as (tower and neither Archer nor Infantry) or castle, so a castle
					// accepts whatever the filter above let through.
					if(building.BuildingType == Game.BuildingType.Tower && unit != Game.OperaUnitType.Archer && unit != Game.OperaUnitType.Infantry || building.BuildingType == Game.BuildingType.Castle)
						return true;
				}
			}
			// Neutral buildings, any popularity level outside 0 to 2, and every case not matched
			// above end here.
			return false;
		}
		
		// Getters
		
		protected int AlternativeEnemy{
			// 1 when the enemy city's opera equals the player's, else 0. The enemy castle gets it
			// as its Alternative value, and it offsets the enemy colour index.
			get{
				return _alt;
			}
		}
		
		/// <summary>
		/// The city this match is played in, as given to the constructor.
		/// </summary>
		protected City PlayingCity{
			get{
				return city;
			}
		}
		
		/// <summary>
		/// Mirrors profTimer.ActivePower, the same flag ActivateProfession checks before starting
		/// the fire effect.
		/// </summary>
		protected bool ProfessionEnabled{
			get{
				return profTimer.ActivePower;
			}
		}
		
		// Fin Getters
		
		PauseButton pause;
		/// <summary>
		/// Hidden at start. The pause button shows it, and its Continue entry hides it again.
		/// </summary>
		PauseMenu pause_menu;
		
		/// <summary>
		/// Set by OnGameLost or OnGameWon, and read by ChangeScene to run the closing animation
		/// before leaving.
		/// </summary>
		bool game_ended = false;
		/// <summary>
		/// Lets only the first of OnGameLost or OnGameWon act, so a timeout and a castle loss in
		/// the same match cannot both schedule a scene change.
		/// </summary>
		bool changing_scene = false;
		
		/// <summary>
		/// City data for this match: opera, game type, towers, time limit, resources and weather.
		/// </summary>
		City city;
		
		Ground ground;
		/// <summary>
		/// Player resources: money, unit slots, popularity, timer and points.
		/// </summary>
		MoneyTime moneyTime;
		/// <summary>
		/// Enemy resources. It is created without a timer, and its starting values are set in the
		/// constructor.
		/// </summary>
		MoneyTime enemyMoneyTime;
		
		/// <summary>
		/// Castle and tower construction menus. Only one is active at a time, through active_menu.
		/// </summary>
		ConstructionMenu constru_buts_castle;
		/// <summary>
		/// One tower menu is shared by every tower, and PerformBuildingSelection reloads its button
		/// states for the selected tower.
		/// </summary>
		ConstructionMenu constru_buts_tower;
		
		/// <summary>
		/// Player castle queue. It is hidden until the castle is selected.
		/// </summary>
		ConstructionQueue castle_queue;
		
		/// <summary>
		/// Player castle. Its level gates tower rules in CheckUnblocked, and its destruction loses
		/// the game.
		/// </summary>
		Building castle;
		
		/// <summary>
		/// Set by PerformBuildingSelection for the player's own castle or towers.
		/// DeselectAllAndShowMinimap clears active_menu and active_queue but leaves
		/// active_building.
		/// </summary>
		ConstructionMenu active_menu = null;
		/// <summary>
		/// The queue RequestContruction writes into. It is null until one of the player's buildings
		/// is selected.
		/// </summary>
		ConstructionQueue active_queue = null;
		/// <summary>
		/// Last selected building of any owner, including neutral or enemy towers, whose menu stays
		/// null.
		/// </summary>
		Building active_building = null;
		
		/// <summary>
		/// Enemy castle. It is on the map only in Conquest, and kept off-screen otherwise.
		/// </summary>
		Building _enemyCastle = null;
		/// <summary>
		/// Enemy castle queue. It stays hidden and is fed by the wave AI.
		/// </summary>
		ConstructionQueue enemy_castleQueue;
		
		/// <summary>
		/// Three slots. Only the first city.NumTowers are filled, and the rest stay null in the
		/// arrays handed to the AI and the save data.
		/// </summary>
		Building[] towers = new Building[3];
		/// <summary>
		/// Same index as towers. Each queue's index field points back to its tower.
		/// </summary>
		ConstructionQueue[] tower_queues = new ConstructionQueue[3];
		
		/// <summary>
		/// Player profession timer. Its enabled event raises a hint, and UseProfession resets it
		/// after each use.
		/// </summary>
		TimingProfession profTimer;
		/// <summary>
		/// Enemy profession timer. It is only handed to SaveSceneData here.
		/// </summary>
		TimingProfession enemyProfTimer;
		
		/// <summary>
		/// Computed once in the constructor from the player's and the city's opera.
		/// </summary>
		int _alt;
		
		/// <summary>
		/// Current popularity level. It is 0 until IncreasePopularityLevel is called.
		/// </summary>
		int _pop_level;
		
		/// <summary>
		/// Keeps the one-time setup in OnEnter from running on later entries into this scene.
		/// </summary>
		bool _already_inited = false;
		
		/// <summary>
		/// Survival matches have no towers, use SurvivalFactoryAI, and skip saving and loading.
		/// </summary>
		bool isSurvivalGame = false;
		/// <summary>
		/// Background hints start counting only after the start hint has been raised in
		/// AfterFadeInEffects.
		/// </summary>
		bool StartHintRaised = false;
		
		Minimap minimap;
		InGameSelection selectionInfo;
		/// <summary>
		/// The constructor sets exactly one of factoryAI and survivalAI, depending on
		/// isSurvivalGame.
		/// </summary>
		WaveFactoryAI factoryAI = null;
		SurvivalFactoryAI survivalAI = null;
		
		/// <summary>
		/// Profession gesture overlay. It is made visible by ActivateProfession, and reports the
		/// gesture through OnProfessionGestureComplete.
		/// </summary>
		GestureDetectors detectors = new GestureDetectors(false, true, 1.5f * AppMain.SCALE_MULTIPLIER);
		FireAnimation fire;
		
		System.Random rand = new System.Random();
		
		/// <summary>
		/// Sceneshifter bag. It is added to the ground when used, and its stop event applies the
		/// effect.
		/// </summary>
		SceneShiftBag sceneShiftBag;
		/// <summary>
		/// Single billboard reused by RaiseHint for every hint.
		/// </summary>
		EventBillboard eventBillboard;
		
		/// <summary>
		/// Milliseconds gathered since the last background hint.
		/// </summary>
		float elapsed_total = 0;
		
		/// <summary>
		/// Builds every widget first, then the resource managers, then the enemy castle, which has
		/// to exist before towers and AIs reference it. The UnitAI statics are set after all
		/// buildings exist, and the event wiring comes last.
		/// </summary>
		public GameBaseScene(City city, bool survival = false) : base("GameScene")
		{
			// Cria os widgets da interface
			pause = new PauseButton(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			pause_menu = new PauseMenu(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			profTimer = new TimingProfession(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			enemyProfTimer = new TimingProfession(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			minimap = new Minimap(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			selectionInfo = new InGameSelection(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			close_animation = new CloseOperaAnimation(this);
			fire = new FireAnimation(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			sceneShiftBag = new SceneShiftBag(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			eventBillboard = new EventBillboard(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			
			isSurvivalGame = survival;
			// Example: a player whose opera matches city.Opera gets _alt = 1, so the enemy uses
			// colour index opera*2+1 and Alternative 1.
			Game.Profile p = Game.profile[Game.active_profile];
			
			// Kept for Update, the save data and the end-of-game billboard.
			this.city = city;
			
			// Calcula o inimigo alternativo
			_alt = (p.opera == city.Opera) ? 1 : 0;
			
			// Cria o background
			ground = new Ground(this, city, 8, 1.5f * AppMain.SCALE_MULTIPLIER);
			
			// Cria o castelo
			castle = new Building(this, p.opera, Game.BuildingType.Castle, 0, 1.5f * AppMain.SCALE_MULTIPLIER);
			
			// Cria as filas de construção
			castle_queue = new ConstructionQueue(this, Game.BuildingType.Castle, p.opera, 1.5f * AppMain.SCALE_MULTIPLIER);
			// The enemy queue uses the city's opera, while the player queue uses the profile's.
			enemy_castleQueue = new ConstructionQueue(this, Game.BuildingType.Castle, city.Opera, 1.5f * AppMain.SCALE_MULTIPLIER);
			
			// Cria os menus de construção das unidades
			constru_buts_castle = new ConstructionMenu(this, Game.BuildingType.Castle, p.opera, 1.5f * AppMain.SCALE_MULTIPLIER);
			constru_buts_tower = new ConstructionMenu(this, Game.BuildingType.Tower, p.opera, 1.5f * AppMain.SCALE_MULTIPLIER);
			
			// Cria os gerenciadores de recursos
			moneyTime = new MoneyTime(survival, city.TimeLimit > 0 || survival, 1.5f * AppMain.SCALE_MULTIPLIER);
			// The enemy manager gets false as its second argument, unlike the player's, which gets
			// true when there is a time limit or survival.
			enemyMoneyTime = new MoneyTime(survival, false, 1.5f * AppMain.SCALE_MULTIPLIER);
			
			// The chronometer is enabled only in survival.
			moneyTime.Chronometer = survival;
			
			// The enemy starts like the player in OnEnter: 9 unit slots, base income 2 and the
			// city's starting money.
			enemyMoneyTime.MaxUnits = 9;
			enemyMoneyTime.Units = 0;
			enemyMoneyTime.Popularity = 0;
			enemyMoneyTime.ConqueredTowers = 0;
			enemyMoneyTime.MoneyIncreaseBase = 2;
			// Both sides start with city.Resources.
			enemyMoneyTime.Money = city.Resources;
			
			// OperaColor holds two entries per opera: index opera*2 is the base colour and
			// opera*2+1 the alternative. Example: opera 3 with AlternativeEnemy 1 gives index 7.
			minimap.EnemyColor		= Game.OperaColor[((int)city.Opera * 2) + AlternativeEnemy];
			// The player always takes the base colour of its opera.
			minimap.PlayerColor	= Game.OperaColor[(int)p.opera * 2];
			
			// Cria o castelo inimigo
			_enemyCastle = new Building(this, city.Opera, Game.BuildingType.Castle, AlternativeEnemy, 1.5f * AppMain.SCALE_MULTIPLIER);
			// Tapping the enemy castle only shows its info and never opens a menu.
			_enemyCastle.OnSelected += PerformEnemyBuildingSelection;
			ground.AddGameWidget(_enemyCastle, true);
			
			// Posiciona o castelo inimigo conforme o tipo de jogo
			if(city.GameType == Game.GameType.Conquest && !AppMain.FORCE_SURVIVAL_TYPE)
			{
				// In Conquest the enemy castle stands at the far edge, so its minimap marker sits
				// at X/Width = 1.
				_enemyCastle.SetPosition(ground.Width, _enemyCastle.Y);
				minimap.SetEnemyCastle(_enemyCastle.X / ground.Width);
			}
			else
			{
				// In other modes the castle is placed one castle-width past the edge and marked as
				// ignored by the unit AI. Placement also checks FORCE_SURVIVAL_TYPE, while the
				// SceneBuildings list and the win event below check GameType alone.
				_enemyCastle.SetPosition(ground.Width + _enemyCastle.Width, _enemyCastle.Y);
				
				// Esconde o castelo inimigo na IA
				UnitAI.IgnoredCastle = _enemyCastle;
			}			
			
			// Adiciona toques e widgets ao canvas
			AddUIChild(ground);
			
			// HUD widgets are added after the ground so they sit above the playfield.
			AddUIChild(pause);
			AddUIChild(profTimer);
			AddUIChild(moneyTime);
			
			AddUIChild(castle_queue);
			AddUIChild(enemy_castleQueue);
			
			AddUIChild(constru_buts_tower);
			AddUIChild(constru_buts_castle);
			
			AddUIChild(selectionInfo);
			AddUIChild(minimap);
			
			AddUIChild(fire);
			AddUIChild(detectors);
			
			AddUIChild(pause_menu);
			
			// Cria o castelo do player
			ground.AddGameWidget(castle, true);
			
			// Towers, their queues and the wave AI exist only outside survival.
			if(!isSurvivalGame)
			{
				// Cria as torres e os seus menus
				for(int i = 0; i < city.NumTowers; i++)
				{
					// Cria
					towers[i] = new Building(this, Game.OperaType.None, Game.BuildingType.Neutral, 0, 1.5f * AppMain.SCALE_MULTIPLIER);
					
					// Posiciona
					towers[i].X = ground.Width * Game.TowerOffsets[(int)city.CityName][i];
					
					// Registra os eventos necessários
					towers[i].index = i;
					
					// On destruction, the minimap flag goes back to colour 0 and the tower level
					// resets to 0.
					towers[i].OnDestroyed += delegate(Building obj)
					{
						// Flag colours: 0 neutral, 1 player, 2 enemy.
						minimap.SetFlagColor(obj.index, 0);
						obj.Level = 0;
					};
					
					// Tower taps use the same selection path as the player castle, and
					// PerformBuildingSelection then checks the owner.
					towers[i].OnSelected += PerformBuildingSelection;
					// The player owns a building only when it has the player's opera and
					// Alternative is 0. Any other conqueror counts as the enemy.
					towers[i].OnConquered += delegate(Building obj)
					{
						if(obj.Opera == p.opera && obj.Alternative == 0)
						{
							minimap.SetFlagColor(obj.index, 1);
							moneyTime.ConqueredTowers += 1;
							// A conquering player is told the tower can now build.
							RaiseHint("sTowerEnabled");
						}
						else
						{
							minimap.SetFlagColor(obj.index, 2);
							enemyMoneyTime.ConqueredTowers += 1;
						}
						// Pending items are cancelled before the queue takes the new owner's
						// opera, and again afterwards.
						tower_queues[obj.index].CancelEverything();
						tower_queues[obj.index].Opera = obj.Opera;
						tower_queues[obj.index].CancelEverything();
					};
					// Uses the building's opera and alternative as they stand when the event
					// fires, to pick which counter to lower.
					towers[i].OnLostConquered += delegate(Building obj)
					{
						if(obj.Opera == p.opera && obj.Alternative == 0)
							moneyTime.ConqueredTowers -= 1;
						else
							enemyMoneyTime.ConqueredTowers -= 1;
						tower_queues[obj.index].CancelEverything();
					};
					// A second destroy handler. It clears the tower queue, besides the flag reset
					// above.
					towers[i].OnDestroyed += delegate(Building obj)
					{
						tower_queues[obj.index].CancelEverything();
					};
					// The repair button is enabled only when the damaged tower belongs to the
					// player and its menu is the one open.
					towers[i].OnDamage += delegate(Building obj) {
						if(obj.Opera == p.opera && obj.Alternative == 0)
						{
							if(obj.Life < obj.BuildingLife)
							{
								if(active_menu == constru_buts_tower && active_building == obj)
								{
									constru_buts_tower.SetRepair(Game.OperaUnitButtonState.Up);
								}
							}
						}
					};
					
					// Flag position is the tower's fraction of the ground width.
					minimap.SetFlag(i, towers[i].X / ground.Width);
					
					// Cria a fila de construção da torre
					tower_queues[i] = new ConstructionQueue(this, Game.BuildingType.Tower, Game.OperaType.Butterfly, 1.5f * AppMain.SCALE_MULTIPLIER);
					// Tower queues stay hidden until their tower is selected.
					tower_queues[i].Visible = false;
					
					// Registra os eventos
					tower_queues[i].OnUnitCancelConstruction += CancelConstruction;
					// Towers share the castle handlers, which find the tower through queue.index.
					tower_queues[i].OnUnitConstructed += UnitConstructed;
					// Castle queues are told apart in UnitConstructed by index -1, and towers by 0
					// to 2.
					tower_queues[i].index = i;
					
					// Adiciona ao canvas
					ground.AddGameWidget(towers[i], true);
					AddUIChild(tower_queues[i]);
				}
				
				// Cria a IA que dita o ritmo do jogo
				factoryAI = new WaveFactoryAI(enemyMoneyTime, new ConstructionQueue[] {tower_queues[0], tower_queues[1], tower_queues[2], enemy_castleQueue}, 
					new Building[] {towers[0], towers[1], towers[2], _enemyCastle});
			}
			else
			{
				// Cria a IA que dita o ritmo do jogo
				survivalAI = new SurvivalFactoryAI(this, _enemyCastle);
				// Units made by the survival AI get death and selection hooks, but not the
				// OnEndOfOpera hook that UnitConstructed adds.
				survivalAI.unitCreated += delegate(UnitsAnimations ua)
				{
					ua.OnDead += UnitDead;
					ua.OnSelected += PerformUnitSelection;
				};
				survivalAI.waveChanged += delegate()
				{
					// Each new survival wave raises the wave counter on the player's manager.
					moneyTime.Wave += 1;
				};
			}
			
			// Order is player castle, enemy castle (null outside Conquest), then three tower
			// slots, which are null for missing towers.
			if(city.GameType == Game.GameType.Conquest)
			{
				// Cria a IA e detecta os prédios de interesse
				UnitAI.SceneBuildings = new Building[] {castle, _enemyCastle, towers[0], towers[1], towers[2]};
			}
			else
			{
				// Cria a IA e detecta os prédios de interesse
				UnitAI.SceneBuildings = new Building[] {castle, null, towers[0], towers[1], towers[2]};
			}
			
			// Inicia a cena de tropas
			UnitAI.SceneUnits = new UnitAI[18];
			// Runs after SceneBuildings and the 18-slot SceneUnits array are in place. Update, the
			// minimap and the professions all walk those 18 slots.
			UnitAI.Initialize(this);
			
			// Inicializa as condições climáticas
			UnitsAnimations.weather = city.Weather;
			
			// Registra os eventos e ajusta os aspectos das coisas na tela
			
			// Queues e botoes dos menus
			castle_queue.Visible = false;
			// The enemy queue is never shown, and only the wave AI fills it.
			enemy_castleQueue.Visible = false;
			
			// The castle menu opens with Infantry and Archer available. Cavalry and Siege follow
			// popularity and castle upgrades.
			constru_buts_castle.SetInfantry(Game.OperaUnitButtonState.Up);
			constru_buts_castle.SetArcher(Game.OperaUnitButtonState.Up);
			
			// The repair button is enabled only while the castle menu is the one open for the
			// castle.
			castle.OnDamage += delegate(Building obj) {
				if(active_menu == constru_buts_castle && active_building == obj)
				{
					constru_buts_castle.SetRepair(Game.OperaUnitButtonState.Up);
				}
			};
			
			// Estrutura eventos
			castle.OnDestroyed += new BuildingEvent(OnGameLost);
			// Only in Conquest does destroying the enemy castle win the game.
			if(city.GameType == Game.GameType.Conquest)
				_enemyCastle.OnDestroyed += new BuildingEvent(OnGameWon);
			castle.OnSelected += new BuildingEvent(PerformBuildingSelection);
			// Tapping empty ground closes menus and brings the minimap back.
			ground.OnStageSelected += new ActionEvent(DeselectAllAndShowMinimap);
			
			// Record eventos
			moneyTime.OnPupularityLevelChanged += new PopularityLevelEvent(IncreasePopularityLevel);
			
			// Queues e botoes dos menus
			castle_queue.OnUnitConstructed += new ArmyUnitConstructedEvent(UnitConstructed);
			castle_queue.OnUnitCancelConstruction += new ArmyUnitCancelConstructionEvent(CancelConstruction);
			
			// Both castle queues share the handlers, which branch on which queue calls.
			enemy_castleQueue.OnUnitConstructed += new ArmyUnitConstructedEvent(UnitConstructed);
			enemy_castleQueue.OnUnitCancelConstruction += new ArmyUnitCancelConstructionEvent(CancelConstruction);
			
			// Both menus report to one handler, which writes to whichever queue is active_queue.
			constru_buts_castle.OnConstructPressed += new ChooseArmyUnitEvent(RequestContruction);
			constru_buts_tower.OnConstructPressed += new ChooseArmyUnitEvent(RequestContruction);
			
			// Eventos relacionados ao rock n' roll
			DoubleTapGestureDetector dgd = new DoubleTapGestureDetector();
			// Largest distance allowed between the two taps of a double tap.
			dgd.MaxDistance = 100;
			// A double tap on the ground starts the profession gesture, if a profession is ready.
			dgd.DoubleTapDetected += ActivateProfession;
			ground.AddGestureDetector(dgd);
			
			detectors.OnProfessionGestureComplete += UseProfession;
			
			// When the fire effect ends, the gesture overlay is hidden as well.
			fire.OnFireEnd += DeactivateProfession;
			
			// The bag's effect is applied only when its movement animation stops.
			sceneShiftBag.OnAnimationStopped += ApplyBagProfessionEffect;
			
			profTimer.OnProfessionEnabled += ProfessionEnabled4Use;
			
			// In Siege, lasting out the timer wins. In other modes, running out of time loses.
			if(city.GameType == Game.GameType.Siege)
			{
				moneyTime.OnTimeOut += delegate()
				{
					// The end handlers ignore their Building argument, so null is passed.
					OnGameWon(null);
				};
			}
			else
			{
				moneyTime.OnTimeOut += delegate()
				{
					OnGameLost(null);
				};
			}
			
			// Eventos relatados ao minimapa
			minimap.OnTranslateRequest += delegate(float value)
			{
				// Minimap reports a 0..1 fraction. Example: 0.5 on a ground 4000 wide moves to
				// 2000.
				float position = value * ground.Width;
				ground.GoTo(position);
			};
			
			pause.OnPause += delegate() {
				pause_menu.Visible = true;
				// The global paused flag stays set until Continue clears it.
				Game.options.paused = true;
				Music.PlaySound(Music.SFXSong.Click);	
			};

			pause_menu.OnMainPressed += delegate {
				Music.PlaySound(Music.SFXSong.Click);
				// Outside survival, the profile and the scene state are saved so OnEnter can
				// reload the match later.
				if(!survival)
				{
					Game.profile[Game.active_profile].last_played_city = city.CityName;
					Game.Save();
					SaveSceneData.Save();
				}
				ChangeScene(() => 
				{
					return new PSPTitleScene();
				});
			};
			
			pause_menu.OnContinuePressed += delegate {
				pause_menu.Visible = false;
				Game.options.paused = false;
				Music.PlaySound(Music.SFXSong.Click);
			};
			
			pause_menu.OnOptionsPressed += delegate {
				// The exiting flag makes repeated taps push only one options scene.
				if(exiting)
					return;
				
				exiting = true;
				// Cleared because OptionsScene is pushed over this scene, which stays on the
				// director stack.
				delete_resources = false;
				FadeOutEffect fade_out = new FadeOutEffect(ui.RootWidget, Timings.SCENE_FADE_OUT);
				fade_out.EffectStopped += delegate(object sender, EventArgs e) {
					Director.Instance.PushScene(new OptionsScene(isSurvivalGame));
				};
				fade_out.Start();
				Music.PlaySound(Music.SFXSong.Click);
			};
			
			pause_menu.OnSurrenderPressed += delegate {
				Music.PlaySound(Music.SFXSong.Click);
				// Surrendering outside survival drops the saved match and returns to city
				// selection. Survival returns to the title.
				if(!survival) {
					SaveSceneData.Delete();
					ChangeScene(() => 
					{
							return new ChooseCityScene();
					});
				}
				else
					ChangeScene(() => 
					{
							return new PSPTitleScene();
					});
			};

			// Zera o indice das unidades
			UnitAI.SlotCount = 0;
			
			// Força as coisas a atualizar
			ground.ForceUpdate();
		}

		// Reseta as opções de chamada e gerencia eventos visuais
		public override void OnEnter ()
		{
			// Theme follows weather: indices 0 to 3 map to Game1, Game2, Game3 and Game3. Example:
			// weather 3 plays Game3.
			base.OnEnter ();
			
			Music.ThemeSong[] songs = new Music.ThemeSong[] { Music.ThemeSong.Game1, Music.ThemeSong.Game2, Music.ThemeSong.Game3, Music.ThemeSong.Game3 };
			Music.PlayTheme(songs[(int)city.Weather], true);
			
			// Music restarts on every entry, but the setup below runs only once.
			if(_already_inited)
				return;
			// Inicializa a pausa
			_already_inited = true;
			// Kept paused until AfterFadeInEffects, which unpauses unless the pause menu is open.
			Game.options.paused = true;
			
			// Inicializa
			moneyTime.MaxUnits = 9;
			// Time limit scaled by 60000 into the milliseconds that Update feeds the manager.
			// Example: a TimeLimit of 5 gives 300000.
			moneyTime.TotalTime = city.TimeLimit * 60000;
			moneyTime.CurrentTime = 0;
			moneyTime.Popularity = 0;
			moneyTime.Money = city.Resources;
			moneyTime.ConqueredTowers = 0;
			moneyTime.MoneyIncreaseBase = 2;
			
			// Prepara o SaveSceneData
			SaveSceneData.scene = this;
			SaveSceneData.scale_xy = 1.5f;
			SaveSceneData.city = city;
			SaveSceneData.ground = ground;
			SaveSceneData.alliedResource = moneyTime;
			SaveSceneData.alliedProfession = profTimer;
			SaveSceneData.enemyResource = enemyMoneyTime;
			SaveSceneData.enemyProfession = enemyProfTimer;
			SaveSceneData.Units = UnitAI.SceneUnits;
			SaveSceneData.Buildings = new Building[] { castle, _enemyCastle, towers[0], towers[1], towers[2] };
			SaveSceneData.queues = new ConstructionQueue[] { tower_queues[0], tower_queues[1], tower_queues[2], castle_queue, enemy_castleQueue };
			
			// Carrega os dados
			if(!isSurvivalGame)
				SaveSceneData.Load();
		}
		
		protected override void AfterFadeInEffects (object sender, EventArgs e)
		{
			base.AfterFadeInEffects (sender, e);
			// The start hint sets StartHintRaised, which enables the timed background hints in
			// Update.
			RaiseHint("sStartGame");
			StartHintRaised = true;
			// Unpauses unless the pause menu was opened during the fade.
			Game.options.paused = pause_menu.Visible;
		}
		
		/// <summary>
		/// UI clock reading from the previous Update, in milliseconds.
		/// </summary>
		float last_time = 0;
		
		/// <summary>
		/// Game time comes from the UI clock rather than dt. On the first frame last_time is 0, so
		/// amt equals the whole current clock value.
		/// </summary>
		public override void Update (float dt)
		{
			base.Update (dt);
			
			// Remove unidades mortas
			for(int i = 0; i < UnitAI.SceneUnits.Length; i++)
			{
				// An invisible unit is treated as dead or gone, and its slot is freed for
				// UnitAI.Create.
				if(UnitAI.SceneUnits[i] != null && !UnitAI.SceneUnits[i].Visible)
					UnitAI.SceneUnits[i] = null;
			}
			
			// Acumula o movimento constante
			float amt = (float)UISystem.CurrentTime.TotalMilliseconds - last_time;
			// Stored after computing amt, so each frame covers only the time since the previous
			// one.
			last_time = (float)UISystem.CurrentTime.TotalMilliseconds;
			
			// Atualiza os AIs
			if(factoryAI != null)
			{
				// Only one AI exists, set in the constructor.
				factoryAI.Update(amt);
			}
			else if(survivalAI != null)
				survivalAI.Update(amt);
			
			// Atualiza as filas de construção
			enemy_castleQueue.Update(amt);
			// Both castle queues advance every frame, visible or not.
			castle_queue.Update(amt);
			
			// Gerencia as filas das torres
			for(int i = 0; i < city.NumTowers; i++)
				if(tower_queues[i] != null)
					tower_queues[i].Update(amt);
				
			// Gerencia o baixo e o alto nível
			moneyTime.Update(amt);
			// Both managers advance by the same elapsed time.
			enemyMoneyTime.Update(amt);
			
			// Gerencia o minimapa
			minimap.ResetPuppets();
			
			// Minimap markers are cleared and then re-placed from the live slots.
			Game.Profile p = Game.profile[Game.active_profile];
			
			for(int i = 0; i < UnitAI.SceneUnits.Length; i++) {
				UnitAI ua = UnitAI.SceneUnits[i];
				if(ua != null)
				{
					// Evaluates to true exactly when the unit has the player's opera and its
					// Alternative is not 1.
					bool belongs_to_enemy = !(p.opera != ua.OperaType || (p.opera == ua.OperaType && ua.Alternative == 1));
					// Marker slot i matches SceneUnits slot i, and its position is the unit's
					// fraction of the ground width.
					minimap.SetPuppet(i, UnitAI.SceneUnits[i].X / ground.Width, belongs_to_enemy);
				}
			}
			
			// Raise hints
			if(Game.options.GameHints && StartHintRaised)
			{
				// The counter advances only while game hints are on and the start hint has been
				// raised.
				elapsed_total += amt;
				
				if(elapsed_total >= Timings.SHOW_BACKGROUND_HINTS)
				{
					// Next(1, 20) yields 1 to 19. Values below 10 are zero-padded: 7 gives
					// "Hint07", 12 gives "Hint12".
					int index = rand.Next(1, 20);
					if(index < 10)
						RaiseHint("Hint0" + index);
					else
						RaiseHint("Hint" + index);
						
					// Reset after each hint, so hints come at most once per SHOW_BACKGROUND_HINTS.
					elapsed_total = 0;
				}
			}
		}
		
		/// <summary>
		/// Called by a queue when a queued item is dropped. Refunds the full cost to the side that
		/// owns the queue's building, and frees a unit slot.
		/// </summary>
		private void CancelConstruction(ConstructionQueue queue, Game.OperaUnitType unit)
		{			
			Game.Profile p = Game.profile[Game.active_profile];
			
			// Devolve os recursos e a população
			Game.UnitStat info;
			
			// The queue identity picks the side: player castle, enemy castle, or a tower looked up
			// by queue.index.
			if(queue == castle_queue)
			{
				info = Game.unitStats[(int)castle.Opera, (int)unit];
				// A slot is freed only for troops: upgrades and repairs never took one in
				// RequestContruction.
				if(unit <= Game.OperaUnitType.Siege) moneyTime.Units -= 1;
				moneyTime.Money += info.Cost;
			}
			else if(queue == enemy_castleQueue)
			{
				info = Game.unitStats[(int)_enemyCastle.Opera, (int)unit];
				// The enemy side frees a slot for any cancelled item.
				enemyMoneyTime.Units -= 1;
				enemyMoneyTime.Money += info.Cost;
			}
			else
			{
				Building building = towers[queue.index];
				info = Game.unitStats[(int)building.Opera, (int)unit];
				// A tower's side is decided by its owner at cancel time, using the same player
				// test as the conquest handlers.
				if(building.Opera == p.opera && building.Alternative == 0)
				{
					if(unit <= Game.OperaUnitType.Siege) moneyTime.Units -= 1;
					moneyTime.Money += info.Cost;
				}
				else
				{
					enemyMoneyTime.Units -= 1;
					enemyMoneyTime.Money += info.Cost;
				}
			}
			
			// Cancelling an upgrade turns the upgrade button back on, using active_building's
			// current level.
			if(active_menu != null && (unit == Game.OperaUnitType.UpgradeCastle1 || unit == Game.OperaUnitType.UpgradeCastle2 ||
				unit == Game.OperaUnitType.UpgradeTower1 || unit == Game.OperaUnitType.UpgradeTower2)) // Se está na construção de upgrade
				active_menu.SetUpgrade(active_building.Level, Game.OperaUnitButtonState.Up);
		}
		
		/// <summary>
		/// Handles a menu press for the player. It expects active_queue to be set, which only
		/// happens after the player selects one of their own buildings. Cost comes from the
		/// player's opera stats.
		/// </summary>
		private void RequestContruction(Game.OperaUnitType unit)
		{
			Game.Profile p = Game.profile[Game.active_profile];
			int cost = Game.unitStats[(int)p.opera, (int)unit].Cost;
			
			// Only one repair may wait in a queue at a time.
			if(unit == Game.OperaUnitType.Repair && active_queue.Contains(Game.OperaUnitType.Repair))
					return;
			
			// Troop types (up to Siege) need a free slot. Example: with Units 8 of 9 an Archer is
			// accepted and Units becomes 9, and the next troop request plays the refusal sound and
			// the upkeep hint.
			if(moneyTime.Units >= moneyTime.MaxUnits && unit <= Game.OperaUnitType.Siege)
			{
				Music.PlaySound(Music.SFXSong.ButtonNo2);
				RaiseHint("sUpkeepMax");
			}
			else if(moneyTime.Money < cost)
			{
				// Not enough money: only the refusal sound.
				Music.PlaySound(Music.SFXSong.ButtonNo2);
			}
			else if(active_queue.Construct(unit))
			{
					// Money is taken only after the queue accepts the item.
					Music.PlaySound(Music.SFXSong.Click);
				
					// Adiciona posse
					moneyTime.Money -= cost;
					
					// Atualiza botoes
					switch(unit)
					{
						// Upgrade and repair buttons are disabled while their item waits in the
						// queue, so it cannot be ordered twice.
						case Game.OperaUnitType.UpgradeCastle1:
							if(active_menu != null) active_menu.SetUpgrade(castle.Level, Game.OperaUnitButtonState.Disabled);
							break;
						case Game.OperaUnitType.UpgradeCastle2:
							if(active_menu != null) active_menu.SetUpgrade(castle.Level, Game.OperaUnitButtonState.Disabled);
							break;
						case Game.OperaUnitType.UpgradeTower1:
							if(active_menu != null) active_menu.SetUpgrade(active_building.Level, Game.OperaUnitButtonState.Disabled);
							break;
						case Game.OperaUnitType.UpgradeTower2:
							if(active_menu != null) active_menu.SetUpgrade(active_building.Level, Game.OperaUnitButtonState.Disabled);
							break;
						case Game.OperaUnitType.Repair:
							if(active_menu != null)
							{
								active_menu.SetRepair(Game.OperaUnitButtonState.Disabled);
							}
							break;
						// Every other type, which covers the troops, takes a unit slot.
						// CancelConstruction, UnitDead and OnEndReached give it back.
						default:
							moneyTime.Units += 1;
							break;
					}
			}
			else
				Music.PlaySound(Music.SFXSong.ButtonNo2);
		}
		
		/// <summary>
		/// Called when a queue finishes an item. It finds the building, its owner's manager and the
		/// alternative value, adds the cost to that side's points, then spawns the unit or applies
		/// the upgrade or repair.
		/// </summary>
		void UnitConstructed(ConstructionQueue queue, Game.OperaUnitType unit)
		{
			Game.Profile p = Game.profile[Game.active_profile];
			Building building = null;
			MoneyTime manager = null;
			int alt = 0;
			bool enemy = false;
			
			// Detecta quem contruiu e qual tipo é a construção
			if(queue.index == -1)
			{
				// Index -1 marks a castle queue. Which castle is decided by comparing against
				// enemy_castleQueue.
				if(queue == enemy_castleQueue)
				{
					building = _enemyCastle;
					manager = enemyMoneyTime;
					alt = AlternativeEnemy;
					enemy = true;
				}
				else
				{
					building = castle;
					manager = moneyTime;
				}
			}
			else
			{	
				building = towers[queue.index];
				// Any tower not owned by the player (other opera, or Alternative 1) produces for
				// the enemy.
				if(building.Opera != p.opera || (building.Opera == p.opera && building.Alternative == 1))
				{
					alt = AlternativeEnemy;
					enemy = true;
					manager = enemyMoneyTime;
				}
				else
					manager = moneyTime;
			}
			
			// Points are earned for every finished item, upgrades and repairs included.
			manager.Points += Game.unitStats[(int)building.Opera, (int)unit].Cost;
			
			switch(unit)
			{
				case Game.OperaUnitType.Infantry: // Infantries, Archers, Cavalies e catapults
				case Game.OperaUnitType.Archer:
				case Game.OperaUnitType.Cavalry:
				case Game.OperaUnitType.Siege:
					
					if(!enemy)
					{
						Music.PlaySound(Music.SFXSong.OnCut);
					}
				
					UnitAI ua = UnitAI.Create(this, building.Opera, unit, alt, 1.5f);
				
					// Player units appear at the middle of their building. Enemy units appear left
					// of it at X - Width + Width/6, e.g. X 1000 and Width 120 give 900.
					if(!enemy)
						ua.SetPosition(building.X + (building.Width / 2), 0);
					else
						ua.SetPosition(building.X - building.Width + building.Width / 6, 0);
					
					ua.Walk();
					ua.OnSelected += new UnitEvent(PerformUnitSelection);
					ua.OnDead += new UnitEvent(UnitDead);
					// A unit that reaches the end of the stage is refunded and hidden by
					// OnEndReached.
					ua.OnEndOfOpera += OnEndReached;
					// TotalUnits counts units ever produced and is reported at game end. Units
					// counts the live ones.
					manager.TotalUnits += 1;
				
					ground.AddGameWidget(ua, true);
				
					break;
			
				// Castle0 takes the same path as the first castle upgrade.
				case Game.OperaUnitType.UpgradeCastle1: // Upgrades do castelo
				case Game.OperaUnitType.Castle0:
					building.Level += 1;
					
					if(!enemy)
					{
						// The level is raised first, so the check and the button already refer to
						// the next upgrade.
						constru_buts_castle.SetUpgrade(building.Level, CheckUnblocked(Game.OperaUnitType.UpgradeCastle2, building) ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled);
						constru_buts_castle.SetCavalry(Game.OperaUnitButtonState.Up);
						RaiseHint("sCastleHUDOpen2", building);
						Music.PlaySound(Music.SFXSong.Sawmill);
					}
					building.RestoreLife();
					ground.ResetPosition(building);
					
					break;
				
				// Here the menu is updated before the level rises. At level 2 the upgrade slot
				// shows cancel instead.
				case Game.OperaUnitType.UpgradeCastle2:
					
					if(!enemy)
					{
						constru_buts_castle.SetCancel();
						constru_buts_castle.SetSiege(Game.OperaUnitButtonState.Up);
						RaiseHint("sCastleHUDOpen3", building);
						Music.PlaySound(Music.SFXSong.Blacksmith);
					}
					
					// Restoring life after the upgrade brings the building to full health.
					building.Level += 1;
					building.RestoreLife();
					ground.ResetPosition(building);
					
					break;
				
				// The first tower upgrade opens Infantry and Archer in the tower menu, matching
				// CheckUnblocked's rules for towers above level 0.
				case Game.OperaUnitType.UpgradeTower1:
					building.Level += 1;
					building.RestoreLife();
				
					if(!enemy)
					{
						Music.PlaySound(Music.SFXSong.Sawmill);
						RaiseHint ("sCastleHUDOpen1", building);
                        // Atualiza seus status quando a construção for finalizada
                        constru_buts_tower.SetInfantry(Game.OperaUnitButtonState.Up); // Libera Infantaria depois do upgrade da torre
                        constru_buts_tower.SetArcher(Game.OperaUnitButtonState.Up); // Libera Arqueiro depois do upgrade da torre
                        // Button state comes from the finished tower's new level and the
                        // UpgradeTower2 rule.
                        constru_buts_tower.SetUpgrade(towers[queue.index].Level, CheckUnblocked(Game.OperaUnitType.UpgradeTower2, towers[queue.index]) ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled);
					}
					
					break;
				
				case Game.OperaUnitType.UpgradeTower2:
					if(!enemy)
					{
						constru_buts_tower.SetCancel();
						Music.PlaySound (Music.SFXSong.Blacksmith);
					}
					
					building.Level += 1;
					building.RestoreLife();
					
					break;
				
				// A repair refills life. Only castles also get their ground position reset.
				case Game.OperaUnitType.Repair:
					building.RestoreLife();
					if(building.BuildingType == Game.BuildingType.Castle)
						ground.ResetPosition(building);
					break;
			}
		}
		
		/// <summary>
		/// When the game has ended, the switch waits CLOSE_GAME_ANIMATION_DELAY, adds the closing
		/// animation and changes scene only when it stops. Otherwise it switches at once. Both
		/// paths pass true to the base call.
		/// </summary>
		protected override void ChangeScene(Func<MenuBase> scene_constructor, bool delete_resources = true)
		{
			if(game_ended)
			{
				// Unit slot numbering starts over for the next match.
				UnitAI.SlotCount = 0;
				DelayedExecutor.CreateAndStart(Timings.CLOSE_GAME_ANIMATION_DELAY, () => {
					close_animation.AnimationStopped += delegate()
					{
						base.ChangeScene(scene_constructor, true);
						delete_resources = true;
					};
					AddUIChild(close_animation);
				});
				return;
			}
			delete_resources = true;
			base.ChangeScene(scene_constructor, true);
		}
		
		CloseOperaAnimation close_animation;
		
		/// <summary>
		/// Hides both menus and all queues, clears the active menu and queue, and shows the
		/// minimap. active_building is left as it was.
		/// </summary>
		void DeselectAllAndShowMinimap()
		{
			constru_buts_tower.Hide();
			constru_buts_castle.Hide();
			
			active_menu = null;
			active_queue = null;
			
			selectionInfo.Visible = false;
			minimap.Visible = true;
			
			castle_queue.Visible = false;
			for(int i = 0; i < city.NumTowers; i++)
			{
				if(tower_queues[i] != null)
					tower_queues[i].Visible = false;
			}
		}
		
		/// <summary>
		/// Clears the previous selection, shows building info, and for the player's own castle or
		/// tower opens the matching menu with states from life, level, queue contents and
		/// CheckUnblocked. It then makes that menu and queue active.
		/// </summary>
		void PerformBuildingSelection(Building building)
		{ 
			DeselectAllAndShowMinimap();
			
			selectionInfo.OnBuildingSelected(building);
			minimap.Visible = false;
			
			Game.Profile p = Game.profile[Game.active_profile];
			
			if(building.Opera == p.opera && building.Alternative == 0)
			{
				if(building == castle)
				{
					constru_buts_castle.Show();
					
					// A damaged building shows repair, disabled if a repair is already queued. At
					// full life the slot shows the next upgrade, or cancel at level 2.
					if(building.Life < building.BuildingLife)
						if(castle_queue.Contains(Game.OperaUnitType.Repair))
							constru_buts_castle.SetRepair(Game.OperaUnitButtonState.Disabled);
						else
							constru_buts_castle.SetRepair(Game.OperaUnitButtonState.Up);
					else
					{
						if(building.Level == 2)
							constru_buts_castle.SetCancel();
						else
						{
							// Relies on the upgrade enum values being in sequence: level 0 gives
							// UpgradeCastle1, level 1 gives UpgradeCastle2.
							Game.OperaUnitType unit = Game.OperaUnitType.UpgradeCastle1 + building.Level;
							constru_buts_castle.SetUpgrade(building.Level, CheckUnblocked(unit, building) && !castle_queue.Contains(unit) ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled);
						}
					}
					
					// Cavalry and Siege states are rechecked each time the castle is selected.
					constru_buts_castle.SetCavalry(CheckUnblocked(Game.OperaUnitType.Cavalry, castle) ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled);
					constru_buts_castle.SetSiege(CheckUnblocked(Game.OperaUnitType.Siege, castle) ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled);
					
					castle_queue.Visible = true;
					
					active_menu = constru_buts_castle;
					active_queue = castle_queue;
				}
				else
				{
					constru_buts_tower.SetInfantry(CheckUnblocked(Game.OperaUnitType.Infantry, building) ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled);
					constru_buts_tower.SetArcher(CheckUnblocked(Game.OperaUnitType.Archer, building) ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled);
                    constru_buts_tower.Visible = true;
					
					if(building.Life < building.BuildingLife)
					{
						if(tower_queues[building.index].Contains(Game.OperaUnitType.Repair))
							constru_buts_tower.SetRepair(Game.OperaUnitButtonState.Disabled);
						else
							constru_buts_tower.SetRepair(Game.OperaUnitButtonState.Up);
					}
					else
					{
						if(building.Level == 2)
							constru_buts_tower.SetCancel();
						else
						{
							// Level 0 gives UpgradeTower1, level 1 gives UpgradeTower2, and the
							// button is disabled while that upgrade is queued.
							Game.OperaUnitType unit = Game.OperaUnitType.UpgradeTower1 + building.Level;
							constru_buts_tower.SetUpgrade(building.Level, CheckUnblocked(unit, building) && !tower_queues[building.index].Contains(unit) ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled);
						}
					}
					
					tower_queues[building.index].Visible = true;
					
					active_menu = constru_buts_tower;
					active_queue = tower_queues[building.index];
				}
			}
			
			// Set for every building, even when no menu opened, which IncreasePopularityLevel then
			// checks through active_menu.
			active_building = building;
		}
		
		/// <summary>
		/// Called when the player's popularity level changes. It stores the level, rechecks Cavalry
		/// and Siege for the castle, and refreshes the upgrade button of the open building if it is
		/// below level 2.
		/// </summary>
		void IncreasePopularityLevel(int level)
		{
			_pop_level = level;
			
			// Raise hint
			if(level == 1)
			{
				RaiseHint("sCastleUpgrade1");
			}

			// Rechecked against the player castle whichever building is selected.
			bool cavalry_unblocked = CheckUnblocked(Game.OperaUnitType.Cavalry, castle);
			bool siege_unblocked = CheckUnblocked(Game.OperaUnitType.Siege, castle);
			
			Game.OperaUnitButtonState cavalry_state = cavalry_unblocked ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled;
			Game.OperaUnitButtonState siege_state = siege_unblocked ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled;
			
			constru_buts_castle.SetCavalry(cavalry_state);
			constru_buts_castle.SetSiege(siege_state);
			
			if(active_building == null || active_menu == null || active_building.Level >= 2)
				return;
			
			// Atualiza status do FAST upgrade
			Game.OperaUnitButtonState s;
			
			// The unit is UpgradeCastle1 moved on two entries per BuildingType value and one per
			// level of the selected building.
			s = CheckUnblocked(Game.OperaUnitType.UpgradeCastle1 + 2 * (int)active_building.BuildingType + active_building.Level, active_building) ? Game.OperaUnitButtonState.Up : Game.OperaUnitButtonState.Disabled;
			// A damaged building's slot shows repair, so its upgrade button is left alone.
			if(!(active_building.Life < active_building.BuildingLife))
			if(active_menu != null) active_menu.SetUpgrade(active_building.Level, s);
		}
		
		/// <summary>
		/// Any unit tap replaces the current selection with the unit's info panel.
		/// </summary>
		public void PerformUnitSelection(UnitsAnimations unit)
		{
			DeselectAllAndShowMinimap();
			
			selectionInfo.OnUnitSelected(unit);
			minimap.Visible = false;	
		}
		
		void PerformEnemyBuildingSelection(Building building)
		{
			DeselectAllAndShowMinimap();
			
			selectionInfo.OnBuildingSelected(building);
			minimap.Visible = false;
		}

		/// <summary>
		/// Handles a unit death. An enemy death frees an enemy slot and pays the player 10% of the
		/// cost in money and 50% in points. A player death frees a player slot and pays the enemy
		/// 50% in money. Example: cost 50 gives money +5 and points +25, and casts truncate, so
		/// cost 15 gives money +1.
		/// </summary>
		public void UnitDead(UnitsAnimations unit)
		{
			Game.Profile p = Game.profile[Game.active_profile];
			// Enemy means another opera, or the player's opera with Alternative 1.
			bool belongs_to_enemy = p.opera != unit.OperaType || (p.opera == unit.OperaType && unit.Alternative == 1);
			if(belongs_to_enemy)
			{
				enemyMoneyTime.Units -= 1;
				moneyTime.Money += (int)(0.10f * Game.unitStats[(int)unit.OperaType, (int)unit.UnitType].Cost);
				moneyTime.Points += (int)(0.50f * Game.unitStats[(int)unit.OperaType, (int)unit.UnitType].Cost);
			}
			else
			{
				enemyMoneyTime.Money += (int)(0.50f * Game.unitStats[(int)unit.OperaType, (int)unit.UnitType].Cost);
				moneyTime.Units -= 1;
			}
		}
		
		void OnGameLost(Building b)
		{
			// Only the first end-of-game call goes on.
			if(changing_scene)
				return;
			
			changing_scene = true;
			game_ended = true;
			
			// A lost match drops the save outside survival. OnGameWon drops it in every mode.
			if(!isSurvivalGame)
				SaveSceneData.Delete();
			// Waits END_GAME_DELAY, then ChangeScene sees game_ended and plays the closing
			// animation before showing the results.
			DelayedExecutor.CreateAndStart(Timings.END_GAME_DELAY, () => {
				DisableFadeAnimation();
				ChangeScene(() => {
					// Passes time, totals, money, popularity and points from the player's manager,
					// with false marking a loss.
					return new EndCityBillboardScene((int)moneyTime.CurrentTime, moneyTime.TotalUnits, moneyTime.Money,
					                                 moneyTime.Popularity, moneyTime.Points, false, city, isSurvivalGame);
				});
			});
		}
		
		void OnGameWon(Building b)
		{
			if(changing_scene)
				return;
			
			changing_scene = true;
			game_ended = true;
			
			SaveSceneData.Delete();
			DelayedExecutor.CreateAndStart(Timings.END_GAME_DELAY, () => {
				DisableFadeAnimation();
				ChangeScene(() => {
					// Same results screen as a loss, with true marking the win.
					return new EndCityBillboardScene((int)moneyTime.CurrentTime, moneyTime.TotalUnits, moneyTime.Money,
	                                                 moneyTime.Popularity, moneyTime.Points, true, city, isSurvivalGame);
				});
			});
		}
		
		/*
		 * Raise the Rock and Roll!
		 */
		
		void ActivateProfession(object sender, EventArgs e)
		{
			// With a profession ready, it shows the fire effect and the gesture overlay. Otherwise
			// it raises a hint.
			if(profTimer.ActivePower == true)
			{
				fire.Start();
				
				detectors.Visible = true;
			}
			else
			{
				RaiseHint("sProfessionUnavailable");
			}
		}
		
		/// <summary>
		/// Applies the chosen profession when the gesture completes, then resets the timer and
		/// hides the gesture overlay in every case.
		/// </summary>
		void UseProfession(Game.ProfessionType profession)
		{
			Music.PlayProfessionSound(profession);
			
			// se a profissão segurada for scene shifter
			if(profession == Game.ProfessionType.Sceneshifter)
			{
				// aumenta a sacola do scene shifter e posiciona ela onde o dedo está tocando
				float x = detectors.x_position;
				// The bag is placed at the touch's X, converted from normalized screen units into
				// ground coordinates.
				ground.AddGameWidget(sceneShiftBag, false);
				Vector2 v = ground.ConvertScreenToLocal(MenuBase.NormalizedToScreen(new Vector2(x, 0)).X, sceneShiftBag.Y); // Pega as coordenadas no modelo do mundo
				// Owner 0 is the player's bag. ApplyBagProfessionEffect treats Owner 1 as the
				// enemy's.
				sceneShiftBag.Owner = 0;
				sceneShiftBag.Start(v.X); // Faz ele se mover no eixo X
			}
			else if (profession == Game.ProfessionType.Electrician || profession == Game.ProfessionType.Producer || 
				profession == Game.ProfessionType.Public || profession == Game.ProfessionType.Applause || 
				profession == Game.ProfessionType.Cabinetmaker) // Demais profissões que interagem com unidades
			{
				// Electrician, Producer and Public hit enemy units. Applause and Cabinetmaker hit
				// the player's.
				bool apply_to_enemy =  profession == Game.ProfessionType.Electrician || profession == Game.ProfessionType.Producer || 
					profession == Game.ProfessionType.Public; // Checa se aquela profissão pode ser aplicada na inimiga
				bool apply_to_ally = profession == Game.ProfessionType.Applause || profession == Game.ProfessionType.Cabinetmaker;
				
				Game.Profile p = Game.profile[Game.active_profile];
				// Passa por todas as unidades na tela
				for(int i = 0; i < UnitAI.SceneUnits.Length; i++)
				{
					UnitAI unit = UnitAI.SceneUnits[i];
					// Units without a parent are skipped, since their screen position is computed
					// through the parent.
					if(unit != null && unit.Parent != null) // Checa se a unidade existe E se está visível
					{
						// Checa se a unidade pertence ao inimigo ou aliado
						bool belongs_to_enemy = p.opera != unit.OperaType || (p.opera == unit.OperaType && unit.Alternative == 1);
						
						// Only units whose screen X lies strictly between 0 and the viewport width
						// are affected.
						Vector2 converted_position = unit.Parent.ConvertLocalToScreen(unit.X, unit.Y); // Converte
						
						// Checa se a profissão se aplica na unidade checada
						if((apply_to_enemy && belongs_to_enemy || apply_to_ally && !belongs_to_enemy) && converted_position.X > 0 && converted_position.X < AppMain.viewport.Width)
						{
							// Aplica ela!
							unit.ApplyEffect(profession);
						}
					}
				}
			}
			// Setas o contador de uso de profissões e desativa o FicPuffPuff!
			profTimer.Reset(); // seta true de novo
			// Hides the fire effect and the overlay whichever profession was used.
			DeactivateProfession();
		}
		
		void DeactivateProfession()
		{
			fire.Visible = false;
			detectors.Visible = false;
		}
		
		/// <summary>
		/// When the bag stops, the effect is applied to every unit lying fully inside it on the
		/// side opposite the bag's owner, and the bag is hidden.
		/// </summary>
		void ApplyBagProfessionEffect()
		{
			// Owner 1 targets the player's units. Any other owner targets enemy units.
			bool enemy_effect = sceneShiftBag.Owner == 1;
			Game.OperaType opera = Game.profile[Game.active_profile].opera;
            
			float bag_left = sceneShiftBag.X;
			float bag_right = bag_left + sceneShiftBag.Width;
			
			for(int i = 0; i < UnitAI.SceneUnits.Length; i++)
			{
				UnitAI unit = UnitAI.SceneUnits[i];
				
				if(unit != null)
				{
					bool unit_check = (enemy_effect && unit.OperaType == opera && unit.Alternative == 0)  || 
						(!enemy_effect && (unit.OperaType != opera || (unit.OperaType == opera && unit.Alternative == 1)));
					
					float left = unit.X;
					float right = unit.X + unit.Width;
					
					// Strict containment: a bag spanning 100 to 300 hits a unit spanning 150 to
					// 250, but not one spanning 250 to 350.
					if(bag_left < left && bag_right > right && unit_check)
					{
						unit.ApplyEffect(Game.ProfessionType.Sceneshifter);
					}
				}
			}
			
			sceneShiftBag.Visible = false;
		}
		/// <summary>
		/// Shows a hint on the shared billboard when game hints are on. Some hints force the
		/// background, pan the ground and lock dragging. When Show returns false, ForceShow is
		/// called with the same arguments.
		/// </summary>
		private void RaiseHint(string hint, Widget target = null)
		{
			bool forcebackground = false;
			
			int unlock = -1;
			
			if(!Game.options.GameHints)
				return;
			
			// Indica o hint da background e da chamada
			switch(hint)
			{
				case "sCastleUpgrade1":							
					// The unlock value shown is the first popularity threshold while popularity is
					// below the second, and the second threshold after that.
					if(moneyTime.Popularity < Game.PopularityLevelChecks[1])
					{
						unlock = Game.PopularityLevelChecks[0];
						forcebackground = true;
						if(!eventBillboard.Show(ground.ConvertScreenToLocal(ground.X + AppMain.viewport.Width * 0.25f, 0).X, hint, forcebackground, unlock))
							eventBillboard.ForceShow(ground.ConvertScreenToLocal(ground.X + AppMain.viewport.Width * 0.25f, 0).X, hint, forcebackground, unlock);
						// Dragging is disabled and the view pans to the player castle while this
						// hint shows.
						ground.disableDragging = true;
						ground.GoTo(ground.X + castle.X);
					}else{
					{
						unlock = Game.PopularityLevelChecks[1];
						forcebackground = true;
						if(!eventBillboard.Show(ground.ConvertScreenToLocal(ground.X + AppMain.viewport.Width * 0.25f, 0).X, hint, forcebackground, unlock))
							eventBillboard.ForceShow(ground.ConvertScreenToLocal(ground.X + AppMain.viewport.Width * 0.25f, 0).X, hint, forcebackground, unlock);
						ground.disableDragging = true;
						ground.GoTo(ground.X + castle.X);
					}
					}
					break;
				case "sStartGame":
					forcebackground = true;
					// The start hint is placed a quarter of the viewport in and always forces the
					// background.
					if(!eventBillboard.Show(ground.ConvertScreenToLocal(AppMain.viewport.Width * 0.25f, 0).X, hint, forcebackground, unlock))
						eventBillboard.ForceShow(ground.ConvertScreenToLocal(AppMain.viewport.Width * 0.25f, 0).X, hint, forcebackground, unlock);
					break;
				default:
					// Without a target the hint is shown once and not forced. With a target it is
					// placed at the target's right edge and the view pans to it.
					if(target == null)
					{
						eventBillboard.Show(ground.ConvertScreenToLocal(AppMain.viewport.Width * 0.25f, 0).X, hint, forcebackground, unlock);
					}
					else if(target != null)
					{
						if(!eventBillboard.Show(ground.X + ground.ConvertScreenToLocal(target.X + target.Width, 0).X, hint, forcebackground, unlock))
							eventBillboard.ForceShow(ground.X + ground.ConvertScreenToLocal(target.X + target.Width, 0).X, hint, forcebackground, unlock);
						ground.disableDragging = true;
						ground.GoTo(target.X);
					}
					break;
			}
			// The billboard is re-added to the ground on every call that gets past the hints
			// check.
			ground.AddEventBillboard(eventBillboard);
		}
	
		void ProfessionEnabled4Use()
		{
			// Raised by profTimer when a profession becomes ready.
			RaiseHint("sProfessionAvailable");
		}

		/// <summary>
		/// A unit that reaches the end is recovered, its full cost goes back to the player's money,
		/// a player slot is freed, and it is hidden. Update then clears its SceneUnits slot.
		/// </summary>
		public void OnEndReached(UnitsAnimations unit)
		{
			(unit as UnitAI).Recover();
			Game.UnitStat stat = Game.unitStats[(int)unit.OperaType, (int)unit.UnitType];
			moneyTime.Money += stat.Cost;
			moneyTime.Units -= 1;
			unit.Visible = false;
		}
		
		/// <summary>
		/// Pause button drawn from a two-state sprite: the top half is released, the bottom half is
		/// pressed.
		/// </summary>
		protected class PauseButton : ImageBox {
			
			public PauseButton(MenuBase container, float scale_xy = 1.5f)
			{
				Image = container.LoadImage("/Application/Assets/images/menu/hud/hud_pausa.png");
				
				// The image holds both states stacked vertically, so each state is half its
				// height.
				int height = Image.Height / 2;
				int width = Image.Width;
				
				bDown = new ImageRect(0, height, width, height);
				bUp = new ImageRect(0, 0, width, height);
				
				SetSize(width * scale_xy, height * scale_xy);
				SetPosition(0, 0);
				
				CropArea = bUp;
			}
			
			// Eventos
			public event ActionEvent OnPause;
			
			ImageRect bDown;
			ImageRect bUp;
			
			/// <summary>
			/// Down shows the pressed half. Up restores it and raises OnPause, without checking
			/// where the touch ended.
			/// </summary>
			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);
				foreach(TouchEvent t in touchEvents)
				{
					if(t.Type == TouchEventType.Down)
						CropArea = bDown;
					else if(t.Type == TouchEventType.Up)
					{
						CropArea = bUp;
						if(OnPause != null)
							OnPause();
					}
				}
			}
		}
		
		/// <summary>
		/// Full-screen overlay that takes touches while visible. The four entries are hit areas
		/// whose highlight images appear only while pressed, and each raises its event when
		/// released on the same entry.
		/// </summary>
		protected class PauseMenu: Widget {
			
			public PauseMenu(MenuBase container, float scale_xy = 1.5f)
			{	
				Visible = false;
				// Covers the whole viewport so touches do not reach the game below while it is
				// open.
				TouchResponse = true;
				
				SetSize(AppMain.viewport.Width, AppMain.viewport.Height);
				SetPosition(0, 0);
				
				back.TouchResponse = false;
				back.Image = container.LoadImage("/Application/Assets/images/menu/pause/pause_background.png");
				back.SetSize(AppMain.viewport.Width, AppMain.viewport.Height);
				back.SetPosition(0, 0);
				
				options.TouchResponse = false;
				options.Image = container.LoadImage("/Application/Assets/images/menu/pause/pause_options.png");
				options.SetSize(options.Image.Width * scale_xy, options.Image.Height * scale_xy);
				options.SetPosition(Width / 2 - options.Width / 2, 0);
				// The icon sheet is two columns by four rows. The right column holds the highlight
				// images, in the rows continue, surrender, options and main.
				ImageAsset icons = container.LoadImage("/Application/Assets/images/menu/pause/pause_icons.png");
				int width = icons.Width / 2;
				int height = icons.Height / 4;
				cont.TouchResponse = false;
				cont.Image = icons;
				cont.SetSize(width * scale_xy, height * scale_xy);
				cont.SetPosition(options.X + 20 * scale_xy, options.Y + 15 * scale_xy);
				// Column offset width picks the right column. Row 0 is continue.
				cont.CropArea = new ImageRect(width, 0, width, height);
				surr.TouchResponse = false;
				surr.Image = icons;
				surr.SetSize(width * scale_xy, height * scale_xy);
				surr.SetPosition(options.X + 25 * scale_xy, options.Y + 84 * scale_xy);
				surr.CropArea = new ImageRect(width, height, width, height);
				opts.TouchResponse = false;
				opts.Image = icons;
				opts.SetSize(width * scale_xy, height * scale_xy);
				opts.SetPosition(options.X + 18 * scale_xy, options.Y + 160 * scale_xy);
				opts.CropArea = new ImageRect(width, height * 2, width, height);
				main.TouchResponse = false;
				main.Image = icons;
				main.SetSize(width * scale_xy, height * scale_xy);
				main.SetPosition(options.X + 21 * scale_xy, options.Y + 235 * scale_xy);
				main.CropArea = new ImageRect(width, height * 3, width, height);
				// Highlights stay hidden until their entry is touched.
				cont.Visible = false;
				surr.Visible = false;
				opts.Visible = false;
				main.Visible = false;
				tcont.TouchResponse = false;
				// Labels are slightly rotated, with alternating signs, to follow the artwork.
				tcont.Transform3D = Matrix4.RotationZ(-0.15f);
				tcont.Font = Game.resource.font._19;
				// Texts come from localization keys, so wording changes belong in the localization
				// data.
				tcont.Text = Game.localization.GetValue("Continue");
				tcont.SetSize(cont.Width, cont.Height);
				tcont.SetPosition(cont.X, cont.Y + 10 * scale_xy);
				tcont.VerticalAlignment = VerticalAlignment.Middle;
				tcont.HorizontalAlignment = HorizontalAlignment.Center;
				tcont.TextColor = new UIColor(1f, 0.5f, 0, 1);
				tsurr.TouchResponse = false;
				tsurr.Transform3D = Matrix4.RotationZ(0.15f);
				tsurr.Font = Game.resource.font._19;
				tsurr.Text = Game.localization.GetValue("Leave");
				tsurr.SetSize(surr.Width, surr.Height);
				tsurr.SetPosition(surr.X + 15 * scale_xy, surr.Y);
				tsurr.VerticalAlignment = VerticalAlignment.Middle;
				tsurr.HorizontalAlignment = HorizontalAlignment.Center;
				tsurr.TextColor = new UIColor(1f, 0.5f, 0, 1);
				topts.TouchResponse = false;
				topts.Transform3D = Matrix4.RotationZ(-0.15f);
				topts.Font = Game.resource.font._19;
				topts.Text = Game.localization.GetValue("Options");
				topts.SetSize(opts.Width, opts.Height);
				topts.SetPosition(opts.X, opts.Y + 10 * scale_xy);
				topts.VerticalAlignment = VerticalAlignment.Middle;
				topts.HorizontalAlignment = HorizontalAlignment.Center;
				topts.TextColor = new UIColor(1f, 0.5f, 0, 1);
				tmain.TouchResponse = false;
				tmain.Transform3D = Matrix4.RotationZ(-0.17f);
				tmain.Font = Game.resource.font._19;
				tmain.Text = Game.localization.GetValue("StartMenu");
				tmain.SetSize(main.Width, main.Height);
				tmain.SetPosition(main.X, main.Y + 15 * scale_xy);
				tmain.VerticalAlignment = VerticalAlignment.Middle;
				tmain.HorizontalAlignment = HorizontalAlignment.Center;
				tmain.TextColor = new UIColor(1f, 0.5f, 0, 1);
				
				AddChildLast(back);
				AddChildLast(options);
				AddChildLast(cont);
				AddChildLast(surr);
				AddChildLast(opts);
				AddChildLast(main);
				AddChildLast(tcont);
				AddChildLast(tsurr);
				AddChildLast(topts);
				AddChildLast(tmain);
			}
			
			public event ActionEvent OnContinuePressed;
			public event ActionEvent OnSurrenderPressed;
			public event ActionEvent OnOptionsPressed;
			public event ActionEvent OnMainPressed;
			
			/// <summary>
			/// The entry hit on Down. A release fires an event only if it lands on this same entry.
			/// </summary>
			ImageBox last_touched = null;
			ImageBox back = new ImageBox();
			ImageBox options = new ImageBox();
			ImageBox cont = new ImageBox();
			ImageBox surr = new ImageBox();
			ImageBox opts = new ImageBox();
			ImageBox main = new ImageBox();
			
			Label tcont = new Label();
			Label tsurr = new Label();
			Label topts = new Label();
			Label tmain = new Label();
			
			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);
				foreach(TouchEvent t in touchEvents)
				{
					// The touch is converted to screen coordinates before the HitTest calls.
					Vector2 v = ConvertLocalToScreen(t.LocalPosition);
					if(t.Type == TouchEventType.Down)
					{
						// Cleared on every Down, so a press outside all entries cancels the
						// previous one.
						last_touched = null;
						if(cont.HitTest(v))
						{
							last_touched = cont;
							cont.Visible = true;
						}
						else if(surr.HitTest(v))
						{
							last_touched = surr;
							surr.Visible = true;
						}
						else if(opts.HitTest(v))
						{
							last_touched = opts;
							opts.Visible = true;
						}
						else if(main.HitTest(v))
						{
							last_touched = main;
							main.Visible = true;
						}
					}
					else if(t.Type == TouchEventType.Up)
					{
						// Every highlight is hidden on release, whether or not an event fires.
						cont.Visible = false;
						surr.Visible = false;
						opts.Visible = false;
						main.Visible = false;
						
						if(cont.HitTest(v) && last_touched == cont)
						{
							if(OnContinuePressed != null)
								OnContinuePressed();
						}
						else if(surr.HitTest(v) && last_touched == surr)
						{
							if(OnSurrenderPressed != null)
								OnSurrenderPressed();
						}
						else if(opts.HitTest(v) && last_touched == opts)
						{
							if(OnOptionsPressed != null)
								OnOptionsPressed();
						}
						else if(main.HitTest(v) && last_touched == main)
						{
							if(OnMainPressed != null)
								OnMainPressed();
						}
					}
				}
			}
		}
	}
}
