using System;
using System.IO;
using System.Globalization;
using Sce.PlayStation.HighLevel.UI;


namespace MELTAZO
{
    /// <summary>
    /// Game state shared by every scene (language, fonts, the three profiles and the options) and
    /// the tables that tune armies, cities and battles.
    /// </summary>
    public partial class Game
    {
        public static Localization localization = null;
        public static Resources resource = null;
        public static Profile[] profile = null;
        public static int active_profile = 0;
        public static GameOptions options = new GameOptions();

        /// <summary>
        /// One plain-text file holds the options, the active profile and the three profiles; the
        /// battle in progress is kept apart by SaveSceneData.
        /// </summary>
        private const string profiles_file = "/Documents/profiles.dat";

        /// <summary>
        /// Rows follow OperaType and columns OperaUnitType. Columns 0-3 are the units; column 4
        /// holds the castle life at level 0, columns 5-8 the upgrades (cost, build time and the
        /// life the building gets at that level) and column 9 the repair.
        /// </summary>
        public static UnitStat[,] unitStats = new UnitStat[,] {
            {   // Butterfly
                new UnitStat(100, 8, 12, AttackType.Melee, false, 40, 2000f, 60f),
                new UnitStat(70, 6, 10, AttackType.Range, false, 50, 2500f, 55f),
                new UnitStat(150, 12, 18, AttackType.Melee, false, 70, 3000f, 60f),
                new UnitStat(200, 25, 35, AttackType.Range, false, 100, 4000f, 40f),
                new UnitStat(1000, 0, 0, AttackType.None, false, 0, 0f, 0f),
                new UnitStat(1500, 0, 0, AttackType.None, false, 150, 8000f, 0f),
                new UnitStat(2000, 0, 0, AttackType.None, false, 250, 12000f, 0f),
                new UnitStat(400, 0, 0, AttackType.None, false, 80, 6000f, 0f),
                new UnitStat(600, 0, 0, AttackType.None, false, 150, 9000f, 0f),
                new UnitStat(0, 0, 0, AttackType.None, false, 60, 5000f, 0f)
            },
            {   // Carmen: the siege unit fights hand to hand and hurts itself on every strike
                new UnitStat(100, 8, 12, AttackType.Melee, false, 40, 2000f, 60f),
                new UnitStat(70, 6, 10, AttackType.Range, false, 50, 2500f, 55f),
                new UnitStat(150, 12, 18, AttackType.Melee, false, 70, 3000f, 60f),
                new UnitStat(200, 25, 35, AttackType.Melee, true, 100, 4000f, 40f),
                new UnitStat(1000, 0, 0, AttackType.None, false, 0, 0f, 0f),
                new UnitStat(1500, 0, 0, AttackType.None, false, 150, 8000f, 0f),
                new UnitStat(2000, 0, 0, AttackType.None, false, 250, 12000f, 0f),
                new UnitStat(400, 0, 0, AttackType.None, false, 80, 6000f, 0f),
                new UnitStat(600, 0, 0, AttackType.None, false, 150, 9000f, 0f),
                new UnitStat(0, 0, 0, AttackType.None, false, 60, 5000f, 0f)
            },
            {   // Aida: same siege as Carmen
                new UnitStat(100, 8, 12, AttackType.Melee, false, 40, 2000f, 60f),
                new UnitStat(70, 6, 10, AttackType.Range, false, 50, 2500f, 55f),
                new UnitStat(150, 12, 18, AttackType.Melee, false, 70, 3000f, 60f),
                new UnitStat(200, 25, 35, AttackType.Melee, true, 100, 4000f, 40f),
                new UnitStat(1000, 0, 0, AttackType.None, false, 0, 0f, 0f),
                new UnitStat(1500, 0, 0, AttackType.None, false, 150, 8000f, 0f),
                new UnitStat(2000, 0, 0, AttackType.None, false, 250, 12000f, 0f),
                new UnitStat(400, 0, 0, AttackType.None, false, 80, 6000f, 0f),
                new UnitStat(600, 0, 0, AttackType.None, false, 150, 9000f, 0f),
                new UnitStat(0, 0, 0, AttackType.None, false, 60, 5000f, 0f)
            },
            {   // Valkyria
                new UnitStat(100, 8, 12, AttackType.Melee, false, 40, 2000f, 60f),
                new UnitStat(70, 6, 10, AttackType.Range, false, 50, 2500f, 55f),
                new UnitStat(150, 12, 18, AttackType.Melee, false, 70, 3000f, 60f),
                new UnitStat(200, 25, 35, AttackType.Range, false, 100, 4000f, 40f),
                new UnitStat(1000, 0, 0, AttackType.None, false, 0, 0f, 0f),
                new UnitStat(1500, 0, 0, AttackType.None, false, 150, 8000f, 0f),
                new UnitStat(2000, 0, 0, AttackType.None, false, 250, 12000f, 0f),
                new UnitStat(400, 0, 0, AttackType.None, false, 80, 6000f, 0f),
                new UnitStat(600, 0, 0, AttackType.None, false, 150, 9000f, 0f),
                new UnitStat(0, 0, 0, AttackType.None, false, 60, 5000f, 0f)
            },
            {   // Salome
                new UnitStat(100, 8, 12, AttackType.Melee, false, 40, 2000f, 60f),
                new UnitStat(70, 6, 10, AttackType.Range, false, 50, 2500f, 55f),
                new UnitStat(150, 12, 18, AttackType.Melee, false, 70, 3000f, 60f),
                new UnitStat(200, 25, 35, AttackType.Range, false, 100, 4000f, 40f),
                new UnitStat(1000, 0, 0, AttackType.None, false, 0, 0f, 0f),
                new UnitStat(1500, 0, 0, AttackType.None, false, 150, 8000f, 0f),
                new UnitStat(2000, 0, 0, AttackType.None, false, 250, 12000f, 0f),
                new UnitStat(400, 0, 0, AttackType.None, false, 80, 6000f, 0f),
                new UnitStat(600, 0, 0, AttackType.None, false, 150, 9000f, 0f),
                new UnitStat(0, 0, 0, AttackType.None, false, 60, 5000f, 0f)
            }
        };

        /// <summary>
        /// Five values per city in CityName order: starting money of both sides, time limit in
        /// minutes (0 = none; a Siege city is won when it runs out), WeatherType, enemy OperaType
        /// and GameType.
        /// </summary>
        public static int[] cities_info = new int[] {
            300, 0, 2, 3, 0,    // anchorage
            300, 0, 0, 1, 0,    // losangeles
            300, 0, 0, 2, 0,    // phoenix
            300, 0, 3, 0, 0,    // seattle
            350, 6, 1, 1, 1,    // houston
            400, 0, 1, 0, 0,    // charleston
            300, 6, 1, 0, 1,    // sanfrancisco
            300, 0, 0, 2, 0,    // honolulu
            300, 0, 0, 4, 0,    // lasvegas
            350, 0, 0, 2, 0,    // santafe
            350, 0, 2, 3, 0,    // bismark
            350, 15, 0, 1, 0,   // dallas
            400, 0, 1, 3, 0,    // detroit
            350, 6, 2, 3, 1,    // helena
            400, 8, 3, 1, 1,    // neworleans
            450, 20, 3, 0, 0,   // cambridge
            450, 8, 1, 2, 1,    // washington
            350, 0, 1, 4, 0,    // cheyenne
            350, 6, 0, 4, 1,    // dodgecity
            400, 15, 3, 2, 0,   // nashville
            500, 20, 1, 4, 0,   // newyork
            400, 0, 3, 1, 0     // miami
        };

        /// <summary>
        /// Seven CityName values per opera: the cities that grant Applause, Cabinetmaker,
        /// Electrician, Producer, Public and Sceneshifter, then the city the campaign starts on.
        /// New York grants nothing: it is the last city.
        /// </summary>
        public static int[] map_defs = new int[] {
            4, 9, 11, 19, 12, 16, 7,    // Butterfly starts in honolulu
            6, 8, 17, 18, 14, 5, 1,     // Carmen starts in losangeles
            9, 8, 11, 4, 19, 15, 2,     // Aida starts in phoenix
            3, 13, 10, 17, 12, 15, 0,   // Valkyria starts in anchorage
            2, 6, 18, 10, 21, 16, 8     // Salome starts in lasvegas
        };

        /// <summary>
        /// The backdrop every city shares. Layer 0 is the nearest and scrolls with the stage, the
        /// last one is the farthest; each layer is wide enough to cover its scroll range.
        /// </summary>
        private static BGResource[][] common_background = new BGResource[][] {
            new BGResource[] {
                new BGResource("/Application/Assets/images/backgrounds/common/fondo_ciudad.png", 16,
                    new float[] { 0, 192, 256, 192, 512, 192, 768, 192, 1024, 192, 1280, 192, 1536, 192, 1792, 192,
                                  2048, 192, 2304, 192, 2560, 192, 2816, 192, 3072, 192, 3328, 192, 3584, 192, 3840, 192 },
                    new float[] { 1, 1 })
            },
            new BGResource[] {
                new BGResource("/Application/Assets/images/backgrounds/common/fondo_montanas.png", 6,
                    new float[] { 0, 128, 512, 128, 1024, 128, 1536, 128, 2048, 128, 2560, 128 },
                    new float[] { 1, 1 })
            },
            new BGResource[] {
                new BGResource("/Application/Assets/images/backgrounds/common/fondo_cielo.png", 4,
                    new float[] { 0, 0, 512, 0, 1024, 0, 1536, 0 },
                    new float[] { 1, 1 }, BGResourceObject.Sky, BGResourceType.Day),
                new BGResource("/Application/Assets/images/backgrounds/common/fondo_cielo_noche.png", 4,
                    new float[] { 0, 0, 512, 0, 1024, 0, 1536, 0 },
                    new float[] { 1, 1 }, BGResourceObject.Sky, BGResourceType.Night)
            }
        };

        public static BGResource[][][] cities_resources = new BGResource[][][] {
            common_background,  // anchorage
            common_background,  // losangeles
            common_background,  // phoenix
            common_background,  // seattle
            common_background,  // houston
            common_background,  // charleston
            common_background,  // sanfrancisco
            common_background,  // honolulu
            common_background,  // lasvegas
            common_background,  // santafe
            common_background,  // bismark
            common_background,  // dallas
            common_background,  // detroit
            common_background,  // helena
            common_background,  // neworleans
            common_background,  // cambridge
            common_background,  // washington
            common_background,  // cheyenne
            common_background,  // dodgecity
            common_background,  // nashville
            common_background,  // newyork
            common_background   // miami
        };

        /// <summary>
        /// Neutral towers per city (at most 3) and where each stands, as a fraction of the stage
        /// width between the two castles.
        /// </summary>
        public static int[] TowerCount = new int[] {
            1, 1, 1, 2, 2, 3, 2, 1, 1, 2, 2, 2, 3, 2, 3, 3, 3, 2, 2, 3, 3, 3
        };
        public static float[][] TowerOffsets = new float[][] {
            new float[] { 0.5f },                   // anchorage
            new float[] { 0.5f },                   // losangeles
            new float[] { 0.5f },                   // phoenix
            new float[] { 0.35f, 0.65f },           // seattle
            new float[] { 0.35f, 0.65f },           // houston
            new float[] { 0.25f, 0.5f, 0.75f },     // charleston
            new float[] { 0.35f, 0.65f },           // sanfrancisco
            new float[] { 0.5f },                   // honolulu
            new float[] { 0.5f },                   // lasvegas
            new float[] { 0.35f, 0.65f },           // santafe
            new float[] { 0.35f, 0.65f },           // bismark
            new float[] { 0.35f, 0.65f },           // dallas
            new float[] { 0.25f, 0.5f, 0.75f },     // detroit
            new float[] { 0.35f, 0.65f },           // helena
            new float[] { 0.25f, 0.5f, 0.75f },     // neworleans
            new float[] { 0.25f, 0.5f, 0.75f },     // cambridge
            new float[] { 0.25f, 0.5f, 0.75f },     // washington
            new float[] { 0.35f, 0.65f },           // cheyenne
            new float[] { 0.35f, 0.65f },           // dodgecity
            new float[] { 0.25f, 0.5f, 0.75f },     // nashville
            new float[] { 0.25f, 0.5f, 0.75f },     // newyork
            new float[] { 0.25f, 0.5f, 0.75f }      // miami
        };

        /// <summary>
        /// Two colours per opera: its own, then the one its alternative (same opera as the player)
        /// shows on the minimap.
        /// </summary>
        public static UIColor[] OperaColor = new UIColor[] {
            new UIColor(1f, 0.4f, 0.7f, 1f), new UIColor(0.6f, 0.2f, 0.4f, 1f),      // Butterfly
            new UIColor(0.9f, 0.1f, 0.1f, 1f), new UIColor(0.5f, 0.05f, 0.05f, 1f),  // Carmen
            new UIColor(1f, 0.8f, 0.1f, 1f), new UIColor(0.6f, 0.45f, 0.05f, 1f),    // Aida
            new UIColor(0.2f, 0.4f, 1f, 1f), new UIColor(0.1f, 0.2f, 0.5f, 1f),      // Valkyria
            new UIColor(0.6f, 0.2f, 0.9f, 1f), new UIColor(0.3f, 0.1f, 0.45f, 1f)    // Salome
        };

        /// <summary>
        /// Popularity for levels 1 and 2. It grows by 4^towers a second, so level 1 comes after
        /// a minute without towers and level 2 about two and a half minutes later with one tower.
        /// </summary>
        public static int[] PopularityLevelChecks = new int[] { 60, 600 };

        /// <summary>
        /// Damage of every unit: Easy, Normal, Hard, Insane, then Hard and Insane again once all
        /// 22 cities are won.
        /// </summary>
        public static float[] DifficultyLevelMultiplier = new float[] { 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f };

        /// <summary>
        /// Rows follow OperaType; per WeatherType (Sunny, Cloudy, Snowy, Rainy) a pair of damage
        /// dealt to buildings and damage taken.
        /// </summary>
        public static float[,] operaWeatherMultiplier = new float[,] {
            { 1.0f, 1.0f,   1.0f, 1.0f,   0.9f, 1.1f,   1.1f, 0.9f },   // Butterfly
            { 1.1f, 0.9f,   1.0f, 1.0f,   0.9f, 1.1f,   1.0f, 1.0f },   // Carmen
            { 1.1f, 0.9f,   1.0f, 1.0f,   0.8f, 1.2f,   0.9f, 1.1f },   // Aida
            { 0.9f, 1.1f,   1.0f, 1.0f,   1.1f, 0.9f,   1.0f, 1.0f },   // Valkyria
            { 1.0f, 1.0f,   1.1f, 0.9f,   1.0f, 1.0f,   0.9f, 1.1f }    // Salome
        };

        /// <summary>
        /// Indexed by ProfessionType: damage taken, damage dealt, walk speed, animation speed,
        /// turned against its own side, life restored. None (7) leaves a unit as it is.
        /// </summary>
        public static EffectMultiplier[] professionEffectMultipliers = new EffectMultiplier[] {
            new EffectMultiplier(1f, 1.5f, 1.5f, 1.5f, false, false),    // Applause: cheered allies hit harder and faster
            new EffectMultiplier(0.5f, 1f, 1f, 1f, false, true),        // Cabinetmaker: allies mended and reinforced
            new EffectMultiplier(1f, 1f, 0.5f, 0.5f, false, false),      // Electrician: enemies slowed down in the dark
            new EffectMultiplier(1.5f, 0.5f, 1f, 1f, false, false),      // Producer: enemies weakened
            new EffectMultiplier(1f, 1f, 1f, 1f, true, false),          // Public: booed enemies turn on their own side
            new EffectMultiplier(1f, 1f, 1f, 1f, false, false),         // Sceneshifter: the bag itself takes a fifth of life
            new EffectMultiplier(1f, 1f, 1f, 1f, false, false),         // num_professions
            new EffectMultiplier(1f, 1f, 1f, 1f, false, false)          // None
        };

        /// <summary>
        /// Builds the language and fonts the first time, then reads the profiles and options
        /// back. A missing or damaged file gives three new profiles, default options and the
        /// first profile.
        /// </summary>
        public static void Load()
        {
            if (localization == null) localization = new Localization();
            if (resource == null) resource = new Resources();
            try
            {
                string[] lines = File.ReadAllLines(profiles_file);
                CultureInfo ic = CultureInfo.InvariantCulture;
                int active = int.Parse(lines[0], ic);
                string[] o = lines[1].Split(',');
                GameOptions opts = new GameOptions();
                opts.GameSound = float.Parse(o[0], ic);
                opts.GameSFX = float.Parse(o[1], ic);
                opts.GameLife = bool.Parse(o[2]);
                opts.GameHints = bool.Parse(o[3]);
                opts.BlockedSalome = bool.Parse(o[4]);

                // Five lines per profile, see Save.
                Profile[] profs = new Profile[3];
                for (int i = 0; i < profs.Length; ++i)
                {
                    string[] h = lines[2 + i * 5].Split(',');
                    Profile p = new Profile(int.Parse(h[0], ic));
                    p.difficulty = ParseEnum<Difficulty>(h[1]);
                    p.opera = ParseEnum<OperaType>(h[2]);
                    p.started = bool.Parse(h[3]);
                    p.last_played_city = ParseEnum<CityName>(h[4]);
                    p.name = lines[3 + i * 5];
                    p.city_points = Array.ConvertAll(lines[4 + i * 5].Split(','), s => int.Parse(s, ic));
                    p.city_types = Array.ConvertAll(lines[5 + i * 5].Split(','), ParseEnum<CityType>);
                    p.professions = Array.ConvertAll(lines[6 + i * 5].Split(','), s => int.Parse(s, ic));
                    if (p.city_points.Length != (int)CityName.num_cities || p.city_types.Length != (int)CityName.num_cities || p.professions.Length != (int)ProfessionType.num_professions)
                        throw new InvalidDataException(profiles_file);
                    profs[i] = p;
                }
                if (active < 0 || active >= profs.Length)
                    throw new InvalidDataException(profiles_file);

                profile = profs;
                options = opts;
                active_profile = active;
            }
            catch (Exception)
            {
                profile = new Profile[] { new Profile(1), new Profile(2), new Profile(3) };
                options = new GameOptions();
                active_profile = 0;
            }
        }

        /// <summary>
        /// Writes the active profile, the options (not the pause flag) and, for each profile, a
        /// line id,difficulty,opera,started,last_played_city, a line with its name and one line
        /// each for city_points, city_types and professions. Numbers use the invariant culture
        /// and enums their numeric value. Any failure is swallowed.
        /// </summary>
        public static void Save()
        {
            try
            {
                CultureInfo ic = CultureInfo.InvariantCulture;
                string data = active_profile.ToString(ic) + "\n";
                data += options.GameSound.ToString(ic) + "," + options.GameSFX.ToString(ic) + "," + options.GameLife + "," + options.GameHints + "," + options.BlockedSalome + "\n";
                foreach (Profile p in profile)
                {
                    data += p.Id.ToString(ic) + "," + ((int)p.difficulty).ToString(ic) + "," + ((int)p.opera).ToString(ic) + "," + p.started + "," + ((int)p.last_played_city).ToString(ic) + "\n";
                    // The name fills its own line, so only line breaks have to go.
                    data += (p.name ?? "").Replace('\r', ' ').Replace('\n', ' ') + "\n";
                    data += string.Join(",", Array.ConvertAll(p.city_points, v => v.ToString(ic))) + "\n";
                    data += string.Join(",", Array.ConvertAll(p.city_types, t => ((int)t).ToString(ic))) + "\n";
                    data += string.Join(",", Array.ConvertAll(p.professions, v => v.ToString(ic))) + "\n";
                }
                File.WriteAllText(profiles_file, data);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reads an enum stored as its number; a number the enum does not name is a damaged file.
        /// </summary>
        private static T ParseEnum<T>(string text)
        {
            object value = Enum.ToObject(typeof(T), int.Parse(text, CultureInfo.InvariantCulture));
            if (!Enum.IsDefined(typeof(T), value))
                throw new InvalidDataException(text);
            return (T)value;
        }
    }
}
