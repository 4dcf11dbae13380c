/*
 * Provides touch-gesture widgets and a city marker for the map. GestureSketcher keeps a fading
 * trail of up to 32 touch points and, on each render, turns it into soft-edged triangles drawn
 * with its own shader. StrokeRecognizer collects up to 100 points of the first touch and, on
 * release, resamples and normalizes them and scores them against template strokes.
 * GestureDetectors loads those templates from gestures.dat, owns a sketcher child whose visibility
 * it keeps in step, and records where the stroke ended. City shows one image per city state with
 * an optional profession icon, and writes game results into the active profile.
 */
namespace MELTAZO {
    using System;
    using Sce.PlayStation.Core;
    using Sce.PlayStation.Core.Graphics;
    using Sce.PlayStation.Core.Imaging;
    using Sce.PlayStation.Core.Input;
    using Sce.PlayStation.Core.Environment;
    using Sce.PlayStation.HighLevel.GameEngine2D;
    using Sce.PlayStation.HighLevel.GameEngine2D.Base;
    using Sce.PlayStation.HighLevel.UI;

    public class GestureSketcher : Widget {
        private const float lineThickness = 0.04f;
        /// <summary>
        /// Each unit of elapsed time removes 1/500 of alpha, so a vertex added at alpha 1 is gone
        /// after updates whose elapsedTime values sum to 500, for example about 32 updates of 16.
        /// </summary>
        private const float VertexLifeTime = 500f;
        /// <summary>
        /// Trail capacity. With 12 vertices per segment, the longest trail needs 31 × 12 = 372
        /// entries, which fits the 384-slot points, colors and vertex buffers.
        /// </summary>
        private const int NumVertex = 32;

        private ShaderProgram simple = new ShaderProgram("/Application/shaders/planeColor.cgx");
        private Vector4 line_color = new Vector4( 0, 1, 0, 1 );
        /// <summary>
        /// line and lineColor hold the trail oldest first; only the first drawing_vertex entries
        /// are live.
        /// </summary>
        private Vector2[] line = new Vector2[NumVertex];
        private Vector4[] lineColor = new Vector4[NumVertex];
        private Vector2[] points = new Vector2[384];
        private Vector4[] colors = new Vector4[384];
        private int drawing_vertex = 0;
        private VertexBuffer vb = new VertexBuffer(384, VertexFormat.Float2);
        private VertexBuffer cb = new VertexBuffer(384, VertexFormat.Float4);

        public GestureSketcher(bool render,float scale_xy = 1.5f) {
            // Covers the full viewport width and all of its height except a band of 75 × scale_xy,
            // which is 112.5 pixels at the default 1.5.
            this.SetSize(AppMain.viewport.Width, AppMain.viewport.Height - 75f * scale_xy );
            this.SetPosition(0,0);
        }

        /// <summary>
        /// Reduce life from the vertex in each frame, uses the elapsed time.
        /// </summary>
        /// <param name="elapsedTime">Elapsed time.</param>
        void ReduceLife(float elapsedTime) {
            // Every live vertex loses the same amount of alpha, so index 0, the oldest, reaches
            // zero first; at most one vertex is removed per call.
            for (int i = 0; i < drawing_vertex; i++) {
                lineColor[i].A -= elapsedTime / VertexLifeTime;
            }

            // Delete the points when its alpha is 0
            if (lineColor[0].A <= 0f)
                DeleteIndex(0);
        }

        /// <summary>
        /// Deletes the vertex in the given index state
        /// </summary>
        /// <param name="index">Index.</param>
        void DeleteIndex(int index = 0) {
            if (drawing_vertex <= 0)
                return;
            // Shifts the later entries left by one slot so the trail stays contiguous and in
            // order; the old last slot falls outside the live count.
            for (int i = index; i < drawing_vertex - 1; i++) {
                line[i] = line[i + 1];
                lineColor[i] = lineColor[i + 1];
            }
            drawing_vertex--;
        }

        void AddVertex(float x, float y) {
            // A full trail drops its oldest vertex, so the newest touch always has a slot.
            if (drawing_vertex >= NumVertex)
                DeleteIndex(0);
            line[drawing_vertex] = new Vector2(x, y);
            lineColor[drawing_vertex] = new Vector4(line_color.R, line_color.G, line_color.B, line_color.A);
            if (drawing_vertex == 0) {
                drawing_vertex++;
            } else {
                // A point equal to the previous one is written into the free slot but not counted,
                // so the next add overwrites it; consecutive live vertices therefore always
                // differ.
                if ((line[drawing_vertex] - line [drawing_vertex - 1]).Length() == 0) {
                    return;
                }
                drawing_vertex++;
            }
        }


        /// <summary>
        /// Constructs the line in memory to upload to the VertexBuffer and draw it
        /// Each line produces 12 points, all with same line color.
        /// </summary>
        void ConstructLine() {
            // A segment needs at least two vertices; Render draws (drawing_vertex - 1) × 12
            // vertices, which is zero for a single vertex.
            if (drawing_vertex < 2)
                return;

            int ci = 0;
            // cn is the unit normal carried over from the previous joint; the first one is the
            // perpendicular of the first segment.
            Vector2 cn = line[1] - line[0];
            cn = new Vector2(-cn.Y, cn.X);
            cn = cn.Normalize();
            for (int i = 0; i < drawing_vertex - 1; i++) {
                Vector2 p0 = line[i];
                Vector2 p1 = line[i + 1];
                Vector2 n0 = p1 - p0;
                Vector2 t0 = n0.Normalize();
                t0 = new Vector2(-t0.Y, t0.X);
                // Averaging this segment's normal with the carried one gives a mitered joint at
                // p1, so the next segment starts its edges from the same joint normal.
                Vector2 n1 = (t0 + cn) * 0.5f;
                n1 = n1.Normalize();
                Vector2 v0 = p0 + cn * lineThickness;
                Vector2 v1 = p0 - cn * lineThickness;
                Vector2 v2 = p1 + n1 * lineThickness;
                Vector2 v3 = p1 - n1 * lineThickness;

                cn = n1;
                // Edge vertices use the line color at alpha 0, while centre points use each
                // vertex's fading alpha, so blending makes the band soft at its sides and fade
                // toward its oldest end.
                Vector4 color0 = new Vector4(line_color.R,line_color.G,line_color.B, 0.0f);
                Vector4 color1 = lineColor [i];
                Vector4 color2 = lineColor [i + 1];
                // The twelve vertices form four triangles, (v0, p0, v2), (v2, p0, p1), (p0, v1,
                // p1) and (p1, v1, v3), covering both halves of the band.
                colors [ci] = color0;
                points [ci++] = v0;
                colors [ci] = color1;
                points [ci++] = p0;
                colors [ci] = color0;
                points [ci++] = v2;
                colors [ci] = color0;
                points [ci++] = v2;
                colors [ci] = color1;
                points [ci++] = p0;
                colors [ci] = color2;
                points [ci++] = p1;
                colors [ci] = color1;
                points [ci++] = p0;
                colors [ci] = color0;
                points [ci++] = v1;
                colors [ci] = color2;
                points [ci++] = p1;
                colors [ci] = color2;
                points [ci++] = p1;
                colors [ci] = color0;
                points [ci++] = v1;
                colors [ci] = color0;
                points [ci++] = v3;
            }
        }

        /// <summary>
        /// Upload the points and the color to the VertexBuffer to be drawed.
        /// </summary>
        void Upload() {
            ConstructLine();
            // The whole 384-entry arrays are uploaded; entries past the current segment count are
            // left over from earlier frames and are not drawn.
            vb.SetVertices(points);
            cb.SetVertices(colors);
            Console.WriteLine(drawing_vertex);
        }

        /// <summary>
        /// Handles the input, the touch position and the drawing.
        /// </summary>
        protected override void OnUpdate(float elapsedTime) {
            base.OnUpdate(elapsedTime);
            ReduceLife(elapsedTime);
            // Every touch in the list feeds the same trail: Down clears the trail and starts it
            // anew, and Move appends to it.
            foreach (TouchData data in MenuBase.touches) {
                if (data.Status == TouchStatus.Move) {
                    // Doubling the touch coordinates and negating Y gives the space the trail
                    // points and lineThickness are measured in, with Y pointing up.
                    AddVertex(2f * data.X, data.Y * -2f);
                } else if (data.Status == TouchStatus.Down) {
                    drawing_vertex = 0;
                    AddVertex(2f * data.X, data.Y * -2f);
                }
            }
        }

        public override bool Visible {
            set {
                // Showing or hiding the sketcher clears the trail, so an old stroke is not drawn
                // again.
                drawing_vertex = 0;
                base.Visible = value;
            }
            get {
                return base.Visible;
            }
        }

        protected override void Render() {
            base.Render();

            // An empty trail has nothing to draw, and this return also skips the upload.
            if (drawing_vertex == 0)
                return;

            GraphicsContext graphics = AppMain.glCtx;
            Upload();
            // Turns off every other state and enables alpha blending, so faded vertices blend over
            // the UI beneath them.
            graphics.Disable(EnableMode.All);
            graphics.Enable(EnableMode.Blend);
            graphics.SetBlendFunc(new BlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha));
            simple.SetAttributeBinding(0, "a_Position");
            simple.SetAttributeBinding(1, "a_Color");
            graphics.SetShaderProgram(simple);
            graphics.SetVertexBuffer(0, vb);
            graphics.SetVertexBuffer(1, cb);
            // The vertex count follows the live segments: 5 vertices give 4 segments and 48
            // vertices.
            graphics.DrawArrays(DrawMode.Triangles, 0, (drawing_vertex - 1) * 12);
        }
    }

    /// <summary>
    /// Handles the point and checks the score for each Stroke (Gestures).
    /// The Unistroke Gesture Recognition Algorithm consists of four steps: 
    /// resampling the point path [p1..pN], rotating so that the indicative angle [p1..pN]is at 0 degrees, 
    /// scaling and translating [p1…pN]to a reference square, and finally by identifying the best candidate template.
    /// </summary>
    public class StrokeRecognizer : Widget {
        // Event that handles when a profession was matched
        public event ProfessionEvent OnProfessionGestureComplete;

        /// <summary>
        /// All Profession gestures permitted by sceneHandler
        /// </summary>
        public Stroke[] Strokes = null;

        //The Stroke to draw
        private Stroke renderStroke = null;
        // Number of points to resample the data
        private int numPoints = 100;
        public int NumPoints
        {
            set {
                // Two floats per point (x, y). Setting this replaces the buffer and drops its
                // contents.
                linePoints = new float[value * 2];
                numPoints = value;
            }
            get {
                return numPoints;
            }
        }
        //The points in the current Stroke
        private int numDrawPoints = 0;
        private float[] linePoints = null;
        //The Graphics context to draw the lines
        private GraphicsContext gl = null;
        private ShaderProgram program = new ShaderProgram("/Application/shaders/planeColor.cgx");
        //The color of the line and the stroke
        private float[] lineColor = { 1, 0, 0 };
        private float[] strokeColor = { 0.5f, 0.5f, 1 };


        public StrokeRecognizer(float MinMatchValue = 0.8f) {
            gl = AppMain.glCtx;
            this.NumPoints = 100;
        }

        public void Reset() {
            numDrawPoints = 0;
        }


        /// <summary>
        /// Removes a point when the chosen index is given. 
        /// Index is not a parameter anymore 
        /// </summary>
        /// <param name="index">Index.</param>
        private void RemovePoint(int index = 0) {
            // Drops the oldest point by shifting every x,y pair left by one slot, whatever index
            // is passed.
            for (int i = 0; i < numDrawPoints - 1; i++) {
                linePoints[i * 2] = linePoints[(i + 1) * 2];
                linePoints[i * 2 + 1] = linePoints[(i + 1) * 2 + 1];
            }
            numDrawPoints--;
        }

        /// <summary>
        /// Adds point when x and y are given.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        private void AddPoint(float x, float y) {
            // Once NumPoints points (100) are held, the oldest is dropped, so only the latest part
            // of a long stroke is kept.
            if (numDrawPoints >= NumPoints)
                RemovePoint(0);
            linePoints[numDrawPoints * 2] = x;
            linePoints[numDrawPoints * 2 + 1] = y;
            numDrawPoints++;
        }

        /// <summary>
        /// Evaluate the Stroke created in the GUI with the selected gestures 
        /// Then find the most similar Stroke and show it.
        /// </summary>
        /// <returns>The stroke.</returns>
        private StrokeResult Match() {
            // Create an empty result
            StrokeResult sr = new StrokeResult();
            // Check if there are Strokes and the number of points is valid
            if (Strokes == null || numDrawPoints < 10)
                return sr;

            // Get all data and normalize it for comparisson
            float[] strokedata = new float[numDrawPoints * 2];
            // Only the live prefix of linePoints is copied, so the stroke sees exactly
            // numDrawPoints pairs.
            for (int i = 0; i < strokedata.Length; i++)
                strokedata[i] = linePoints[i];
            Stroke st = new Stroke(-1, strokedata, 0, true);
            // The stroke is resampled to GestureDetectors.NumSamples points, as the templates are,
            // so points can be compared one by one with the templates.
            st.Resample(GestureDetectors.NumSamples);
            // These steps repeat what GestureDetectors applies to each template, in the same
            // order, so input and templates are compared on equal terms.
            st.Normalize();
            st.Translate(0, 0);
            st.Scale(1, 1);

            // Evaluate the Stroke with the gestures
            for (int i = 0; i < Strokes.Length; i++) {
                // Each template's similarity is lowered by its handicap. A template wins only when
                // its adjusted value beats the best so far, so on a tie the earlier template is
                // kept. For example, similarities 0.9 and 0.85 with handicaps 0.2 and 0 give 0.7
                // and 0.85, and the second template wins.
                float value = Strokes[i].Similarity(st) - Strokes[i].Handicap;
                if (value > sr.Score) {
                    sr.Score = value;
                    sr.Stroke = Strokes[i];
                    renderStroke = sr.Stroke;
                }
            }
            renderStroke = st;
            return sr;
        }


        protected override void OnUpdate(float elapsedTime) {
            base.OnUpdate(elapsedTime);
            if (MenuBase.touches.Count > 0) {
                TouchData td = MenuBase.touches[0];
                // Only the first listed touch is tracked, and only when its ID is 0. Down is not
                // handled, so points collect from the first Move.
                if (td.ID == 0 && td.Status == TouchStatus.Move)
                    AddPoint(td.X * 2, td.Y * -2);
                else if (td.ID == 0 && td.Status == TouchStatus.Up) {
                    // On release the stroke is scored; the event fires only for a match whose
                    // Raise flag is set, and only when a handler is attached.
                    StrokeResult sr = Match();
                    if (sr.Stroke != null && sr.Stroke.Raise && OnProfessionGestureComplete != null) {
                        // Stroke IDs are their order in gestures.dat, so this table maps template
                        // 0 to Applause, 1 to Public and so on, in the same order as the table in
                        // GestureDetectors.
                        Game.ProfessionType[] professionByStrokeId = {
                            Game.ProfessionType.Applause, Game.ProfessionType.Public, Game.ProfessionType.Electrician,
                            Game.ProfessionType.Cabinetmaker, Game.ProfessionType.Producer, Game.ProfessionType.Sceneshifter,
                        };
                        OnProfessionGestureComplete(professionByStrokeId[sr.Stroke.ID]);
                    }
                    // Points are cleared after every release, matched or not, so the next stroke
                    // starts empty.
                    numDrawPoints = 0;
                }
            }
        }

        protected override void Render() {
            base.Render();
        }
    }

    /// <summary>
    /// Sub class for the StrokeRecognizer with predefined Strokes and drawing of the stroke created.
    /// </summary>
    public class GestureDetectors : StrokeRecognizer {

        /// <summary>
        /// The point count that every template and every input stroke is resampled to before
        /// comparison.
        /// </summary>
        public const int NumSamples = 30;
        public const float DblTapDistance = 100f;

        public override bool Visible {
            set {
                // Changing visibility also clears the collected points and shows or hides the
                // sketcher, which clears its trail.
                base.Visible = value;
                Reset();
                if (sketcher != null) {
                    sketcher.Visible = value;
                }
            }
            get {
                return base.Visible;
            }
        }

        public float x_position = 0;
        private GestureSketcher sketcher = null;

        /// <summary>
        /// Predefined Strokes loaded from a text file (gestures.dat).
        /// </summary>
        public GestureDetectors(bool enable_all = false, bool use_sketch = true, float scale_xy = 1.5f) : base(0.8f) {
            sketcher = new GestureSketcher(use_sketch, scale_xy);
            AddChildLast(sketcher);
            // Starts hidden; because sketcher already exists, this also hides it and clears its
            // trail.
            this.Visible = false;
            //Load gestures from the text file
            string filename = "/Application/Assets/gestures.dat";
            if (System.IO.File.Exists(filename)) {
                System.IO.StreamReader theReader = new System.IO.StreamReader(filename);
                string temp = theReader.ReadToEnd();
                theReader.Close();

                // Once comments, CR-LF pairs and spaces are stripped, the text is a ';'-separated
                // list that alternates a handicap and a comma-separated coordinate list. For
                // example, "0.1;1,2,3,4;" yields one template with handicap 0.1 and data 1,2,3,4.
                temp = RemoveComments(temp).Replace("\r\n", "").Replace(" ", "");

                string[] tempStr = temp.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // There are two parts per template, so the template count is half the number of
                // parts.
                Strokes = new Stroke[tempStr.Length / 2];
                Game.ProfessionType[] professionByStrokeId = {
                    Game.ProfessionType.Applause, Game.ProfessionType.Public, Game.ProfessionType.Electrician,
                    Game.ProfessionType.Cabinetmaker, Game.ProfessionType.Producer, Game.ProfessionType.Sceneshifter,
                };
                for (int i = 0; i < tempStr.Length; i += 2) {
                    string[] subStr = tempStr[i + 1].Split(new char[] { ',' }, StringSplitOptions.None);

                    float[] data = new float[subStr.Length];
                    float handicap = float.Parse(tempStr[i]);
                    for (int ii = 0; ii < subStr.Length; ii++)
                        data[ii] = float.Parse(subStr[ii]);
                    // A template is enabled when the active profile has unlocked its profession
                    // (value 1); otherwise enable_all decides.
                    Strokes[i / 2] = new Stroke(i/2, data, handicap, Game.profile[Game.active_profile].professions[(int)professionByStrokeId[i/2]] == 1 ? true : enable_all);
                    // Each template is reduced to NumSamples points and normalized the same way
                    // Match treats the input.
                    Strokes[i / 2].Resample(NumSamples);
                    Strokes[i / 2].Normalize();
                    Strokes[i / 2].Translate(0, 0);
                    Strokes[i / 2].Scale(1, 1);
                }
            }
        }

        protected override void OnUpdate(float elapsedTime) {
            if (MenuBase.touches.Count > 0) {
                TouchData td = MenuBase.touches[0];
                // The release position is stored before base.OnUpdate runs Match, so a
                // gesture-complete handler can already read where the stroke ended.
                if (td.ID == 0 && td.Status == TouchStatus.Up) x_position = td.X;
            }
            base.OnUpdate(elapsedTime);
        }

        private string RemoveComments(string text) {
            string tempStr = text;
            bool found = false;
            do {
                // Remove multi-line comments of the form /* .... */
                int start = tempStr.IndexOf("/*");
                if (start > -1) {
                    int end = tempStr.IndexOf("*/", start);
                    if (end > -1) {
                        tempStr = tempStr.Remove(start, end + 2 - start);
                        found = true;
                    } else
                        found = false;
                } else
                    found = false;
            } while (found);

            found = false;
            do {
                // Remove single-line comments of the form // ....
                int start = tempStr.IndexOf("//");
                if (start > -1) {
                    int end = tempStr.IndexOf("\n", start);
                    if (end > -1) {
                        tempStr = tempStr.Remove(start, end + 1 - start);
                        found = true;
                    } else
                        found = false;
                } else
                    found = false;
            } while (found);

            return tempStr;
        }
    }

    /// <summary>
    /// City, test.
    /// </summary>
    public class City : ImageBox {
        public event CityTypeChangeEvent OnCityTypeChanged;

        private float scale_xy = 1.5f;
        private Game.CityName _cityName = Game.CityName.anchorage;
        private Game.ProfessionType _profession = Game.ProfessionType.None;
        private Game.CityType _type = Game.CityType.None;
        /// <summary>
        /// Shared by all cities and filled by Load. Until Load runs, setting Type keeps the current
        /// image and setting Profession adds no icon.
        /// </summary>
        private static ImageAsset[] _cityTypes;
        private static ImageAsset professions;
        public Game.OperaType Opera = Game.OperaType.Aida;
        public Game.GameType GameType = Game.GameType.Conquest;
        public Game.WeatherType Weather = Game.WeatherType.Sunny;
        public int TimeLimit = 6 /* Minutes */;
        public int Resources = 300;

        public int NumTowers {
            get {
                return Game.TowerCount[(int)_cityName];
            }
        }

        public Game.ProfessionType Profession {
            get {
                return _profession;
            }

            set {
                // num_professions is a count rather than a profession, so assigning it changes
                // nothing.
                if (value != Game.ProfessionType.num_professions) {
                    _profession = value;
                    // None removes and disposes the icon; any other profession creates the icon if
                    // needed and crops it again.
                    if(_profession == Game.ProfessionType.None && imb != null) {
                        RemoveChild(imb);
                        imb.Dispose();
                        imb = null;
                    } else if(_profession != Game.ProfessionType.None){
                        if (professions == null)
                            return;
                        if (imb == null)
                            imb = new ImageBox();
                        imb.TouchResponse = false;
                        imb.Image = professions;
                        int width = professions.Width;
                        // The icon sheet is a vertical strip with one equal-height row per
                        // profession, so each row's height is the sheet height divided by
                        // num_professions.
                        int height = professions.Height / (int)Game.ProfessionType.num_professions;
                        imb.SetSize(width * (scale_xy * 0.75f), height * (scale_xy * 0.75f));
                        // Placed to the left of the city, with its bottom aligned to the city's
                        // bottom.
                        imb.SetPosition(-imb.Width, this.Height - imb.Height);
                        // Numbers to map correctly at the top icons
                        int[] conv = { 0, 4, 2, 1, 3, 5 };
                        // The row is chosen through conv: profession index 1 uses row 4, so the
                        // crop starts at y = 4 × height.
                        imb.CropArea = new ImageRect(0, height * conv[(int)_profession], width, height );
                        AddChildLast(imb);
                    }
                }
            }
        }
        ImageBox imb = null;

        /// <summary>
        /// The name of the city.
        /// </summary>
        public Game.CityName CityName {
            get {
                return _cityName;
            }
        }

        /// <summary>
        /// Gets the score.
        /// </summary>
        public int Score {
            get {
                return Game.profile[Game.active_profile].city_points[(int)_cityName];
            }
        }

        /// <summary>
        /// Gets or sets the type of the city.
        /// </summary>
        public Game.CityType Type {
            get {
                return _type;
            }

            set {
                // Handlers are told before the type changes, while Type still returns the old
                // value.
                if (OnCityTypeChanged != null)
                    OnCityTypeChanged(value);
                // The centre is taken before resizing and the position is set back from it
                // afterwards, so the image grows or shrinks around a fixed centre. For example, X
                // 100 and width 40 give centre 120, and a new width of 60 puts X at 90.
                float cx = this.Width * 0.5f + this.X;
                float cy = this.Height * 0.5f + this.Y;
                _type = value;
                if (_cityTypes != null) {
                    // _cityTypes is indexed by CityType, so the image order in Load must follow
                    // the enum order.
                    Image = _cityTypes[(int)_type];
                    this.SetSize(Image.Width * scale_xy, Image.Height * scale_xy);
                }
                cx -= this.Width * 0.5f;
                cy -= this.Height * 0.5f;
                this.SetPosition(cx, cy);
                // The height may have changed, so the icon is anchored again to the new bottom
                // edge.
                if (imb != null) {
                    imb.SetPosition(-imb.Width, this.Height - imb.Height);
                }
            }
        }

        public static void Load(MenuBase container) {
            _cityTypes = new ImageAsset[] {
                container.LoadImage(AppMain.menu_folder + "map/accesible.png"),
                container.LoadImage(AppMain.menu_folder + "map/no_accesible.png"),
                container.LoadImage(AppMain.menu_folder + "map/ganado.png"),
                container.LoadImage(AppMain.menu_folder + "map/perdido.png"),
            };
            professions = container.LoadImage(AppMain.menu_folder + "hud/Profesiones/profesion_hud_simbolos_map.png");
        }

        public City(Game.CityName name, Game.ProfessionType profession = Game.ProfessionType.None, float scale_xy=1.5F) {
            this.scale_xy = scale_xy;
            // The type is set first, so the city already has its final size when Profession
            // positions the icon against its height. No OnCityTypeChanged handler can be attached
            // yet at this point.
            this.Type = Game.CityType.Closed;
            _cityName = name;
            this.Profession = profession;
            this.Visible = !AppMain.HIDE_CITIES;
        }

        public void SaveData(Game.CityType type, int new_score) {
            Game.Profile p = Game.profile[Game.active_profile];
            // Keeps the best score: a stored 500 and a new 300 leave 500.
            p.city_points[(int)this.CityName] = new_score > p.city_points[(int)this.CityName] ? new_score : p.city_points[(int)this.CityName];
            // Won is final; any other stored state is replaced by the new type.
            p.city_types[(int)this.CityName] = p.city_types[(int)this.CityName] == Game.CityType.Won ? Game.CityType.Won : type;
            if(this.Profession != Game.ProfessionType.None)
                p.professions[(int)this.Profession] = type == Game.CityType.Won ? 1 : p.professions[(int)this.Profession];
            p.last_played_city = this._cityName;
            //Adds a new city as played to use it for the option to restart the last played city.
        }
    }
}
