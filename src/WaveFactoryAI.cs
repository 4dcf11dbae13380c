/*
 * Drives a computer opponent that periodically buys units and upgrades through construction
 * queues. Update runs each frame and accumulates time. When too long has passed with few units, it
 * forces a purchase through ForceGenUnit. Otherwise, once every IA_MISS_FRAMES calls, it picks a
 * random building and a random entry from the difficulty's row of the static levels table.
 * CheckUnblocked filters that choice by popularity level, building type and level, and the
 * castle's level. Money, unit count and popularity come from a shared MoneyTime object, and the
 * buildings and queues arrays are read in parallel.
 */
using Sce.PlayStation.HighLevel.UI;
using System;
using System.Linq;

namespace MELTAZO
{
    public class WaveFactoryAI
    {
        /// <summary>
        /// Candidate actions: the row is chosen by difficulty_level and the column by a roll in [0,
        /// IA_RANDOMIZE_LIMIT); filled by the static constructor.
        /// </summary>
        private static Game.OperaUnitType[][] levels;

        private bool survival;
        public bool Survival
        {
            get { return survival; }
            set { survival = value; }
        }
        /// <summary>
        /// Shared economy state: Money and Units are read here and changed directly when an order
        /// succeeds.
        /// </summary>
        private MoneyTime moneyTime = null;
        /// <summary>
        /// Parallel to buildings: queues[i] receives the orders chosen for buildings[i].
        /// </summary>
        private ConstructionQueue[] queues = null;
        private Building[] buildings = null;


        /// <summary>
        /// Single generator shared by all instances, created in the static constructor.
        /// </summary>
        private static Random random;

        /// <summary>
        /// Popularity 0, 1 or 2 as handled by CheckUnblocked, where any other value blocks
        /// everything; kept current by the MoneyTime handler attached in the constructor.
        /// </summary>
        private int PopularityLevel = 0;

        /// <summary>
        /// Exclusive upper bound of the roll into a levels row; each row has 40 entries, so the
        /// roll can reach every column.
        /// </summary>
        private int IA_RANDOMIZE_LIMIT = 40;

        private int difficulty_level = 0;//0 a 8
        /// <summary>
        /// Number of eligible Update calls between decision attempts; replaced in the constructor
        /// by the entry for difficulty_level.
        /// </summary>
        private int IA_MISS_FRAMES = 37;
        /// <summary>
        /// Counts eligible Update calls since the last attempt.
        /// </summary>
        private int current_missedFrames = 0;


        /// <summary>
        /// Time since the last unit (not upgrade) was queued, in the same units as elapsedTime;
        /// compared with MAX_TIME_WITHOUT to trigger ForceGenUnit.
        /// </summary>
        private float last_unit_time = 0;
        private float MAX_TIME_WITHOUT = 5000;

        //velocity
        private int[] MISS_FRAMES_DIFFICULTY = new int[] { 37, 37, 37, 37, 31, 31, 27, 23, 17, 17, 17, 17, };

        /// <summary>
        /// The building at index 3 of building_list; its Level gates tower actions at popularity
        /// level 1.
        /// </summary>
        private Building castle;


        /// <summary>
        /// Reads the active profile once, so difficulty and pacing are fixed for the life of this
        /// instance; building_list must have at least four entries.
        /// </summary>
        public WaveFactoryAI(MoneyTime _moneyTime, ConstructionQueue[] queue_list, Building[] building_list)
        {
            //calcul del nivel de dificultad
            int complete = Game.profile[Game.active_profile].TotalCompleted;

            // Example: difficulty value 1 with 50 completed gives 1*2 + 1 + 0 = 3, and with 70
            // completed gives 4. The result indexes both MISS_FRAMES_DIFFICULTY and levels.
            difficulty_level = (int)(Game.profile[Game.active_profile].difficulty) * 2 + (complete > 33 ? 1 : 0) + (complete > 66 ? 1 : 0);

            this.moneyTime = _moneyTime;
            this.queues = queue_list;
            this.buildings = building_list;
            // Keeps PopularityLevel in step with MoneyTime; the handler holds a reference to this
            // instance.
            moneyTime.OnPupularityLevelChanged += delegate(int level)
            {
                PopularityLevel = level;
            };
            this.castle = this.buildings[3];

            // Example: difficulty_level 3 gives 37 calls between attempts, 4 gives 31, 6 gives 27,
            // 8 gives 17.
            IA_MISS_FRAMES = MISS_FRAMES_DIFFICULTY[difficulty_level];


        }

        /// <summary>
        /// Per-frame entry point. While paused, neither last_unit_time nor the attempt counter
        /// advances.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (!Game.options.paused)
            {
                if (elapsedTime > 1000)//lag
                    return;

                last_unit_time += elapsedTime;

                // A purchase is forced only when the timer has passed the limit and fewer than two
                // units are counted; with two or more units the timer keeps growing and normal
                // attempts continue.
                if (last_unit_time > MAX_TIME_WITHOUT && moneyTime.Units < 2)
                {
                    ForceGenUnit();
                    // The normal attempt is skipped on the frame ForceGenUnit runs.
                    return;
                }

                // Example: with IA_MISS_FRAMES 37, an attempt happens on every 37th call that
                // reaches this point.
                current_missedFrames++;
                if (current_missedFrames >= IA_MISS_FRAMES)
                {
                    // Reset before the attempt, so an attempt that ends early still waits a full
                    // period before the next one.
                    current_missedFrames = 0;



                    // Elección del tipo de unidad a generar
                    Game.OperaUnitType type = Game.OperaUnitType.None;

                    //    Seleccion del edificio
                    int selectBuilding = random.Next(buildings.Length);
                    // Roll in 0..39 picks a column of the difficulty's levels row, independently
                    // of the building roll.
                    int rselection = random.Next(IA_RANDOMIZE_LIMIT);

                    Building node = buildings[selectBuilding];
                    // Uses the same index as the building, so queues must be at least as long as
                    // buildings.
                    ConstructionQueue queue = queues[selectBuilding];

                    Game.Profile active_player = Game.profile[Game.active_profile];

                    // Because && binds tighter than ||, this skips a null or neutral building, or
                    // one whose Opera matches the player's opera while its Alternative is 0.
                    if (node == null ||
                        node.BuildingType == Game.BuildingType.Neutral ||
                        node.Opera == active_player.opera &&
                        node.Alternative == 0)
                    {
                        return;
                    }


                    //    obtención del tipo de unidad de segun el edificio
                    type = levels[difficulty_level][rselection];
                    // None columns turn the attempt into a no-op; lower difficulty rows hold more
                    // of them.
                    if (type == Game.OperaUnitType.None)
                        return;

                    //    Mira si tiene el dinero suficiente
                    Game.UnitStat stat = Game.unitStats[(int)node.Opera, (int)type];

                    // Cost comes from the table indexed by the building's Opera and the chosen
                    // type. Money is checked before any block check but deducted only after
                    // Construct succeeds.
                    if (moneyTime.Money < stat.Cost)
                    {
                        return;
                    }
                    // Enviar a la cola
                    switch (type)
                    {
                        // Unit orders also need spare unit capacity. On success they deduct the
                        // cost, count a unit and restart the forced-generation timer.
                        case Game.OperaUnitType.Infantry:
                        case Game.OperaUnitType.Archer:
                        case Game.OperaUnitType.Cavalry:
                        case Game.OperaUnitType.Siege:
                            // Conditions short-circuit left to right, so Construct is called only
                            // after the block and capacity checks pass.
                            if (this.CheckUnblocked(type, node) && (moneyTime.Units < moneyTime.MaxUnits) && queue.Construct(type))
                            {
                                moneyTime.Money -= stat.Cost;
                                moneyTime.Units++;

                                last_unit_time = 0;
                            }
                            break;

                        // Upgrades are never queued twice in the same queue, and they change
                        // neither Units nor last_unit_time.
                        case Game.OperaUnitType.UpgradeCastle1:
                        case Game.OperaUnitType.UpgradeCastle2:
                        case Game.OperaUnitType.UpgradeTower1:
                        case Game.OperaUnitType.UpgradeTower2:
                            if (this.CheckUnblocked(type, node) && !queue.Contains(type) && queue.Construct(type))
                            {
                                moneyTime.Money -= stat.Cost;
                            }
                            break;
                        // For Castle0 and any other type, only the block check and Construct gate
                        // the purchase.
                        case Game.OperaUnitType.Castle0:
                        default:
                            if (this.CheckUnblocked(type, node) && queue.Construct(type))
                            {
                                moneyTime.Money -= stat.Cost;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Tries random buildings until a unit is queued, which resets last_unit_time and ends the
        /// loop, or until Construct refuses an order, which returns. Update calls this only after
        /// last_unit_time exceeds the limit, so the body runs at least once.
        /// </summary>
        private void ForceGenUnit()
        {
            while (last_unit_time >= MAX_TIME_WITHOUT)
            {
                int selectBuilding = random.Next(buildings.Length);
                Building node = buildings[selectBuilding];
                ConstructionQueue queue = queues[selectBuilding];
                // Type is an enum cast from 0–3 rather than an entry from levels, so difficulty
                // does not shape the forced choice.
                Game.OperaUnitType type = (Game.OperaUnitType)random.Next(4);

                Game.Profile active_player = Game.profile[Game.active_profile];

                // Same skip rule as in Update.
                if ((node == null) ||
                    (node.BuildingType == Game.BuildingType.Neutral) ||
                    (node.Opera == active_player.opera) &&
                    (node.Alternative == 0) )
                {

                    // Draws another building and type on the next pass.
                    continue;
                }
                else if (CheckUnblocked(type, node) && moneyTime.Units < moneyTime.MaxUnits)
                {
                    // Unlike Update, Money is not compared with the cost before the order is
                    // placed.
                    bool queued = queue.Construct(type);
                    // A refused order leaves the timer unchanged, so Update calls this again on
                    // the next frame while Units stays below 2.
                    if (!queued)
                        return;

                    Game.UnitStat stat = Game.unitStats[(int)node.Opera, (int)type];

                    moneyTime.Money -= stat.Cost;
                    moneyTime.Units++;
                    // Resetting the timer is what ends the while loop.
                    last_unit_time = 0;
                }
            }
        }

        /// <summary>
        /// Returns true only when the popularity level, building type, building level and castle
        /// level allow the given type; every other path ends at the final false.
        /// </summary>
        private bool CheckUnblocked(Game.OperaUnitType unit, Building building)
        {

            //nivell maxim populartiy 
            if (PopularityLevel == 2)
            {

                //bloqueig d'unitats segons el building
                if (building.BuildingType == Game.BuildingType.Castle &&
                    (unit != Game.OperaUnitType.UpgradeTower1) && (unit != Game.OperaUnitType.UpgradeTower2))
                {

                    // Popularity 2, castle: level 2 allows everything except castle upgrades.
                    // Level 1 blocks Siege and UpgradeCastle1, and level 0 blocks Cavalry, Siege
                    // and UpgradeCastle2. Tower upgrades, or any other castle level, return false.
                    if ((building.Level == 2) &&
                        (unit != Game.OperaUnitType.UpgradeCastle1) && (unit != Game.OperaUnitType.UpgradeCastle2))
                        return true;

                    else if ((building.Level == 1) &&
                        (unit != Game.OperaUnitType.Siege) && (unit != Game.OperaUnitType.UpgradeCastle1) )
                        return true;

                    else if ((building.Level == 0) &&
                        (unit != Game.OperaUnitType.Cavalry) && (unit != Game.OperaUnitType.Siege) && (unit != Game.OperaUnitType.UpgradeCastle2))
                        return true;

                    
                }
                else if (building.BuildingType == Game.BuildingType.Tower &&
                    (unit != Game.OperaUnitType.UpgradeCastle1) && (unit != Game.OperaUnitType.UpgradeCastle2))
                {
                    // Popularity 2, tower (castle upgrades excluded): level 0 or 1 blocks Cavalry,
                    // Archer and Infantry, and higher levels block Cavalry and Siege.
                    if ((building.Level <= 1) &&
                        (unit != Game.OperaUnitType.Cavalry) && (unit != Game.OperaUnitType.Archer) && (unit != Game.OperaUnitType.Infantry))
                        return true;

                    else if ((building.Level > 1) &&
                        (unit != Game.OperaUnitType.Cavalry) && (unit != Game.OperaUnitType.Siege))
                        return true;
                }


            }
            else if (PopularityLevel == 1)
            {
                // Popularity 1 blocks UpgradeCastle2 and Siege on every building.
                if (unit == Game.OperaUnitType.UpgradeCastle2 || unit == Game.OperaUnitType.Siege)
                    return false;


                if (building.BuildingType == Game.BuildingType.Castle &&
                    (unit != Game.OperaUnitType.UpgradeTower1) && (unit != Game.OperaUnitType.UpgradeTower2))
                {

                    // A level-1 castle blocks UpgradeCastle1 and a level-0 castle blocks Cavalry;
                    // a castle at any other level returns false here.
                    if ((building.Level == 1) &&
                        (unit != Game.OperaUnitType.UpgradeCastle1))
                        return true;

                    else if ((building.Level == 0) &&
                        (unit != Game.OperaUnitType.Cavalry))
                        return true;


                }
                else if (building.BuildingType == Game.BuildingType.Tower &&
                    (unit != Game.OperaUnitType.UpgradeCastle1) && (unit != Game.OperaUnitType.UpgradeCastle2) && (unit != Game.OperaUnitType.Cavalry))
                {
                    // A level-1 tower excludes Archer and Infantry and also needs the castle at
                    // level 1 or more. A level-2 tower allows UpgradeTower2 only once the castle
                    // reaches level 2. Example: tower level 2, castle level 1: UpgradeTower1
                    // passes and UpgradeTower2 fails.
                    if ((building.Level == 1) &&
                        (unit != Game.OperaUnitType.Archer) && (unit != Game.OperaUnitType.Infantry) && (castle.Level >= 1))
                        return true;

                    else if ((building.Level == 2) &&
                        (unit != Game.OperaUnitType.UpgradeTower2 || castle.Level >= 2))
                        return true;
                }


            }
            else if (PopularityLevel == 0)//baja
            {
                
                // At popularity 0, towers never order anything.
                if (building.BuildingType == Game.BuildingType.Tower)
                    return false;

                // On any other building, a type outside this list passes, so Infantry, Archer and
                // Castle0 are allowed.
                if ( 
                    unit == Game.OperaUnitType.UpgradeTower1 || unit == Game.OperaUnitType.UpgradeTower2 ||
                    unit == Game.OperaUnitType.UpgradeCastle1 || unit == Game.OperaUnitType.UpgradeCastle2 ||
                    unit == Game.OperaUnitType.Cavalry || unit == Game.OperaUnitType.Siege)
                    return false;

                return true;

            }

            // Also reached for popularity values other than 0, 1 and 2.
            return false;

        }

        





        /// <summary>
        /// Runs once before the class is first used, building the shared table and generator.
        /// </summary>
        static WaveFactoryAI()
        {
            // One row per difficulty level, each indexed by the random roll in Update; None
            // entries yield no action.
            levels = new Game.OperaUnitType[][]
            {
                new Game.OperaUnitType[] 
                { 
                    Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.None,
                    Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None,

                    Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None,
                    Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.None,

                    Game.OperaUnitType.None, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry,
                    Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeTower1,

                    Game.OperaUnitType.None, Game.OperaUnitType.Cavalry, Game.OperaUnitType.None, Game.OperaUnitType.Cavalry, Game.OperaUnitType.None,
                    Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None 
                },
                new Game.OperaUnitType[] 
                { 
                    Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.None,
                    Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeCastle1,

                    Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.None,
                    Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.None,

                    Game.OperaUnitType.None, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry,
                    Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeTower1,

                    Game.OperaUnitType.None, Game.OperaUnitType.Cavalry, Game.OperaUnitType.None, Game.OperaUnitType.Cavalry, Game.OperaUnitType.None,
                    Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.None, Game.OperaUnitType.None 
                },
                new Game.OperaUnitType[] 
                { 
                    Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.Archer, Game.OperaUnitType.None,
                    Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.UpgradeCastle2, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, 
                    Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.Archer, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.None,

                    Game.OperaUnitType.None, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry,
                    Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeTower2,

                    Game.OperaUnitType.None, Game.OperaUnitType.Cavalry, Game.OperaUnitType.None, Game.OperaUnitType.Cavalry, Game.OperaUnitType.None,
                    Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Siege, Game.OperaUnitType.Siege 
                },
                new Game.OperaUnitType[] 
                { 
                    Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer,
                    Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.UpgradeCastle2, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower2, 
                    Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Archer, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.None,

                    Game.OperaUnitType.None, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry,
                    Game.OperaUnitType.None, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.None, Game.OperaUnitType.UpgradeTower2,

                    Game.OperaUnitType.None, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Siege,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Siege, Game.OperaUnitType.Siege 
                },
                new Game.OperaUnitType[] 
                { 
                    Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.UpgradeCastle2, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower2, 
                    Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry,
                    Game.OperaUnitType.Siege, Game.OperaUnitType.Cavalry, Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Siege, Game.OperaUnitType.UpgradeTower2,

                    Game.OperaUnitType.Siege, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Siege,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Siege, Game.OperaUnitType.Siege 
                },
                new Game.OperaUnitType[] 
                { 
                    Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.UpgradeCastle2, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower2, 
                    Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry,
                    Game.OperaUnitType.Siege, Game.OperaUnitType.Cavalry, Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Siege, Game.OperaUnitType.UpgradeTower2,

                    Game.OperaUnitType.Siege, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Siege,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Siege, Game.OperaUnitType.Siege 
                },
                new Game.OperaUnitType[] 
                { 
                    Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.UpgradeCastle2, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower2, 
                    Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry,
                    Game.OperaUnitType.Siege, Game.OperaUnitType.Cavalry, Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Siege, Game.OperaUnitType.UpgradeTower2,

                    Game.OperaUnitType.Siege, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Siege,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Siege, Game.OperaUnitType.Siege 
                },
                new Game.OperaUnitType[] 
                { 
                    Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.UpgradeCastle2, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower2, 
                    Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry,
                    Game.OperaUnitType.Siege, Game.OperaUnitType.Cavalry, Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Siege, Game.OperaUnitType.UpgradeTower2,

                    Game.OperaUnitType.Siege, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Siege,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Siege, Game.OperaUnitType.Siege 
                },
                new Game.OperaUnitType[] 
                { 
                    Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.UpgradeCastle2, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower1, Game.OperaUnitType.UpgradeTower2, 
                    Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.UpgradeCastle1, Game.OperaUnitType.UpgradeCastle2,

                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Infantry, Game.OperaUnitType.Infantry,
                    Game.OperaUnitType.Siege, Game.OperaUnitType.Cavalry, Game.OperaUnitType.UpgradeTower2, Game.OperaUnitType.Siege, Game.OperaUnitType.UpgradeTower2,

                    Game.OperaUnitType.Siege, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Cavalry, Game.OperaUnitType.Siege,
                    Game.OperaUnitType.Cavalry, Game.OperaUnitType.Archer, Game.OperaUnitType.Archer, Game.OperaUnitType.Siege, Game.OperaUnitType.Siege
                }
            };

            // Created after the table with the parameterless constructor and shared by every
            // instance.
            random = new Random();
        }

    }
}
