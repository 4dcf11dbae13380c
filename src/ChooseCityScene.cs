/*
 * Builds the city-selection map screen from three nested widgets: a draggable map (Country)
 * holding city markers and road images, a bottom bar (MapTable) with a button back to the title
 * scene, and a top billboard (CityInfoTable) that shows one city's stats and a Play button.
 * Country raises OnCityPressed with the touched City, or with null when the bare map is pressed.
 * The scene forwards that event to the billboard, a sound handler and the bar, so a playable city
 * slides the billboard in and the bar out, and a map press reverses that. City data comes from
 * static Game tables, the active profile and a positions file. The static image fields of the
 * nested classes must be set before those classes are constructed.
 */
using System;
using System.IO;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace MELTAZO
{
	public class ChooseCityScene : MenuBase
    {
        /// <summary>
        /// The scene keeps the three widgets so the constructor can wire their events to each other
        /// after adding them as UI children.
        /// </summary>
        Country country;
        MapTable mapTable;
        CityInfoTable cityInfoTable;

        /// <summary>
        /// The order of these values is shared by Road.roadNames, the roadNames string array and
        /// the roads array in SetupCitiesAndRoads. A value's integer picks its image, its position
        /// line in the data file and its slot in roads, so all four lists must keep the same order.
        /// </summary>
        enum RoadName
        {
            anchorage_seattle,
            bismark_cheyenne,
            bismark_detroit,
            cambridge_newyork,
            charleston_miami,
            charleston_neworleans,
            cheyenne_lasvegas,
            cheyenne_santafe,
            dallas_santafe,
            detroit_cambridge,
            detroit_nashville,
            dodgecity_cheyenne,
            dodgecity_dallas,
            helena_bismark,
            helena_cheyenne,
            houston_honolulu,
            lasvegas_losangeles,
            lasvegas_phoenix,
            lasvegas_sanfrancisco,
            miami_neworleans,
            nashville_charleston,
            nashville_dodgecity,
            neworleans_dallas,
            newyork_washington,
            sanfrancisco_losangeles,
            santafe_honolulu,
            santafe_phoenix,
            seattle_helena,
            seattle_sanfrancisco,
            washington_charleston,
            washington_nashville,
            dallas_houston
        }

        /// <summary>
        /// A road image between two cities. It starts hidden and appears once either end city
        /// reports the Won type, opening any Closed endpoint as it does so.
        /// </summary>
        class Road : ImageBox
        {
            /// <summary>
            /// Shared images indexed by (int)RoadName. The scene constructor fills this before any
            /// Road is built, because the RoadName setter reads it.
            /// </summary>
            public static ImageAsset[] roadNames;

            RoadName _name;
            /// <summary>
            /// Setting the name also swaps the image and resizes the widget, so the image and the
            /// size always follow the name.
            /// </summary>
            public RoadName RoadName
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                    // The image comes from the static table by enum index, so a RoadName outside
                    // the table's length would throw here.
                    Image = roadNames[(int)_name];
                    SetSize(Image.Width * scale_xy, Image.Height * scale_xy);
                }
            }

            /// <summary>
            /// Set before RoadName in the constructor, because the RoadName setter multiplies the
            /// image size by this value and would otherwise use 0.
            /// </summary>
            float scale_xy;
            /// <summary>
            /// The two cities the road joins. Both are watched for type changes, and the road does
            /// not care which end is From or To.
            /// </summary>
            City From;
            City To;

            public Road(RoadName roadName, City _from, City _to, float scale_xy = 1.5f)
            {
                this.scale_xy = scale_xy;
                RoadName = roadName;
                From = _from;
                To = _to;
                // Roads take no touches, so presses land on the map or on the cities drawn above
                // them.
                TouchResponse = false;
                Visible = false;
                // Subscribing to both ends means a win at either end triggers OnWonCity. Since
                // SetupCitiesAndRoads builds the roads before it applies saved city types, saved
                // wins can reach this handler.
                _from.OnCityTypeChanged += OnWonCity;
                _to.OnCityTypeChanged += OnWonCity;
            }

            /// <summary>
            /// Only the Won type acts. Both endpoints are opened if they are still Closed, and the
            /// road becomes visible. Open, Won or Lost endpoints are left as they are.
            /// </summary>
            void OnWonCity(Game.CityType city_type)
            {
                if (city_type == Game.CityType.Won)
                {
                    Console.WriteLine(city_type);
                    // The check keeps an endpoint that is already Won or Lost from being reset to
                    // Open.
                    if (From.Type == Game.CityType.Closed)
                    {
                        From.Type = Game.CityType.Open;
                    }
                    if (To.Type == Game.CityType.Closed)
                    {
                        To.Type = Game.CityType.Open;
                    }
                    Visible = true;
                }
            }
        }

        /// <summary>
        /// The scrollable map: a background image with roads, cities and a bobbing arrow over the
        /// selected city as children. It clamps its position so the map always covers the viewport.
        /// </summary>
        class Country : ImageBox
        {
            /// <summary>
            /// Marker drawn over the selected city. It is added last in the constructor so it draws
            /// above roads and cities.
            /// </summary>
            ImageBox arrow = new ImageBox();
            /// <summary>
            /// Running time fed to the sine in OnUpdate that makes the arrow bob.
            /// </summary>
            float total_elapsed = 0;

            /// <summary>
            /// Raised with the touched City on a city press, or with null when the map background
            /// is pressed.
            /// </summary>
            public event ChooseCityEvent OnCityPressed;

            /// <summary>
            /// Screen position of the previous touch, used to turn each Move event into a drag
            /// offset.
            /// </summary>
            Vector2 last_touchPos;
            /// <summary>
            /// Indexed by the integer value of Game.CityName: SelectedCity, SetupOperaSpecific and
            /// the stats loop all use cities[(int)name], so the array order must match that enum.
            /// </summary>
            City[] cities;
            Road[] roads;

            Game.CityName _selected;
            /// <summary>
            /// The setter moves the arrow to the city and scrolls the map to centre it, then clamps
            /// the map to the viewport.
            /// </summary>
            public Game.CityName SelectedCity
            {
                get
                {
                    return _selected;
                }
                set
                {
                    // Only indices below num_cities (the number of entries in cities) are
                    // accepted; any other value, including a None entry, leaves the selection and
                    // scroll position unchanged.
                    if (value >= Game.CityName.num_cities)
                        return;

                    // cities is indexed by the integer value of the selection, which relies on
                    // cities matching the CityName order.
                    _selected = value;
                    City selected = cities[(int)_selected];
                    // Places the arrow near the city's top-right corner: its right edge lies 0.85
                    // of an arrow width past the city's right edge, and it sits 1.5 arrow heights
                    // above the city.
                    arrow.SetPosition(selected.X + selected.Width - arrow.Width * 0.85f, selected.Y - arrow.Height * 1.5f);
                    // Centres the city by shifting the map so the city's local point lands
                    // mid-viewport. For example, with a viewport 960 wide and a city at X 100, the
                    // map X becomes -100 + 480 = 380.
                    SetPosition(-selected.X + AppMain.viewport.Width * 0.5f, -selected.Y + AppMain.viewport.Height * 0.5f);
                    // These clamps run right and bottom first, then left and top. In the example,
                    // X = 380 is first kept by the right-edge check and then set to 0 by the X > 0
                    // check. When the map is smaller than the viewport, the later checks win and
                    // pin it to the top-left corner.
                    if (Width + X < AppMain.viewport.Width)
                        X = AppMain.viewport.Width - Width;
                    if (Height + Y < AppMain.viewport.Height)
                        Y = AppMain.viewport.Height - Height;
                    if (X > 0)
                        X = 0;
                    if (Y > 0)
                        Y = 0;
                }
            }

            float scale_xy;

            /// <summary>
            /// Loads the background and arrow through the owning menu, sizes them by scale_xy, then
            /// builds cities and roads. The arrow is added after SetupCitiesAndRoads so it draws on
            /// top of them.
            /// </summary>
            public Country(MenuBase container, float scale_xy = 1.5f)
            {
                this.scale_xy = scale_xy;

                Image = container.LoadImage("/Application/Assets/images/menu/backgrounds/globalmap.png");
                SetSize(Image.Width * scale_xy, Image.Height * scale_xy);

                arrow.Image = container.LoadImage("/Application/Assets/images/menu/map/flecha_mapa.png");
                // The arrow is drawn at three quarters of the map scale.
                arrow.SetSize(arrow.Image.Width * scale_xy * 0.75f, arrow.Image.Height * scale_xy * 0.75f);
                // This needs scale_xy set first, since every city, road and position uses it.
                SetupCitiesAndRoads();

                AddChildLast(arrow);
            }

            /// <summary>
            /// Creates the cities and roads, reads their unscaled positions from cities.dat,
            /// assigns professions and the start city, applies per-city stats and saved types, and
            /// adds everything as children, roads before cities so cities draw above roads.
            /// </summary>
            void SetupCitiesAndRoads()
            {
                // Keys matched against the first token of each city line in the data file. Index j
                // here is the index into cities, so the order must follow the cities array below.
                string[] cityNames = new string[] {"Anchorage", "LosAngeles", "Phoenix", "Seattle", "Houston", "Charleston", "SanFrancisco",
                    "Honolulu", "LasVegas", "Santafe", "Bismark", "Dallas", "Detroit", "Helena", "NewOrleans", "Cambridge", "Washington", 
                    "Cheyenne", "DodgeCity", "Nashville", "NewYork", "Miami"};
                // Keys matched against road lines in the data file. Index j is the index into
                // roads, so the order must follow the RoadName enum.
                string[] roadNames = new string[] { "Anchorage-Seattle", "Bismark-Cheyenne", "Bismark-Detroit", "Cambridge-NewYork", "Charleston-Miami",
                    "Charleston-NewOrleans", "Cheyenne-LasVegas", "Cheyenne-Santafe", "Dallas-Santafe", "Detroit-Cambridge", "Detroit-Nashville",
                    "DodgeCity-Cheyenne", "DodgeCity-Dallas", "Helena-Bismark", "Helena-Cheyenne", "Houston-Honolulu", "LasVegas-LosAngeles", "LasVegas-Phoenix",
                    "LasVegas-SanFrancisco", "NewOrleans-Miami", "Nashville-Charleston", "Nashville-DodgeCity", "NewOrleans-Dallas", "NewYork-Washington",
                    "SanFrancisco-LosAngeles", "Santafe-Honolulu", "Santafe-Phoenix", "Seattle-Helena", "Seattle-SanFrancisco", "Washington-Charleston",
                    "Washington-Nashville", "Dallas-Houston"};

                // Every city starts with ProfessionType.None. SetupOperaSpecific later gives six
                // of them a profession.
                cities = new City[] {
                    new City(Game.CityName.anchorage, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.losangeles, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.phoenix, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.seattle, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.houston, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.charleston, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.sanfrancisco, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.honolulu, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.lasvegas, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.santafe, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.bismark, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.dallas, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.detroit, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.helena, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.neworleans, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.cambridge, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.washington, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.cheyenne, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.dodgecity, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.nashville, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.newyork, Game.ProfessionType.None,scale_xy),
                    new City(Game.CityName.miami, Game.ProfessionType.None,scale_xy),
                };

                // Each road gets its two endpoints by index into cities. For example, the first
                // road joins cities[0] and cities[3], the Anchorage and Seattle entries.
                // Constructing a road also subscribes it to both cities' type changes.
                roads = new Road[]
                {
                    new Road(RoadName.anchorage_seattle,cities[0],cities[3],scale_xy),
                    new Road(RoadName.bismark_cheyenne,cities[10],cities[17],scale_xy),
                    new Road(RoadName.bismark_detroit,cities[10],cities[12],scale_xy),
                    new Road(RoadName.cambridge_newyork,cities[15],cities[20],scale_xy),
                    new Road(RoadName.charleston_miami,cities[5],cities[21],scale_xy),
                    new Road(RoadName.charleston_neworleans,cities[5],cities[14],scale_xy),
                    new Road(RoadName.cheyenne_lasvegas,cities[17],cities[8],scale_xy),
                    new Road(RoadName.cheyenne_santafe,cities[17],cities[9],scale_xy),
                    new Road(RoadName.dallas_santafe,cities[11],cities[9],scale_xy),
                    new Road(RoadName.detroit_cambridge,cities[12],cities[15],scale_xy),
                    new Road(RoadName.detroit_nashville,cities[12],cities[19],scale_xy),
                    new Road(RoadName.dodgecity_cheyenne,cities[18],cities[17],scale_xy),
                    new Road(RoadName.dodgecity_dallas,cities[18],cities[11],scale_xy),
                    new Road(RoadName.helena_bismark,cities[13],cities[10],scale_xy),
                    new Road(RoadName.helena_cheyenne,cities[13],cities[17],scale_xy),
                    new Road(RoadName.houston_honolulu,cities[4],cities[7],scale_xy),
                    new Road(RoadName.lasvegas_losangeles,cities[8],cities[1],scale_xy),
                    new Road(RoadName.lasvegas_phoenix,cities[8],cities[2],scale_xy),
                    new Road(RoadName.lasvegas_sanfrancisco,cities[8],cities[6],scale_xy),
                    new Road(RoadName.miami_neworleans,cities[21],cities[14],scale_xy),
                    new Road(RoadName.nashville_charleston,cities[19],cities[5],scale_xy),
                    new Road(RoadName.nashville_dodgecity,cities[19],cities[18],scale_xy),
                    new Road(RoadName.neworleans_dallas,cities[14],cities[11],scale_xy),
                    new Road(RoadName.newyork_washington,cities[20],cities[16],scale_xy),
                    new Road(RoadName.sanfrancisco_losangeles,cities[6],cities[1],scale_xy),
                    new Road(RoadName.santafe_honolulu,cities[9],cities[7],scale_xy),
                    new Road(RoadName.santafe_phoenix,cities[9],cities[2],scale_xy),
                    new Road(RoadName.seattle_helena,cities[3],cities[13],scale_xy),
                    new Road(RoadName.seattle_sanfrancisco,cities[3],cities[6],scale_xy),
                    new Road(RoadName.washington_charleston,cities[16],cities[5],scale_xy),
                    new Road(RoadName.washington_nashville,cities[16],cities[19],scale_xy),
                    new Road(RoadName.dallas_houston,cities[11],cities[4],scale_xy)
                };

                // The file holds two tables separated by ';'. Empty pieces are dropped, so a
                // trailing ';' adds no third table. The first table holds city positions and the
                // second holds road positions.
                string Document = File.ReadAllText("/Application/Assets/cities.dat");
                string[] tables = Document.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                // Each table is split into lines with empty lines dropped, so blank lines between
                // entries are skipped.
                string[] cityLines = tables[0].Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                string[] roadLines = tables[1].Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                int i;
                for (i = 0; i < cityLines.Length; i++)
                {
                    // A line reads as name, x, y, separated by spaces or tabs. A line whose name
                    // matches no entry is ignored, and a matching line with fewer than three
                    // tokens would throw.
                    string[] tokens = cityLines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                    // This is a linear search over the names. The first match wins, and its index
                    // picks the city to move.
                    for (int j = 0; j < cityNames.Length; j++)
                    {
                        if (tokens[0] == cityNames[j])
                        {
                            float x = float.Parse(tokens[1]);
                            float y = float.Parse(tokens[2]);

                            // File coordinates are in unscaled background pixels, so they are
                            // multiplied by the same scale_xy as the background image.
                            this.cities[j].SetPosition(x * scale_xy, y * scale_xy);
                            break;
                        }
                    }
                }
                // Roads are placed the same way, matching against roadNames and moving roads[j].
                for (i = 0; i < roadLines.Length; i++)
                {
                    string[] tokens = roadLines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                    for (int j = 0; j < roadNames.Length; j++)
                    {
                        if (tokens[0] == roadNames[j])
                        {
                            float x = float.Parse(tokens[1]);
                            float y = float.Parse(tokens[2]);

                            this.roads[j].SetPosition(x * scale_xy, y * scale_xy);
                            break;
                        }
                    }
                }

                // This must run after the positions are loaded, because it sets SelectedCity,
                // which scrolls the map using the city coordinates. It must also run before the
                // loop below, because the Closed check after it reads the selection it makes.
                SetupOperaSpecific();
                // Roads are added before cities, so later-added cities draw over them.
                for (i = 0; i < this.roads.Length; i++)
                    AddChildLast(this.roads[i]);
                // For each city this copies its stats, sets its type, hooks its touch handler and
                // adds it to the map.
                for (i = 0; i < this.cities.Length; i++)
                {
                    // Game.cities_info holds five values per city, in this order: resources, time
                    // limit, weather, opera and game type. City i reads entries i*5 through i*5+4,
                    // so city 3 reads 15 to 19.
                    this.cities[i].Resources = Game.cities_info[i * 5];
                    this.cities[i].TimeLimit = Game.cities_info[i * 5 + 1];
                    this.cities[i].Weather = (Game.WeatherType)Game.cities_info[i * 5 + 2];
                    this.cities[i].Opera = (Game.OperaType)Game.cities_info[i * 5 + 3];
                    this.cities[i].GameType = (Game.GameType)Game.cities_info[i * 5 + 4];

                    // With FORCE_ALL_CITIES set, every city takes ALL_CITIES_TYPE and the saved
                    // profile types are ignored.
                    if (!AppMain.FORCE_ALL_CITIES)
                    {
                        // Saved types are indexed the same way as cities.
                        Game.CityType type = Game.profile[Game.active_profile].city_types[i];
                        // A city whose type is no longer Closed, as when a road opened it, keeps
                        // that type unless the profile says Won or Lost. A stored Closed or Open
                        // therefore never overwrites a city that a neighbour's win has opened.
                        if (this.cities[i].Type == Game.CityType.Closed || type == Game.CityType.Won || type == Game.CityType.Lost)
                            this.cities[i].Type = type;
                    }
                    else
                    {
                        this.cities[i].Type = AppMain.ALL_CITIES_TYPE;
                    }
                    // Each city forwards its touches to OnCityTouch, which turns a press into
                    // OnCityPressed.
                    this.cities[i].TouchEventReceived += OnCityTouch;
                    AddChildLast(this.cities[i]);
                }

                // The starting city is made playable even if nothing has opened it yet.
                if (this.cities[(int)SelectedCity].Type == Game.CityType.Closed)
                    this.cities[(int)SelectedCity].Type = Game.CityType.Open;
            }

            /// <summary>
            /// Game.map_defs stores seven entries per opera. The first six are the city indices
            /// that hold each profession, in the order applause, cabinetmaker, electrician,
            /// producer, public and sceneshifter. The seventh is the default start city.
            /// </summary>
            void SetupOperaSpecific()
            {
                // Block start for the profile's opera. For example, the opera with integer value 2
                // reads map_defs[14] through map_defs[20].
                int start = (int)Game.profile[Game.active_profile].opera * 7;
                int applause = start + 0;
                int cabinetmaker = start + 1;
                int electrician = start + 2;
                int producer = start + 3;
                int publ = start + 4;
                int sceneshifter = start + 5;
                int final = start + 6;

                // map_defs values index cities directly, so they must lie within the cities array.
                cities[Game.map_defs[applause]].Profession = Game.ProfessionType.Applause;
                cities[Game.map_defs[cabinetmaker]].Profession = Game.ProfessionType.Cabinetmaker;
                cities[Game.map_defs[electrician]].Profession = Game.ProfessionType.Electrician;
                cities[Game.map_defs[producer]].Profession = Game.ProfessionType.Producer;
                cities[Game.map_defs[publ]].Profession = Game.ProfessionType.Public;
                cities[Game.map_defs[sceneshifter]].Profession = Game.ProfessionType.Sceneshifter;

                // A profile that has not played yet starts on the opera's seventh entry. The value
                // is written back to the profile, so later visits use it as well.
                if(Game.profile[Game.active_profile].last_played_city == Game.CityName.None)
                    Game.profile[Game.active_profile].last_played_city = (Game.CityName)Game.map_defs[final];

                // Setting SelectedCity also scrolls the map, which is why the positions must
                // already be loaded.
                SelectedCity = Game.profile[Game.active_profile].last_played_city;
            }

            /// <summary>
            /// Moves the arrow each frame by an offset that follows a sine of the running time, so
            /// it drifts along a diagonal and back instead of standing still.
            /// </summary>
            protected override void OnUpdate(float elapsedTime)
            {
                base.OnUpdate(elapsedTime);
                // The total grows without bound. The sine keeps the offset bounded, and 0.01 slows
                // the oscillation.
                total_elapsed += elapsedTime;
                float sin = FMath.Sin(total_elapsed * 0.01f);
                // The step is added to the current position, so the arrow's motion is the running
                // sum of these steps. X moves a third as far as Y, in the opposite direction.
                arrow.SetPosition(arrow.X - sin * 0.33f, arrow.Y + sin);
            }

            /// <summary>
            /// Only a press (Down) counts. The sender is the City that subscribed this handler, so
            /// the cast yields that city.
            /// </summary>
            void OnCityTouch(object sender, TouchEventArgs e)
            {
                if (e.TouchEvents.PrimaryTouchEvent.Type == TouchEventType.Down)
                {
                    City hit = sender as City;
                    if (OnCityPressed != null)
                        OnCityPressed(hit);
                }
            }

            /// <summary>
            /// Handles drags of the whole map with the primary finger. A press on the background
            /// also raises OnCityPressed with null.
            /// </summary>
            protected override void OnTouchEvent(TouchEventCollection touchEvents)
            {
                base.OnTouchEvent(touchEvents);
                foreach (TouchEvent item in touchEvents)
                {
                    // Touches from any finger other than the first are ignored, so a second finger
                    // cannot jerk the map.
                    if (item.FingerID > 0)
                        continue;

                    // The position is converted to screen space because the map's own local
                    // coordinates shift as it moves. Local deltas would partly cancel the drag.
                    Vector2 touchPos = ConvertLocalToScreen(item.LocalPosition);
                    if (item.Type == TouchEventType.Down)
                    {
                        last_touchPos = touchPos;
                        // A background press sends null, which hides the billboard and brings the
                        // bar back through the scene's handlers.
                        if (OnCityPressed != null)
                            OnCityPressed(null);
                    }
                    else if (item.Type == TouchEventType.Move)
                    {
                        // The offset since the last touch is applied and then stored, so each Move
                        // adds only the new motion.
                        Vector2 end = touchPos;
                        Vector2 delta = end - last_touchPos;
                        last_touchPos = end;
                        // After moving, each axis is clamped separately. The left or top edge may
                        // not go past 0, and the right or bottom edge may not come inside the
                        // viewport, matching the clamps in SelectedCity.
                        SetPosition(X + delta.X, Y + delta.Y);
                        // The checks use else-if, so when the map is narrower than the viewport
                        // only the X > 0 branch applies and the map stays at 0.
                        if (X > 0)
                            SetPosition(0, Y);
                        else if (X + Width < AppMain.viewport.Width)
                            SetPosition(AppMain.viewport.Width - Width, Y);

                        if (Y > 0)
                            SetPosition(X, 0);
                        else if (Y + Height < AppMain.viewport.Height)
                            SetPosition(X, AppMain.viewport.Height - Height);
                    }
                }
            }
        }

        /// <summary>
        /// The bottom bar showing the opera name and difficulty, with one button that raises
        /// OnMainPressed. It slides out when a playable city is chosen and back in when the map is
        /// pressed.
        /// </summary>
        class MapTable : ImageBox
        {
            /// <summary>
            /// Raised on release over the button, but only if the press began on the button too.
            /// </summary>
            public event ActionEvent OnMainPressed;

            Label operaName = new Label();
            Label difficulty = new Label();

            /// <summary>
            /// Set while a slide effect runs. AnimateIn and AnimateOut ignore calls until the
            /// effect's EffectStopped clears it.
            /// </summary>
            bool animating = false;
            /// <summary>
            /// The button pressed on Down. Up fires the event only when it still names the button,
            /// so a finger that slides onto the button does not trigger it.
            /// </summary>
            ImageBox last_pressed = null;
            ImageBox but = new ImageBox();
            Label butText = new Label();

            /// <summary>
            /// The button image holds two frames side by side: the left half is the released look
            /// and the right half the pressed look.
            /// </summary>
            ImageRect butUp, butDown;
            float scale_xy;

            /// <summary>
            /// Loaded by the scene constructor before any MapTable is built. The constructor reads
            /// both.
            /// </summary>
            public static ImageAsset tabla_mapa;
            public static ImageAsset boton;

            /// <summary>
            /// Sizes the bar from its image, centres it horizontally against the bottom of the
            /// viewport, and places the button near its top-right corner.
            /// </summary>
            public MapTable(float scale_xy = 1.5f)
            {
                this.scale_xy = scale_xy;

                Image = tabla_mapa;
                SetSize(Image.Width * scale_xy, Image.Height * scale_xy);
                // The bar's bottom edge meets the viewport's bottom edge.
                SetPosition(AppMain.viewport.Width / 2f - Width / 2, AppMain.viewport.Height - Height);

                // The button takes no touches itself. The bar hit-tests it in OnTouchEvent
                // instead.
                but.TouchResponse = false;
                but.Image = boton;
                // Integer half width of the image gives one frame of the two-frame sheet.
                int w = but.Image.Width / 2;
                int h = but.Image.Height;
                butUp = new ImageRect(0, 0, w, h);
                butDown = new ImageRect(w, 0, w, h);
                but.CropArea = butUp;

                // The button is stretched 1.5 times wider than the scale used for its height.
                but.SetSize(w * (scale_xy*1.5f), h * scale_xy);
                // This is set before SetLabels, because the label over the button copies the
                // button's size and position.
                but.SetPosition(Width - but.Width - 10 * scale_xy, 5 * scale_xy);



                // The labels are added after the button, so the button text draws over the button.
                SetLabels();
                
                AddChildLast(but);
                AddChildLast(operaName);
                AddChildLast(difficulty);
                AddChildLast(butText);
            }

            /// <summary>
            /// Fills the opera and difficulty labels from the active profile and lays the localized
            /// button text over the button.
            /// </summary>
            void SetLabels()
            {
                // Indexed by the profile's opera value. A value of 5 or more would throw here.
                string[] operaNames = new string[] { "Madama Butterfly", "Carmen", "Aida", "Valkiria", "Salome" };
                string[] difficult = new string[] { "Easy", "Normal", "Difficult", "Insane" };

                operaName.TouchResponse = false;
                difficulty.TouchResponse = false;
                butText.TouchResponse = false;

                // The shared 15-size font is used for the difficulty and the button text.
                UIFont font = Game.resource.font._15;


                // The opera name is shown as written, while the difficulty and button text go
                // through localization.
                operaName.Text = operaNames[(int)Game.profile[Game.active_profile].opera];
                // The font size follows the asset scale, so the opera name keeps the same
                // proportion at each asset resolution.
                operaName.Font = new UIFont("/Application/Assets/fonts/GoodDog.ttf", (int)(Game.resource.AssetScale * 15), FontStyle.Regular);
                operaName.SetPosition(15 * scale_xy, 7 * scale_xy);

                // The English difficulty word is the localization key. Only four difficulty values
                // map to an entry.
                difficulty.Text = Game.localization.GetValue(difficult[(int)Game.profile[Game.active_profile].difficulty]);
                difficulty.Font = font;
                difficulty.SetPosition(150 * scale_xy, 7 * scale_xy);

                // The text label has the button's size and is centred in both directions, so the
                // text sits in the middle of the button.
                butText.VerticalAlignment = VerticalAlignment.Middle;
                butText.HorizontalAlignment = HorizontalAlignment.Center;
                butText.Text = Game.localization.GetValue("StartMenu");
                butText.SetSize(but.Width, but.Height);
                butText.SetPosition(but.X,but.Y);
                butText.Font = font;
            }

            /// <summary>
            /// Tracks presses on the button, swapping to the pressed frame on Down. On Up it
            /// restores the released frame and raises OnMainPressed only for a press-and-release
            /// over the button.
            /// </summary>
            protected override void OnTouchEvent(TouchEventCollection touchEvents)
            {
                base.OnTouchEvent(touchEvents);
                foreach (TouchEvent item in touchEvents)
                {
                    Vector2 touchPos = ConvertLocalToScreen(item.LocalPosition);
                    // Every finger is handled here, unlike the map, which reads only the first
                    // finger.
                    if (item.Type == TouchEventType.Down)
                    {
                        // HitTest gets a screen point, which is why the local touch position was
                        // converted first.
                        if (but.HitTest(touchPos))
                        {
                            last_pressed = but;
                            but.CropArea = butDown;
                        }
                        else
                            last_pressed = null;
                    }
                    else if (item.Type == TouchEventType.Up)
                    {
                        // The frame is reset on any release, even one away from the button, so the
                        // button never stays pressed.
                        but.CropArea = butUp;
                        if (but.HitTest(touchPos) && last_pressed == but)
                        {
                            if (OnMainPressed != null)
                                OnMainPressed();
                        }
                        // Clearing after each release means the next Up needs a fresh Down on the
                        // button.
                        last_pressed = null;
                    }
                }
            }

            /// <summary>
            /// Slides the bar down out of view and hides it when done. A call made while another
            /// slide runs is dropped.
            /// </summary>
            public void AnimateOut()
            {
                if (animating)
                    return;

                // A new effect is made per call. Its EffectStopped handler clears animating, so
                // the flag cannot stay set after a finished slide.
                SlideOutEffect effect = new SlideOutEffect(this, Timings.UI_SLIDE_IN, FourWayDirection.Down, SlideOutEffectInterpolator.Linear);
                // Hiding at the end is what lets OnCityPressed tell later that the bar is out.
                effect.EffectStopped += delegate
                {
                    Visible = false;
                    animating = false;
                };
                effect.Start();
                animating = true;
            }

            /// <summary>
            /// Slides the bar up into view. It reuses the same duration as the slide out and also
            /// drops calls made while sliding.
            /// </summary>
            public void AnimateIn()
            {
                if (animating)
                    return;

                SlideInEffect effect = new SlideInEffect(this, Timings.UI_SLIDE_IN, FourWayDirection.Up, SlideInEffectInterpolator.Linear);
                effect.EffectStopped += delegate
                {
                    animating = false;
                };

                effect.Start();
                animating = true;
            }

            /// <summary>
            /// A null city, meaning a map press, brings a hidden bar back. A non-Closed city hides
            /// a visible bar. A Closed city changes nothing, so the bar stays while the billboard
            /// ignores that city too.
            /// </summary>
            public void OnCityPressed(City city)
            {
                // The Visible checks keep a repeated press from starting a slide that is already
                // done.
                if (city == null && !Visible)
                {
                    AnimateIn();
                }
                else if (city != null && Visible && city.Type != Game.CityType.Closed)
                {
                    AnimateOut();
                }
            }
        }

        /// <summary>
        /// The top billboard with the city's name, opera, game type, resources, time limit, reward
        /// icon, score, weather and a Play button. It starts hidden and slides down when a playable
        /// city is chosen.
        /// </summary>
        class CityInfoTable : ImageBox
        {
            /// <summary>
            /// Raised with the stored selected city when Play is pressed and released over the
            /// button.
            /// </summary>
            public event ChooseCityEvent OnCityPlayPressed;

            /// <summary>
            /// Same guard as in MapTable, but here the two effects are created once in the
            /// constructor and reused.
            /// </summary>
            bool animating = false;
            ImageBox last_pressed = null;

            ImageBox price = new ImageBox();

            ImageBox but = new ImageBox();
            ImageBox weather = new ImageBox();
            Label CityName = new Label();
            Label CityGameType = new Label();
            Label CityResources = new Label();
            Label CityTimeLimit = new Label();
            Label CityPrice = new Label();
            Label CityScore = new Label();
            Label CityOpera = new Label();
            Label butText = new Label();

            /// <summary>
            /// Effects built once and restarted by AnimateIn and AnimateOut. Their EffectStopped
            /// handlers, set in the constructor, clear animating.
            /// </summary>
            SlideInEffect sin;
            SlideOutEffect sout;
            ImageRect butDown, butUp;

            float scale_xy;

            /// <summary>
            /// The last city shown. Play passes this value, and OnCityPressed updates it.
            /// </summary>
            City selected = null;

            /// <summary>
            /// Set by the scene constructor before a CityInfoTable is built. The constructor reads
            /// all four.
            /// </summary>
            public static ImageAsset long_strings;
            public static ImageAsset buttons;
            public static ImageAsset meteo_icons;
            public static ImageAsset prof_hud_icons;

            /// <summary>
            /// Builds the effects, sizes the board from its image and centres it at the top of the
            /// viewport, hidden. It then lays out the button, weather and reward icons and the
            /// labels relative to the board size.
            /// </summary>
            public CityInfoTable(float scale_xy = 1.5f)
            {
                this.scale_xy = scale_xy;
                // The board slides in moving down and out moving up, from the top edge where it
                // sits.
                sin = new SlideInEffect(this, Timings.UI_SLIDE_IN, FourWayDirection.Down, SlideInEffectInterpolator.Linear);
                sout = new SlideOutEffect(this, Timings.UI_SLIDE_IN, FourWayDirection.Up, SlideOutEffectInterpolator.Linear);
                // Only the slide out hides the board. Visible is what OnCityPressed reads to
                // decide whether to slide out.
                sout.EffectStopped += delegate
                {
                    Visible = false;
                    animating = false;
                };

                sin.EffectStopped += delegate
                {
                    animating = false;
                };


                Image = long_strings;
                SetSize(Image.Width * scale_xy, Image.Height * scale_xy);
                // Centred horizontally with its top at the viewport's top.
                SetPosition(AppMain.viewport.Width * 0.5f - Width * 0.5f, 0);
                // The board starts hidden, so the first playable city press triggers AnimateIn.
                Visible = false;

                but.Image = buttons;
                // Same two-frame sheet layout as the bar's button: the left half is released and
                // the right half is pressed.
                int w = but.Image.Width / 2;
                int h = but.Image.Height;

                butDown = new ImageRect(w, 0, w, h);
                butUp = new ImageRect(0, 0, w, h);
                
                // Set before SetLabels, since butText copies the button's size and position.
                but.SetSize(w * (scale_xy * 1.5f), h * scale_xy);
                // Centred horizontally with a small shift right, and raised from the bottom edge.
                but.SetPosition(Width / 2 - but.Width / 2 + 5 * scale_xy, Height - but.Height - 15 * scale_xy);
                but.CropArea = butUp;

                but.TouchResponse = false;
                weather.TouchResponse = false;
                weather.Image = meteo_icons;
                // The weather sheet holds four frames stacked vertically, so one frame is a
                // quarter of the image height. UpdateData crops the row for the city's weather.
                weather.SetSize(weather.Image.Width * (scale_xy*0.8f), (weather.Image.Height / 4) * (scale_xy*0.8f));
                // Centred under the name labels, with the same small shift right as the button.
                weather.SetPosition(Width / 2 + 5 * scale_xy - weather.Width / 2, 60 * scale_xy + 45 * scale_xy);

                price.TouchResponse = false;
                price.Image = prof_hud_icons;
                int px = price.Image.Width;
                // The profession icon sheet holds six frames stacked vertically. The reward icon
                // shows one of them, and UpdateData positions it.
                int py = price.Image.Height / 6;
                price.SetSize(px * scale_xy, py * scale_xy);

                // The labels are sized from Width, so they must come after SetSize above.
                SetLabels();


                // The button goes in first and butText last, so the text draws on top of the
                // button.
                AddChildLast(but);
                AddChildLast(price);
                AddChildLast(weather);
                AddChildLast(CityName);
                AddChildLast(CityOpera);
                AddChildLast(CityPrice);
                AddChildLast(CityGameType);
                AddChildLast(CityResources);
                AddChildLast(CityScore);
                AddChildLast(CityTimeLimit);
                AddChildLast(butText);
                
            }

            /// <summary>
            /// Sets fonts, alignment, size and position for each label. Positions are offsets in
            /// unscaled pixels times scale_xy, all below a top margin sy.
            /// </summary>
            void SetLabels()
            {
                // The name and opera labels use a GoodDog font sized to the asset scale. The stats
                // use the shared 13-size font and the button text the 15-size font.
                UIFont lblfont = new UIFont("/Application/Assets/fonts/GoodDog.ttf", (int)(Game.resource.AssetScale * 19), FontStyle.Regular);
                UIFont smallFont = Game.resource.font._13;
                UIFont butfont = Game.resource.font._15;
                // sx is the common left inset. sy is a vertical offset added to every row.
                float sx = 10 * scale_xy;
                float sy = 45 * scale_xy;

                CityName.TouchResponse = false;
                CityName.Font = lblfont;
                CityName.HorizontalAlignment = HorizontalAlignment.Center;
                CityName.VerticalAlignment = VerticalAlignment.Middle;
                // Height is the font's line height plus a margin, so each label fits one line.
                CityName.SetSize(Width - 5 * scale_xy, lblfont.GetFont().Metrics.Height + 5 * scale_xy);
                CityName.SetPosition(sx, 10 * scale_xy + sy);

                CityOpera.TouchResponse = false;
                CityOpera.Font = lblfont;
                CityOpera.HorizontalAlignment = HorizontalAlignment.Center;
                CityOpera.VerticalAlignment = VerticalAlignment.Middle;
                CityOpera.SetSize(Width - 5 * scale_xy, lblfont.GetFont().Metrics.Height + 5 * scale_xy);
                // The opera label sits far below the stat rows, near the button.
                CityOpera.SetPosition(sx, 205 * scale_xy + sy);


                CityGameType.TouchResponse = false;
                CityGameType.Font = Game.resource.font._19;
                CityGameType.HorizontalAlignment = HorizontalAlignment.Center;
                CityGameType.VerticalAlignment = VerticalAlignment.Middle;
                CityGameType.SetSize(Width - 5 * scale_xy, lblfont.GetFont().Metrics.Height + 5 * scale_xy);
                CityGameType.SetPosition(sx, 45 * scale_xy + sy);

                CityResources.TouchResponse = false;
                CityResources.Font = smallFont;
                CityResources.HorizontalAlignment = HorizontalAlignment.Left;
                CityResources.VerticalAlignment = VerticalAlignment.Middle;
                CityResources.SetSize(Width - 5 * scale_xy, smallFont.GetFont().Metrics.Height + 5 * scale_xy);
                CityResources.SetPosition(sx + 15 * scale_xy, 115 * scale_xy + sy);

                CityTimeLimit.TouchResponse = false;
                CityTimeLimit.Font = smallFont;
                CityTimeLimit.HorizontalAlignment = HorizontalAlignment.Left;
                CityTimeLimit.VerticalAlignment = VerticalAlignment.Middle;
                CityTimeLimit.SetSize(Width - 5 * scale_xy, smallFont.GetFont().Metrics.Height + 5 * scale_xy);
                CityTimeLimit.SetPosition(sx + 15 * scale_xy, 135 * scale_xy + sy);

                CityPrice.TouchResponse = false;
                CityPrice.Font = smallFont;
                CityPrice.HorizontalAlignment = HorizontalAlignment.Left;
                CityPrice.VerticalAlignment = VerticalAlignment.Middle;
                CityPrice.SetSize(Width - 5 * scale_xy, smallFont.GetFont().Metrics.Height + 5 * scale_xy);
                CityPrice.SetPosition(sx + 15 * scale_xy, 155 * scale_xy + sy);

                CityScore.TouchResponse = false;
                CityScore.Font = smallFont;
                CityScore.HorizontalAlignment = HorizontalAlignment.Left;
                CityScore.VerticalAlignment = VerticalAlignment.Middle;
                CityScore.SetSize(Width - 5 * scale_xy, smallFont.GetFont().Metrics.Height + 5 * scale_xy);
                CityScore.SetPosition(sx + 15 * scale_xy, 175 * scale_xy + sy);

                butText.TouchResponse = false;
                butText.Font = butfont;
                butText.HorizontalAlignment = HorizontalAlignment.Center;
                butText.VerticalAlignment = VerticalAlignment.Middle;
                butText.SetSize(but.Width, but.Height);
                butText.SetPosition(but.X,but.Y);
                // The button text is localized once here, unlike the other labels, which
                // UpdateData refills for each city.
                butText.Text = Game.localization.GetValue("Play");
            }

            /// <summary>
            /// Refills every label and the weather and reward icons for the given city. It is
            /// called only with a non-null, non-Closed city.
            /// </summary>
            private void UpdateData(City city)
            {
                string[] operaNames = new string[] { "Madama Butterfly", "Carmen", "Aida", "Valkiria", "Salome" };
                string[] gameType = new string[] { "Battleground", "Survive" };

                // The name is the enum identifier in upper case, not a localized string.
                CityName.Text = city.CityName.ToString().ToUpper();
                CityOpera.Text = operaNames[(int)city.Opera];
                // The score is appended after the localized word and a space. The time limit and
                // resources below get no space after their keys.
                CityScore.Text = Game.localization.GetValue("Score") + " " + city.Score;
                CityPrice.Text = Game.localization.GetValue("Reward");
                CityGameType.Text = Game.localization.GetValue(gameType[(int)city.GameType]);
                // A time limit of 0 or less is shown as " No". A positive value is shown in
                // minutes.
                CityTimeLimit.Text = Game.localization.GetValue("TimeLimit") + (city.TimeLimit > 0 ? city.TimeLimit.ToString() + " min": " No");
                CityResources.Text = Game.localization.GetValue("Resources") + city.Resources;

                // Weather value n crops row n of the four-row sheet, so weather values must be 0
                // to 3.
                int weatherheight = weather.Image.Height / 4;
                weather.CropArea = new ImageRect(0, (int)city.Weather * weatherheight, weather.Image.Width, weatherheight);

                // None and the count sentinel num_professions both mean no reward. The price icon
                // is then hidden and " No" is appended.
                if (city.Profession == Game.ProfessionType.None || city.Profession == Game.ProfessionType.num_professions)
                {
                    CityPrice.Text += " No";
                    price.Visible = false;
                }
                else
                {
                    price.Visible = true;

                    int w = price.Image.Width;
                    int h = price.Image.Height / 6;

                    // Maps a profession's integer value to its row in the icon sheet. For example,
                    // a value of 1 selects row 4, drawn from y = 4 * h. Values past index 5 would
                    // throw.
                    int[] convert = new int[]
                    {
                        0,
                        4,
                        2,
                        1,
                        3,
                        5
                    };

                    price.CropArea = new ImageRect(0, convert[(int)city.Profession] * h, w, h);
                    // The icon is placed right after the reward text plus one space, measured in
                    // the label's font, so it follows the localized word whatever its length.
                    price.SetPosition(CityPrice.X + CityPrice.Font.GetFont().GetTextWidth(CityPrice.Text + " "), CityPrice.Y);
                }
            }


            /// <summary>
            /// Same press-and-release logic as the bar's button, but on release it raises
            /// OnCityPlayPressed with the stored selected city.
            /// </summary>
            protected override void OnTouchEvent(TouchEventCollection touchEvents)
            {
                base.OnTouchEvent(touchEvents);
                foreach (TouchEvent item in touchEvents)
                {
                    Vector2 touchPos = ConvertLocalToScreen(item.LocalPosition);
                    if (item.Type == TouchEventType.Down)
                    {
                        if (but.HitTest(touchPos))
                        {
                            but.CropArea = butDown;
                            last_pressed = but;
                        }
                        else
                            last_pressed = null;
                    }
                    else if (item.Type == TouchEventType.Up)
                    {
                        // The released frame is restored on any Up, so the button does not stay
                        // pressed.
                        but.CropArea = butUp;
                        // Passes selected, not a fresh lookup, so Play starts whichever city the
                        // board last accepted.
                        if (but.HitTest(touchPos) && last_pressed == but)
                        {
                            if (OnCityPlayPressed != null)
                                OnCityPlayPressed(selected);
                        }
                    }
                }
            }

            /// <summary>
            /// Called for every Country press, before the bar's handler because it was subscribed
            /// first.
            /// </summary>
            public void OnCityPressed(City city)
            {
                // A null city hides the table. A Closed city leaves the table and selected as they
                // are, so Play starts the city that the table shows.
                if (city == null && Visible)
                {
                    AnimateOut();
                }
                else if (city != null && city.Type != Game.CityType.Closed)
                {
                    AnimateIn();
                    UpdateData(city);
                }
                if (city == null || city.Type != Game.CityType.Closed)
                    selected = city;
            }

            /// <summary>
            /// Restarts the shared slide-in effect unless a slide is already running. In that case
            /// the call is dropped, though UpdateData in OnCityPressed still refreshes the content.
            /// </summary>
            public void AnimateIn()
            {
                if (animating)
                    return;

                // The flag is set before Start so that a re-entrant call during Start is dropped.
                animating = true;
                sin.Start();
            }

            /// <summary>
            /// Restarts the shared slide-out effect, whose stop handler hides the board.
            /// </summary>
            public void AnimateOut()
            {
                if (animating)
                    return;

                animating = true;
                sout.Start();
            }
        }

        /// <summary>
        /// Returns the profession that the active profile's opera gives a city, using the same
        /// seven-per-opera map_defs block as SetupOperaSpecific. It needs no map instance and
        /// returns None for any city not among the first six entries.
        /// </summary>
        public static Game.ProfessionType GetCityProfession(Game.CityName cityName)
        {
            // For example, the opera with integer value 1 checks map_defs[7] to map_defs[12].
            int start = (int)Game.profile[Game.active_profile].opera * 7;
            int applause = start + 0;
            int cabinetmaker = start + 1;
            int electrician = start + 2;
            int producer = start + 3;
            int publ = start + 4;
            int sceneshifter = start + 5;

            // Checks run in this order, so if a city index appeared in two slots the earlier
            // profession would be returned.
            if ((int)cityName == Game.map_defs[applause])
                return Game.ProfessionType.Applause;
            else if ((int)cityName == Game.map_defs[cabinetmaker])
                return Game.ProfessionType.Cabinetmaker;
            else if ((int)cityName == Game.map_defs[electrician])
                return Game.ProfessionType.Electrician;
            else if ((int)cityName == Game.map_defs[producer])
                return Game.ProfessionType.Producer;
            else if ((int)cityName == Game.map_defs[publ])
                return Game.ProfessionType.Public;
            else if ((int)cityName == Game.map_defs[sceneshifter])
                return Game.ProfessionType.Sceneshifter;
            else
                return Game.ProfessionType.None;
        }

        /// <summary>
        /// Loads all shared images before building the widgets, since their constructors read them,
        /// then adds the widgets and wires their events.
        /// </summary>
        public ChooseCityScene() : base("Choose City Scene")
        {
            // City.Load runs before Country is built, which creates all the City objects.
            City.Load(this);
            // The order must match the RoadName enum, because Road picks its image by
            // (int)RoadName.
            Road.roadNames = new ImageAsset[]
            {
                LoadImage("/Application/Assets/images/menu/map/caminos/anchorage_seattle.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/bismark_cheyenne.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/bismark_detroit.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/cambridge_newyork.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/charleston_miami.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/charleston_neworleans.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/cheyenne_lasvegas.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/cheyenne_santafe.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/dallas_santafe.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/detroit_cambridge.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/detroit_nashville.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/dodgecity_cheyenne.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/dodgecity_dallas.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/helena_bismark.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/helena_cheyenne.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/houston_honolulu.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/lasvegas_losangeles.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/lasvegas_phoenix.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/lasvegas_sanfrancisco.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/miami_neworleans.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/nashville_charleston.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/nashville_dodgecity.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/neworleans_dallas.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/newyork_washington.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/sanfrancisco_losangeles.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/santafe_honolulu.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/santafe_phoenix.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/seattle_helena.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/seattle_sanfrancisco.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/washington_charleston.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/washington_nashville.png"),
                LoadImage("/Application/Assets/images/menu/map/caminos/dallas_houston.png")
            };

            // Set before the MapTable constructor, which reads both of these at once.
            MapTable.tabla_mapa = LoadImage("/Application/Assets/images/menu/map/tabla_mapa.png");
            MapTable.boton = LoadImage("/Application/Assets/images/menu/map/boton.png");

            // The billboard buttons reuse the bar's button image.
            CityInfoTable.long_strings = LoadImage("/Application/Assets/images/menu/map/billboard_long_strings.png");
            CityInfoTable.buttons = LoadImage("/Application/Assets/images/menu/map/boton.png");
            CityInfoTable.meteo_icons = LoadImage("/Application/Assets/images/menu/map/meteo_icons.png");
            CityInfoTable.prof_hud_icons = LoadImage("/Application/Assets/images/menu/hud/Profesiones/profesion_hud_simbolos.png");

            // All three widgets share one scale, so the positions file, the map and the tables
            // line up at any SCALE_MULTIPLIER.
            country = new Country(this, 1.5f * AppMain.SCALE_MULTIPLIER);
            mapTable = new MapTable(1.5f * AppMain.SCALE_MULTIPLIER);
            cityInfoTable = new CityInfoTable(1.5f * AppMain.SCALE_MULTIPLIER);
            
            // Added in this order, so the bar and billboard draw above the map.
            AddUIChild(country);
            AddUIChild(mapTable);
            AddUIChild(cityInfoTable);

            // Multicast handlers run in subscription order: the billboard first, then the sound,
            // then the bar.
            country.OnCityPressed += cityInfoTable.OnCityPressed;
            // A null city, meaning a background press, plays no sound. A Closed city plays a
            // refusal sound, and any other city plays a confirm sound.
            country.OnCityPressed += delegate(City city) {
                if(city != null) {
                    if(city.Type == Game.CityType.Closed) Music.PlaySound(Music.SFXSong.ButtonNo1);
                    else Music.PlaySound(Music.SFXSong.ButtonYes3);
                }
            };
            // The bar reacts to the same press after the billboard, so a playable city hides the
            // bar while the billboard slides in.
            country.OnCityPressed += mapTable.OnCityPressed;
            // The bar's button leaves for the title scene.
            mapTable.OnMainPressed += delegate
            {
                // exiting guards against a second press starting another scene change while one is
                // already under way.
                if (exiting) return;
                ChangeScene(() => new PSPTitleScene(), true);
                Music.PlaySound(Music.SFXSong.Click);
            };
            // Play starts the loading scene for the chosen city, using the same exiting guard.
            cityInfoTable.OnCityPlayPressed += (City city) =>
            {
                if (exiting) return;
                // A null city throws here instead of reaching LoadingScene.
                if(city == null) throw new Exception("La ciudad es nula desde aqui");
                ChangeScene(() => new LoadingScene(city,false), true);
                Music.PlaySound(Music.SFXSong.ButtonYes1);
            };
        }

        /// <summary>
        /// On entry the map theme music starts.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            Music.PlayTheme(Music.ThemeSong.Map, true, 1f);
        }
    }
}
