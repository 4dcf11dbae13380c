/*
 * Shared game data types. The enums name units, cities, operas, professions, languages and
 * background behaviours. UnitStat and EffectMultiplier hold unit values. Profile keeps one save's
 * progress in arrays indexed by CityName and ProfessionType, and derives totals from them.
 * GameOptions holds settings. Localization picks a language from the system setting, loads that
 * language's .strings file, and looks up text by key, using a separate parser for Japanese.
 * BGResource describes background sprite placements.
 */
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using System;
using System.IO;
using System.Collections.Generic;

namespace MELTAZO
{
    public partial class Game
    {
        /* General Types */
        public enum AttackType
        {
            Melee,
            Range,
            None
        }
        /// <summary>
        /// RotationBall through HorizontalMountain are distinct powers of two, so they combine with
        /// |, as the three composite members below do.
        /// </summary>
        public enum BGResourceBehavior
        {
            RotationBall = 1,
            Animation2 = 2,
            Train = 4,
            Whale = 8,
            InvertXAxis = 16,
            RotatorBackground = 32,
            Sloped = 64,
            Lied = 128,
            HorizontalMountain = 256,
            Animation2Train = Animation2 | Train,
            InvertXAnimation2 = InvertXAxis | Animation2,
            LiedInvertX = Lied | InvertXAxis,
            None = 257
        }
        public enum BGResourceObject
        {
            Ground,
            Sky,
            None
        }
        public enum BGResourceType
        {
            Day,
            Night,
            DayAndNight
        }
        public enum BuildingType
        {
            Castle,
            Tower,
            Neutral
        }
        /// <summary>
        /// The order gives the indices into Profile.city_points and Profile.city_types. num_cities
        /// is the count (22), and None comes after it.
        /// </summary>
        public enum CityName
        {
            anchorage,
            losangeles,
            phoenix,
            seattle,
            houston,
            charleston,
            sanfrancisco,
            honolulu,
            lasvegas,
            santafe,
            bismark,
            dallas,
            detroit,
            helena,
            neworleans,
            cambridge,
            washington,
            cheyenne,
            dodgecity,
            nashville,
            newyork,
            miami,
            num_cities,
            None
        }
        public enum CityType
        {
            Open,
            Closed,
            Won,
            Lost,
            None
        }
        public enum Difficulty
        {
            Easy,
            Normal,
            Hard,
            Insane
        }
        public enum GameType
        {
            Conquest,
            Siege
        }
        /// <summary>
        /// The order must match the langs array in Localization, because lang is the index of the
        /// code in that array cast to Language.
        /// </summary>
        public enum Language
        {
            English,
            Spanish,
            French,
            Japanese,
            Portuguese,
            Italian,
            German
        }
        public enum OperaType
        {
            Butterfly,
            Carmen,
            Aida,
            Valkyria,
            Salome,
            None
        }
        public enum OperaUnitAnimationType
        {
            Stay,
            Walk,
            Attack,
            Die
        }
        public enum OperaUnitButtonState
        {
            Up,
            Down,
            Disabled
        }
        public enum OperaUnitType
        {
            Infantry,
            Archer,
            Cavalry,
            Siege,
            Castle0,
            UpgradeCastle1,
            UpgradeCastle2,
            UpgradeTower1,
            UpgradeTower2,
            Repair,
            None
        }
        public enum ProfessionType
        {
            Applause,
            Cabinetmaker,
            Electrician,
            Producer,
            Public,
            Sceneshifter,
            /// <summary>
            /// num_professions is the profession count and the size of Profile.professions.
            /// </summary>
            num_professions,
            None
        }
        public enum WeatherType
        {
            Sunny,
            Cloudy,
            Snowy,
            Rainy
        }
        /// <summary>
        /// Life, attack values, attack type and Special can be set only from this class or a
        /// subclass. Cost, TimeCost and Speed are publicly settable, and they default to 40, 1000
        /// and 50.
        /// </summary>
        public class UnitStat
        {
            bool _special;
            int _life;
            int _min;
            int _max;
            int _cost;
            float _timeCost;
            float _speed;
            AttackType _atype;

            public AttackType AttackType { get { return _atype; } protected set { _atype = value; } }
            public bool Special { get { return _special; } protected set { _special = value; } }
            public int Life { get { return _life; } protected set { _life = value; } }
            public int MinAttack { get { return _min; } protected set { _min = value; } }
            public int MaxAttack { get { return _max; } protected set { _max = value; } }
            public int Cost { get { return _cost; } set { _cost = value; } }
            public float TimeCost { get { return _timeCost; } set { _timeCost = value; } } 
            public float Speed { get { return _speed; } set { _speed = value; } }

            // Constructor
            public UnitStat(int life, int min_attack, int max_attack, AttackType attackType, bool special = false, int cost = 40, float timeCost = 1000f, float speed = 50f)
            {
                Life = life;
                MaxAttack = max_attack;
                MinAttack = min_attack;
                Special = special;
                AttackType = attackType;
                Cost = cost;
                TimeCost = timeCost;
                Speed = speed;
            }
        }

        /// <summary>
        /// A plain holder of modifiers. Every field is public and can change after construction.
        /// </summary>
        public class EffectMultiplier {
        	public float TakeDamage;
        	public float Damage;
        	public float Speed;
        	public float Animate;
        	public bool Inverted;
        	public bool Repair;

        	public EffectMultiplier(float takeDamage, float damage, float speed, float Animate, bool Inverted, bool Repair) {
        		this.TakeDamage = takeDamage;
        		this.Damage = damage;
        		this.Speed = speed;
        		this.Animate = Animate;
        		this.Inverted = Inverted;
        		this.Repair = Repair;
        	}
        }

        /// <summary>
        /// Serializable, so its public fields make up the saved state of one profile.
        /// </summary>
        [Serializable]
        public class Profile
        {
            private int _id;
            public string name;
            public Difficulty difficulty = Difficulty.Normal;
            public OperaType opera = OperaType.None;
            public bool started = false;
            public CityName last_played_city = CityName.None;
            public int[] city_points;
            public CityType[] city_types;
            public int[] professions;

            public Profile(int id)
            {
                // The default name is the localized "PUPPETEER" text followed by the id, for
                // example "<text> 3" for id 3. Game.localization must therefore exist before any
                // Profile is created.
                name = Game.localization.GetValue("PUPPETEER") + " " + id;
                _id = id;
                // One slot per CityName index, from 0 to num_cities - 1.
                city_points = new int[(int)CityName.num_cities];
                for (int i = 0; i < (int)CityName.num_cities; ++i)
                {
                    city_points[i] = 0;
                }
                // The literal has 22 entries, one per city, to match num_cities. Adding or
                // removing a CityName member means editing this list by hand.
                city_types = new CityType[] {
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed,
                    CityType.Closed
                };
                // One counter per profession, all starting at zero.
                professions = new int[(int)ProfessionType.num_professions];
            }
            public bool OwnsProfession {
            	get {
            		// Sums indices 0 to 5 by hand, which are Applause through Sceneshifter. A new
            		// profession would not be counted unless it is added here.
            		return professions[0] + professions[1] + professions[2] + professions[3] + professions[4] + professions[5] > 0;
            	}
            }
            public void Reset()
            {
                name = Game.localization.GetValue("PUPPETEER") + " " + _id;
                last_played_city = CityName.None;
                opera = OperaType.None;
                started = false;
                // Unlike the constructor, which leaves the counters at zero, Reset fills every
                // profession counter with AppMain.ALL_PROFESSIONS.
                for (int i = 0; i < professions.Length; ++i) professions[i] = AppMain.ALL_PROFESSIONS;
                for (int i = 0; i < city_points.Length; ++i) city_points[i] = 0;
                for (int i = 0; i < city_types.Length; ++i) city_types[i] = CityType.Closed;
                // Deletes any saved scene data and then persists the reset profile straight away.
                SaveSceneData.Delete();
                Game.Save();
            }
            public int Id { get { return _id; } }
            public int TotalPoints
            {
                get
                {
                    int res = 0;
                    // Sum of points across every city slot.
                    for (int i = 0; i < city_points.Length; ++i)
                        res += city_points[i];
                    return res;
                }
            }

            /// <summary>
            /// Number of cities whose type is Won.
            /// </summary>
            public int WonCities
            {
                get
                {
                    int res = 0;
                    for (int i = 0; i < city_types.Length; ++i)
                        if (city_types[i] == CityType.Won) res++;
                    return res;
                }
            }

            public int TotalCompleted
            {
                get
                {
                    int res = 0;
                    for (int i = 0; i < city_types.Length; ++i)
                        res += (city_types[i] == CityType.Won) ? 1 : 0;
                    // Percentage of cities won out of num_cities, truncated. For example, 7
                    // wins gives 7 / 22 * 100 = 31.8, stored as 31.
                    return (int)((float)res / (int)CityName.num_cities * 100f);
                }

            }
        }

        /// <summary>
        /// Serializable settings. Both volume fields start at 0.5, and hints start switched on.
        /// </summary>
        [Serializable]
        public class GameOptions
        {
            public float GameSound = 0.5f;
            public float GameSFX = 0.5f;
            public bool GameLife = false;
            public bool GameHints = true;
            public bool BlockedSalome = false;
            public bool paused = false;
        }

        public class Localization
        {
            private string langKeys;
            public Language lang;
            public Localization()
            {
                // Keeps the first two characters of the system language, so "fr-FR" becomes "fr"
                // and maps to French. A code not in the list falls back to "en".
                string s = Sce.PlayStation.Core.Environment.SystemParameters.Language.Substring(0, 2);
                string[] langs = { "en", "es", "fr", "ja", "pt", "it", "de" };
                List<string> slangs = new List<string>();
                slangs.AddRange(langs);
                if (!slangs.Contains(s)) s = "en";
                // When forcing is on, the forced Language value is used as an index into langs,
                // replacing the detected code.
                if (AppMain.FORCE_LANGUAGE) s = langs[(int)AppMain.forced_lang];
                lang = (Language)slangs.IndexOf(s);
                // Loads, for example, "/Application/Assets/langs/fr.strings". The true argument
                // lets StreamReader detect the encoding from a byte order mark.
                StreamReader stream = new StreamReader("/Application/Assets/langs/" + s + ".strings", true);
                langKeys = stream.ReadToEnd();
                // Each pass turns backslash-quote into a quote, so a run of backslashes before a
                // quote loses one backslash per pass. For example, two backslashes and a quote
                // become one backslash and a quote, then just a quote. Up to 20 passes are made.
                for (int i = 0; i < 20; i++)
                    langKeys = langKeys.Replace("\\\"", "\"");
                stream.Dispose();
            }

            private string RemoveComments(string text) {
                string output = text;
                bool seek = false;
                do { 
                    int i = output.IndexOf("/*");
                    if (i != -1) {
                        int j = output.IndexOf("*/", i);
                        if (j != -1) {
                            output = output.Remove(i, j + 2 - i);
                            seek = true;
                        }
                        else
                            seek = false;
                    }
                    else
                        seek = false;
                } while (seek);
                seek = false;
                do { 
                    int i = output.IndexOf("//");
                    if (i != -1) {
                        int j = output.IndexOf("\n", i);
                        if (j != -1) {
                            output = output.Remove(i, j + 1 - i);
                            seek = true;
                        }
                        else
                            seek = false;
                    }
                    else
                        seek = false;
                } while (seek);
                return output;
            }
            /// <summary>
            /// Finds the quoted key and returns the quoted text that follows it up to the next
            /// quote-semicolon.
            /// </summary>
            private string GetValue(string text, string key)
            {
                string keyToSearch = "\"" + key + "\"";
                int i = 0;
                int semicolonPos = -1;
                int equalPos = -1;
                int jumpKey = keyToSearch.Length;
                do
                {
                    // An occurrence counts as a key only if no ';' comes before the next '='. In
                    // "A" = "B"; "B" = "C"; a search for B skips the value "B", whose ';' comes
                    // first, and stops at the second "B", so it returns C.
                    i = text.IndexOf(keyToSearch, i + 1);
                    if (i != -1)
                    {
                        semicolonPos = text.IndexOf(";", i);
                        equalPos = text.IndexOf("=", i);
                    }
                } while (i != -1 && semicolonPos < equalPos);

                if (i != -1)
                {
                    // For "A" = "Hello"; the text between the first quote after the key and the
                    // quote-semicolon is Hello.
                    int posIni = text.IndexOf("\"", i + jumpKey);
                    int posFin = text.IndexOf("\";", posIni + 1);
                    return text.Substring(posIni + 1, posFin - posIni - 1);
                }
                else
                {
                    Console.WriteLine("Warning: Key not found: " + keyToSearch);
                    // A missing key returns the key itself, so callers still get a non-null
                    // string.
                    return key;
                }
            }

            /// <summary>
            /// Each call strips comments from the whole file and splits it again. The text is split
            /// on '{', '}' and '=' with empty pieces dropped, and the piece after the first one
            /// exactly equal to the key is returned. Whitespace around a piece counts toward the
            /// match, so {KEY=value} gives "value" for "KEY".
            /// </summary>
            private string GetJapValue(string text, string key)
            {
                string s1 = RemoveComments(text);
                string[] result;
                result = s1.Split(new char[] { '{', '}', '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < result.Length; ++i)
                {
                    int j = key.CompareTo(result[i]);
                    if (j == 0)
                    {
                        Console.WriteLine(key + ":" + result[i + 1]);
                        return result[i + 1];
                    }
                }
                Console.WriteLine("NotFound");
                return key;
            }
            /// <summary>
            /// Japanese uses the brace-and-equals parser, and every other language uses the quoted
            /// key-value parser.
            /// </summary>
            public string GetValue(string key)
            {
                if (lang == Language.Japanese)
                    return GetJapValue(langKeys, key);
                else
                    return GetValue(langKeys, key);
            }
        }

        /// <summary>
        /// Describes one kind of background sprite. num_instances copies are placed using the
        /// locations and scalations arrays, which are stored as passed, not copied.
        /// </summary>
        public class BGResource
        {
            public float[] locations;
            public float[] scalations;
            public int num_instances;
            public string resource;
            public BGResourceBehavior behavior;
            public BGResourceType type;
            public BGResourceObject objType;
            public BGResource(string res_path, int inst_count, float[] locs, float[] scales, BGResourceObject objectType = BGResourceObject.Ground, BGResourceType _type = BGResourceType.DayAndNight, BGResourceBehavior behav = BGResourceBehavior.None)
            {
                resource = res_path;
                num_instances = inst_count;
                locations = locs;
                scalations = scales;
                behavior = behav;
                type = _type;
                objType = objectType;
            }        
        }
    }
}
