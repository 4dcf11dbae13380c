/*
 * Spawns enemy units from a castle in endless survival waves. GenRemainUnits fills a queue with
 * random opera and unit picks, and Update releases them one at a time as time passes.
 * OnUnitDestroyed starts the next wave once no spawned unit is alive and the queue is empty. The
 * wave size grows by raising the count to the power 1.35. On waves divisible by 7 the count is cut
 * and the difficulty rises.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace MELTAZO
{
    public class SurvivalFactoryAI
    {
        private class UnitWave
        {
            public Game.UnitStat stat;
            public Game.OperaType opera;
            public Game.OperaUnitType unit;
            public int alternative;
        }

        public ActionEvent waveChanged;
        public UnitEvent unitCreated;

        Ground ground;
        Building castle;

        GameBaseScene scene;

        float time_elapsed = 0f;
        Queue<UnitWave> units = new Queue<UnitWave>();


        int unitCount = 0;

        float UNIT_INCREASE_EXP = 1.35f;
        float unit_wave_count = 3;
        int unit_wave_remain = 3;
        int wave = 1;

        int CAVALRY_WAVE = 4;
        int SIEGE_WAVE = 7;

        System.Random random = new Random();

        public SurvivalFactoryAI(MenuBase container,Building castle)
        {
            // The container must be a GameBaseScene, or this cast throws. The castle's parent is
            // expected to be a Ground; otherwise ground is null.
            scene = (GameBaseScene)container;
            this.castle = castle;
            ground = this.castle.Parent as Ground;


            GenRemainUnits();
        }


        public void Update(float elapsedTime)
        {
            // Spawns when units are queued, fewer than 9 are alive and the timer has reached half
            // the next unit's TimeCost. For example, a TimeCost of 4 spawns once 2 has
            // accumulated. The timer only advances on frames that do not spawn.
            if (units.Count > 0 && unitCount < 9 && units.Peek().stat.TimeCost * 0.50f <= time_elapsed) DispatchUnit();
            else time_elapsed += elapsedTime;
        }

        private void DispatchUnit()
        {
            UnitWave uw = units.Dequeue();
            UnitAI new_unit = UnitAI.Create(scene, uw.opera, uw.unit, uw.alternative, 1.5f);

            new_unit.OnDead += OnUnitDestroyed;
            
            // The ground resets the unit's position first, then X is set to the castle's X so the
            // unit appears from it.
            ground.ResetPosition(new_unit);
            new_unit.X = castle.X;

            ground.AddGameWidget(new_unit, true);

            if (unitCreated != null) unitCreated.Invoke(new_unit);

            time_elapsed = 0f;
            unitCount++;

            unit_wave_remain--;
            // Generation stops once the queue passes 32 entries. A wave larger than that is topped
            // up here whenever the queue drains while units are still owed.
            if (units.Count == 0 && unit_wave_remain > 0) GenRemainUnits();

        }

        /// <summary>
        /// Draws unit_wave_remain picks. A rejected pick decrements i so that slot is drawn again.
        /// Rejected picks are the active profile's own opera, siege units before wave 7 and cavalry
        /// before wave 4. Any exception ends generation quietly, keeping whatever was already
        /// queued.
        /// </summary>
        private void GenRemainUnits()
        {
            try
            {
                for (int i = 0; i < unit_wave_remain; i++)
                {
                    // The upper bounds of Next are exclusive, so opera ranges from 0 to 3 and unit
                    // from 0 to 2.
                    int opera = random.Next(0, 4);
                    int unit = random.Next(0, 3);

                    UnitWave uw = new UnitWave();
                    uw.unit = (Game.OperaUnitType)unit;
                    uw.opera = (Game.OperaType)opera;
                    uw.stat = Game.unitStats[opera,unit];
                    uw.alternative = 0;


                    if (uw.opera == Game.profile[Game.active_profile].opera) { i--; }
                    else if (uw.unit == Game.OperaUnitType.Siege && wave < SIEGE_WAVE)
                    {
                        i--;
                    }
                    else if (uw.unit == Game.OperaUnitType.Cavalry && wave < CAVALRY_WAVE)
                    {
                        i--;
                    }
                    else
                    {
                        if (units.Count > 32)
                        {
                            break;
                        }
                        units.Enqueue(uw);
                    }
                    
                }
            }
            catch (Exception) { }
        }

        private void NextWave()
        {

            // The count keeps its fraction between waves. Example: 3 raised to 1.35 is about 4.41,
            // so wave 2 queues 4 units and the next power starts from 4.41.
            unit_wave_count = FMath.Pow(unit_wave_count, UNIT_INCREASE_EXP);
            wave++;

            Game.Profile prof = Game.profile[Game.active_profile];

            // The difficulty rises by one step per qualifying wave, stopping at Insane. The count
            // is also multiplied by 0.3, which shrinks that wave before later waves grow again.
            if(wave%7 == 0 && prof.difficulty != Game.Difficulty.Insane)
            {
                prof.difficulty++;
                unit_wave_count *= 0.3f;/* challenge count */
            }

            unit_wave_remain = (int)FMath.Floor(unit_wave_count);
            GenRemainUnits();

            if (waveChanged != null) {
                waveChanged.Invoke();
            }

        }

        /// <summary>
        /// Clamps the count at zero. The next wave begins only when nothing is alive and nothing is
        /// queued.
        /// </summary>
        private void OnUnitDestroyed(UnitsAnimations ua)
        {
            unitCount--;
            if (unitCount < 0) unitCount = 0;

            if (unitCount == 0 && units.Count == 0) NextWave();

        }

    }
}
