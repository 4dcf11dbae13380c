/*
 * Saves the running match to a text file for each profile and rebuilds the match from it. Save
 * joins six sections, each ended by ':': ground scroll, units, buildings, construction queues, two
 * resource records and two profession rotations. Each section holds records ended by '/', and each
 * record holds comma-separated fields. Load splits the file on ':' and hands each section to the
 * matching Set method. All state lives in static fields, which must point at the live scene
 * objects before either call. Save and Load swallow their exceptions, so a bad file can leave the
 * match only partly restored.
 */
using System;
using System.IO;
using System.Globalization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;


namespace MELTAZO
{
    /// <summary>
    /// Holds only static state, so every caller shares the same fields and one match is saved or
    /// loaded at a time.
    /// </summary>
    public class SaveSceneData
    {
        //Variables to save
        public static GameBaseScene scene = null;
        public static City city;
        public static Ground ground;
        /// <summary>
        /// Scale passed to UnitAI.Create for every unit that SetUnits rebuilds.
        /// </summary>
        public static float scale_xy = 1.5f;

        /// <summary>
        /// Slot arrays: Save writes one record per slot of Units and Buildings, and an empty record
        /// for a null slot.
        /// </summary>
        public static UnitAI[] Units;
        public static Building[] Buildings;
        public static MoneyTime enemyResource;
        public static MoneyTime alliedResource;
        public static TimingProfession enemyProfession;
        public static TimingProfession alliedProfession;

        /// <summary>
        /// Save writes records only for non-null queues, and SetQueues fills non-null queues in the
        /// same order. The null pattern of this array must therefore match between save and load.
        /// </summary>
        public static ConstructionQueue[] queues;

        /// <summary>
        /// Returns the ground's scroll X followed by the section terminator, e.g. "240.5:".
        /// </summary>
        private static string GetGroundPosition()
        {
            string SaveBytes = "";
            // Floats use the invariant culture, so the decimal mark is always '.' and cannot clash
            // with the ',' field separator.
            SaveBytes += ground.X.ToString(CultureInfo.InvariantCulture);
            SaveBytes += ":";
            return SaveBytes;
        }
        private static string GetUnitsBytes()
        {
            string SaveBytes = "";
            // Every slot ends with '/', even a null one, which leaves an empty record. For
            // example, a unit at (12.5, 40) with opera 1, type 2, alternative 0 and life 100 gives
            // "12.5,40,1,2,0,100/".
            for (int i = 0; i < Units.Length; ++i)
            {
                UnitAI unit = Units[i];
                if (unit != null)
                {
                    SaveBytes += unit.X.ToString(CultureInfo.InvariantCulture) + ",";
                    SaveBytes += unit.Y.ToString(CultureInfo.InvariantCulture) + ",";
                    SaveBytes += (int)unit.OperaType + ",";
                    SaveBytes += (int)unit.UnitType + ",";
                    SaveBytes += unit.Alternative + ",";
                    SaveBytes += unit.Life;
                }
                SaveBytes += "/";
            }
            SaveBytes += ":";
            return SaveBytes;
        }
        private static string GetBuildingsBytes()
        {
            string SaveBytes = "";
            for (int i = 0; i < Buildings.Length; ++i)
            {
                Building building = Buildings[i];
                if (building != null)
                {
                    SaveBytes += building.X.ToString(CultureInfo.InvariantCulture) + ",";
                    SaveBytes += building.Y.ToString(CultureInfo.InvariantCulture) + ",";
                    SaveBytes += building.Life + ",";
                    SaveBytes += building.Level + ",";
                    SaveBytes += (int)building.Opera + ",";
                    SaveBytes += building.Alternative;
                }
                SaveBytes += "/";
            }
            SaveBytes += ":";
            return SaveBytes;
        }
        /// <summary>
        /// Unlike units and buildings, a null queue writes nothing. A record is the queue's current
        /// time followed by its queued unit types, e.g. "3.5,2,2,0/", or just "3.5/" for an empty
        /// queue.
        /// </summary>
        private static string GetQueuesBytes()
        {
            string SaveBytes = "";
            for (int i = 0; i < queues.Length; ++i)
            {
                ConstructionQueue queue = queues[i];
                if (queue != null)
                {
                    SaveBytes += queue.CurrentTime.ToString(CultureInfo.InvariantCulture);
                    for (int j = 0; j < queue.QueueList.Length; j++)
                    {
                        SaveBytes += "," + (int)queue.QueueList[j];
                    }
                    SaveBytes += "/";
                }
            }
            SaveBytes += ":";
            return SaveBytes;
        }
        /// <summary>
        /// Writes the allied record and then the enemy record. Each has five fields in the order
        /// SetResources reads them: time, money, points, popularity, units.
        /// </summary>
        private static string GetResourceBytes()
        {
            string SaveBytes = "";

            SaveBytes += alliedResource.CurrentTime.ToString(CultureInfo.InvariantCulture) + ",";
            SaveBytes += alliedResource.Money + ",";
            SaveBytes += alliedResource.Points + ",";
            SaveBytes += alliedResource.Popularity + ",";
            SaveBytes += alliedResource.Units + "/";

            SaveBytes += enemyResource.CurrentTime.ToString(CultureInfo.InvariantCulture) + ",";
            SaveBytes += enemyResource.Money + ",";
            SaveBytes += enemyResource.Points + ",";
            SaveBytes += enemyResource.Popularity + ",";
            SaveBytes += enemyResource.Units + "/:";

            return SaveBytes;
        }
        /// <summary>
        /// Writes the allied rotation and then the enemy rotation as two records.
        /// </summary>
        private static string GetTimings()
        {
            string SaveBytes = "";

            SaveBytes += alliedProfession.CurrentRotation.ToString(CultureInfo.InvariantCulture) + "/";
            SaveBytes += enemyProfession.CurrentRotation.ToString(CultureInfo.InvariantCulture) + "/:" ;

            return SaveBytes;
        }

        /// <summary>
        /// Each Get method appends its own ':' terminator, so the joined string always ends with
        /// ':'.
        /// </summary>
        public static void Save()
        {
            string result = "";

            string GroundData = GetGroundPosition();
            string UnitsData = GetUnitsBytes();
            string BuildingData = GetBuildingsBytes();
			string QueueData = GetQueuesBytes();
            string ResourceData = GetResourceBytes();
            string TimesData = GetTimings();

            // This section order must match the sections[0] to sections[5] indices in Load.
            result = GroundData + UnitsData + BuildingData + QueueData + ResourceData + TimesData;
			
            try
            {
                // A StreamWriter opened on a path replaces any existing file for the active
                // profile.
                StreamWriter writer = new StreamWriter("/Documents/ng_profile" + Game.active_profile + ".dat");
                writer.Write(result);
                writer.Flush();
                writer.Close();
                writer.Dispose();
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Does nothing when the active profile has no file.
        /// </summary>
        public static void Load()
        {
            try
            {
                String path = "/Documents/ng_profile" + Game.active_profile + ".dat";

                if (File.Exists(path))
                {
                    StreamReader reader = new StreamReader(path);
                    string data = reader.ReadToEnd();
                    reader.Close();
                    reader.Dispose();

                    // The trailing ':' makes the split yield one extra empty element after
                    // sections[5], which is not read.
                    string[] sections = data.Split(':');
                    // Sections are applied in file order. If one throws, the earlier ones stay
                    // applied and the rest are skipped by the catch.
                    SetGround(sections[0]);
                    SetUnits(sections[1]);
                    SetBuildings(sections[2]);
					SetQueues(sections[3]);
					SetResources(sections[4]);
					SetTimes (sections[5]);
                }
            }
            catch (System.Exception) { }
            
        }

        //Setters!'
        public static void SetGround(string data)
        {
            ground.X = float.Parse(data, CultureInfo.InvariantCulture);
            //Reset Layers
            for (int i = 0; i < ground.layers.Length; i++)
            {
                // Each parallax layer moves by a share of the scroll that grows with its index.
                // With 4 layers and X = 100, layer 0 stays at 0, layer 1 goes to -25 and layer 3
                // to -75.
                float increment = (1f / ground.layers.Length) * i;
                ground.layers[i].X = -ground.X * increment;
            }
        }

        public static void SetBuildings(string data)
        {
            // RemoveEmptyEntries drops the empty records that Save wrote for null slots.
            string[] buildingData = data.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            int current = 0;
            // Records go to the non-null buildings in array order. A null slot advances current
            // but decrements i, so the same record is tried again on the next slot. This relies on
            // the array having the same null slots as when it was saved.
            for (int i = 0; i < buildingData.Length; i++)
            {
                Building building = Buildings[current];
                current++;
                if (building == null)
                {
                    i--;
                    continue;
                }
                else
                {
                    string[] fields = buildingData[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    float X = float.Parse(fields[0], CultureInfo.InvariantCulture);
                    float Y = float.Parse(fields[1], CultureInfo.InvariantCulture);
                    int Life = int.Parse(fields[2]);
                    int Level = int.Parse(fields[3]);
                    Game.OperaType type = (Game.OperaType)int.Parse(fields[4]);
                    // Castles skip the sixth field and are not conquered here. Other buildings
                    // whose saved owner is not None are conquered before Opera, Level and Life are
                    // overwritten with the saved values.
                    if (!(building.BuildingType == Game.BuildingType.Castle))
                    {
                        int Alternative = int.Parse(fields[5]); 
                        if(type != Game.OperaType.None)
                            building.Conquer(type, Alternative);
                    }
                    building.Opera = type;
                    building.Level = Level;
                    // The saved life is set as it is: TakeDamage would scale it by the weather.
                    building.Life = Life;

                    ground.ResetPosition(building);

                    building.SetPosition(X, Y);
                }
            }
        }
        /// <summary>
        /// Unlike SetBuildings, this creates new units and stores the k-th record in Units[k].
        /// Units saved from scattered slots are therefore packed into consecutive slots from 0.
        /// </summary>
        public static void SetUnits(string data)
        {
            string[] unitData = data.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < unitData.Length; i++)
            {
                string[] fields = unitData[i].Split(',');
                float X = float.Parse(fields[0], CultureInfo.InvariantCulture);
                float Y = float.Parse(fields[1], CultureInfo.InvariantCulture);
                int OperaType = int.Parse(fields[2]);
                int UnitType = int.Parse(fields[3]);
                int Alternative = int.Parse(fields[4]);
                int Life = int.Parse(fields[5]);
                UnitAI unit = UnitAI.Create(scene, (Game.OperaType)OperaType, (Game.OperaUnitType)UnitType, Alternative, SaveSceneData.scale_xy);
                unit.SetPosition(X, Y);
                unit.Life = Life;
                // The three handlers come from the static scene field, which must be set before
                // Load runs.
                unit.OnEndOfOpera += new UnitEvent(scene.OnEndReached);
                unit.OnDead += new UnitEvent(scene.UnitDead);
                unit.OnSelected += new UnitEvent(scene.PerformUnitSelection);
                Units[i] = unit;

                ground.AddGameWidget(unit, false);
            }
        }

        /// <summary>
        /// Uses the same null-skipping walk as SetBuildings.
        /// </summary>
        public static void SetQueues(string data)
        {
            string[] queueData = data.Split (new char[]{ '/' }, StringSplitOptions.RemoveEmptyEntries);
            int current = 0;

            for (int i = 0; i < queueData.Length; i++)
            {
                ConstructionQueue queue = queues[current];
                if(queue == null)
                {
                    i--;
                    current++;
                    continue;
                }
                current++;
                string[] fields = queueData[i].Split(',');
                // Field 0 is the time; fields 1 and up are unit types, queued again in their saved
                // order.
                for(int j = 1; j < fields.Length; j++)
                    queue.Construct((Game.OperaUnitType)int.Parse(fields[j]));
                // CurrentTime is assigned after the Construct calls, so the saved value is the one
                // left on the queue.
                queue.CurrentTime = float.Parse(fields[0], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// records[0] is the allied record and records[1] the enemy one, each with five fields in
        /// GetResourceBytes order.
        /// </summary>
        public static void SetResources(string data)
        {
            string[] records = data.Split (new char[]{ '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] allied = records [0].Split(','), enemy = records [1].Split(',');

            alliedResource.CurrentTime = float.Parse(allied [0], CultureInfo.InvariantCulture);
            alliedResource.Money = int.Parse(allied [1]);
            alliedResource.Points = int.Parse(allied [2]);
            alliedResource.Popularity = int.Parse(allied [3]);
            alliedResource.Units = int.Parse(allied [4]);

            enemyResource.CurrentTime = float.Parse(enemy [0], CultureInfo.InvariantCulture);
            enemyResource.Money = int.Parse(enemy [1]);
            enemyResource.Points = int.Parse(enemy [2]);
            enemyResource.Popularity = int.Parse(enemy [3]);
            enemyResource.Units = int.Parse(enemy [4]);   
        }

        public static void SetTimes(string data)
        {
            string[] ProfessionData = data.Split(new char[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
            alliedProfession.CurrentRotation = float.Parse(ProfessionData [0], CultureInfo.InvariantCulture);
            enemyProfession.CurrentRotation = float.Parse(ProfessionData [1], CultureInfo.InvariantCulture);
        }
		
		/// <summary>
		/// Removes the active profile's save file if it exists. Unlike in Save and Load, an I/O
		/// error here is not caught.
		/// </summary>
		public static void Delete()
		{
			string path = "/Documents/ng_profile" + Game.active_profile + ".dat";
			if(File.Exists(path))
				File.Delete (path);
		}
    }

}
