/*
 * Effect widgets for the match screen. Two weather layers drift many sprite units across the view.
 * A fire swarm and a falling bag run once and raise an event when done, and a hint billboard
 * slides in, waits and slides out. Each class builds its sprites in its constructor from images
 * loaded through the given container, then advances them in Update or OnUpdate. The weather layers
 * move partly by fixed steps per update. The one-shot widgets stay hidden until Start or Show and
 * hide themselves when finished.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;



namespace MELTAZO
{
		/// <summary>
		/// Keeps 250 sprite units swaying sideways as they fall, and wraps each back above the top
		/// once it passes the bottom.
		/// </summary>
		public class SnowAnimation : WeatherAnimation
		{
			float height;
			UISprite sprite = new UISprite (250);
			int RowCount = 15, ColCount = 15;
			float x_epsilon = 5, y_epsilon = 0.15f;
			float TotalElapsedTime = 0;
			float AnimationTime = 3000;
			float[] x_axis = null;
			float[] t_offset = null;
			/// <summary>
			/// Units sit on a grid of w/15 by h/15 cells, shifted up by the full height so they
			/// start above the view. x cycles over 15 columns and y grows by one every 15 units, so
			/// 250 units fill rows 0 to 16. Each unit gets a random offset inside its cell and a
			/// random scale of 0.30 to 0.99.
			/// </summary>
			public SnowAnimation (MenuBase container, float w, float h, float scale_xy)
			{
				height = h;
				sprite.Image = container.LoadImage ("/Application/Assets/images/backgrounds/common/fire.png");
				sprite.ShaderType = ShaderType.Texture;
				sprite.SetPosition (0, 0);
				float sprite_height = sprite.Image.Height;
				float sprite_width = sprite.Image.Width;
				float w_offset = w / ColCount;
				float h_offset = h / RowCount;
				Random r = new Random ();
				x_axis = new float[sprite.UnitCount];
				t_offset = new float[sprite.UnitCount];
				for (int i = 0; i < sprite.UnitCount; i++) {
					int x = i % ColCount;
					int y = i / RowCount;
					float offsetX = r.Next ((int)(w_offset * 100)) * 0.01f;
					float offsetY = r.Next ((int)(h_offset * 100)) * 0.01f;
					float scale = (r.Next (70) + 30) * 0.01f;
					UISpriteUnit ss = sprite.GetUnit (i);
					ss.SetSize (sprite_width * scale, sprite_height * scale);					
					ss.SetPosition (-ss.Width / 2 + x * w_offset + offsetX, -ss.Height / 2 + y * h_offset + offsetY - height);
					// x_axis keeps each unit's base X for the sway, and t_offset keeps a random
					// phase of 0 to 0.99 cycles.
					x_axis [i] = ss.X;
					t_offset [i] = r.Next (100) * 0.01f;
				}
				AddChildLast (sprite);			
			}
			public override void Update (float elapsedTime)
			{
				TotalElapsedTime += elapsedTime;
				if (TotalElapsedTime >= AnimationTime)
					TotalElapsedTime = 0;
				// t runs from 0 to 1 over each 3000 ms cycle. A unit's X is its base plus 5 times
				// cos(2π(t + phase)), so it swings up to 5 either side. Y falls a fixed 0.15 per
				// update regardless of elapsed time.
				float t = TotalElapsedTime / AnimationTime;
				float T = FMath.PI * 2;
				for (int i = 0; i < sprite.UnitCount; i++) {	
					float offset = FMath.Cos (T * (t + t_offset [i]));
					UISpriteUnit ss = sprite.GetUnit (i);
					ss.SetPosition (x_axis [i] + offset * x_epsilon, ss.Y + y_epsilon);
					// Below the bottom edge a unit jumps to just above the top, and its X keeps
					// following the sway.
					if (ss.Y > height)
						ss.Y = -ss.Height;
				}
			}
		}

		/// <summary>
		/// Moves 250 drop sprites diagonally down and to the left, and puts each back at its start
		/// point once it passes the bottom.
		/// </summary>
		public class RainAnimation : WeatherAnimation
		{
			float height;
			float[] pos;
			UISprite sprite = new UISprite (250);
			int RowCount = 15, ColCount = 15, ColsOffset = 2;
			float x_epsilon = -5.05f, y_epsilon = 5.15f;
			float TotalElapsedTime = 0;
			float AnimationTime = 3000;
			public RainAnimation (MenuBase container, float w, float h, float scale_xy)
			{
				height = h;
				sprite.Image = container.LoadImage ("/Application/Assets/images/backgrounds/common/lluvia.png");
				sprite.ShaderType = ShaderType.Texture;
				sprite.SetPosition (0, 0);
				float sprite_height = sprite.Image.Height;
				float sprite_width = sprite.Image.Width;
				float w_offset = w / ColCount;
				float h_offset = h / RowCount;
				Random r = new Random ();
				pos = new float[sprite.UnitCount * 2];
				for (int i = 0; i < sprite.UnitCount; i++) {
					// ColsOffset shifts every column two cells to the right. With w = 960 a cell
					// is 64 wide, so the first column starts near x = 128.
					int x = i % ColCount + ColsOffset;
					int y = i / RowCount;
					float offsetX = r.Next ((int)(w_offset * 100)) * 0.01f;
					float offsetY = r.Next ((int)(h_offset * 100)) * 0.01f;	
					UISpriteUnit ss = sprite.GetUnit (i);
					ss.SetSize (sprite_width, sprite_height);					
					ss.SetPosition (-ss.Width / 2 + x * w_offset + offsetX, -ss.Height / 2 + y * h_offset + offsetY - height);
					// pos stores each unit's start X and Y as a pair at indices 2i and 2i+1; this
					// is the point the unit returns to.
					pos [i * 2] = ss.X;
					pos [i * 2 + 1] = ss.Y;
				}
				AddChildLast (sprite);
			}
			public override void Update (float elapsedTime)
			{
				TotalElapsedTime += elapsedTime;
				if (TotalElapsedTime >= AnimationTime)
					TotalElapsedTime = 0;
				for (int i = 0; i < sprite.UnitCount; i++) {
					UISpriteUnit ss = sprite.GetUnit (i);
					// Each update moves a drop by a fixed -5.05 in X and 5.15 in Y, not scaled by
					// elapsed time.
					ss.SetPosition (ss.X + x_epsilon, ss.Y + y_epsilon);
					if (ss.Y > height) {
						ss.SetPosition (pos [i * 2], pos [i * 2 + 1]);
					}
				}
			}
		}
		
    /// <summary>
    /// Moves 25 flame sprites toward random targets for a fixed time after Start, then hides itself
    /// and raises OnFireEnd.
    /// </summary>
    public class FireAnimation : Widget
    {
        Random r = new Random();
        public event ActionEvent OnFireEnd = null;
		float[] dests = null;

        UISprite sprite = new UISprite(25);
		float Speed = 0.1f;
		float TotalElapsedTime = 0;
        public FireAnimation(MenuBase container, float scale_xy = 1.5f)
        {
            ImageAsset img = container.LoadImage("/Application/Assets/images/backgrounds/common/fire.png");
            Visible = false;

            // The widget covers the viewport above a bottom strip of 75 * scale_xy and is centred
            // in that area. With scale 1.5 the strip is 112.5 high.
            SetSize(AppMain.viewport.Width, AppMain.viewport.Height - 75 * scale_xy);
            SetPosition(AppMain.viewport.Width / 2 - Width / 2, (AppMain.viewport.Height - 75 * scale_xy) / 2 - (Height/2));

			sprite.Image = img;
			sprite.ShaderType = ShaderType.Texture;
			dests = new float[sprite.UnitCount*2];

			for (int i = 0; i < sprite.UnitCount; ++i)
            {
                float X = r.Next((int)Width), Y = r.Next((int)Height);
                // Scale is 0.5 * scale_xy plus up to 500 * scale_xy thousandths. With 1.5 that
                // gives 0.75 to 1.499 times the image size.
                float scale = r.Next((int)(500 * scale_xy)) * 0.001f + 0.5f * scale_xy;
				
                var sprite_unit = sprite.GetUnit (i);
                sprite_unit.SetSize(sprite.Image.Width * scale, sprite.Image.Height * scale);
                sprite_unit.SetPosition (X, Y);
				// dests holds each unit's current target as an X, Y pair at 2i and 2i+1, both
				// inside the widget.
				dests [i * 2] = r.Next ((int)Width);
				dests [i * 2 + 1] = r.Next ((int)Height);
            }
		
			RootUIElement.AddChildLast (sprite);

        }
        /// <summary>
        /// Only shows the widget and restarts the timer; the sprites carry on from wherever they
        /// stopped.
        /// </summary>
        public void Start()
        {
            Visible = true;
			TotalElapsedTime = 0;
        }
        /// <summary>
        /// Called by OnUpdate when the time runs out, or directly by callers. OnFireEnd fires on
        /// every call either way.
        /// </summary>
        public void Stop()
        {
            Visible = false;
            if (OnFireEnd != null)
                OnFireEnd();
        }
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            if (Visible)
            {
				TotalElapsedTime += elapsedTime;
				// Once PROFESSION_ACTIVATION_TIME has passed the widget stops, but the movement
				// loop below still runs for this frame.
				if (TotalElapsedTime >= Timings.PROFESSION_ACTIVATION_TIME)
				{				
					Stop ();
				}
			
				for (int i = 0; i < sprite.UnitCount; ++i)
				{	
					var sprite_unit = sprite.GetUnit (i);
					float posX =sprite_unit.X; 
					float posY = sprite_unit.Y;
					float destX = dests[i*2];
					float destY = dests[i*2+1];
				
					// Each unit steps Speed * elapsedTime along the unit vector toward its target;
					// at 16 ms the step is 1.6. A new random target is picked once the distance,
					// measured before the step, is 2 or less.
					float dX = destX - posX;
					float dY = destY - posY;
					float D = FMath.Sqrt (dX * dX + dY * dY);				
					dX = dX / D;
					dY = dY / D;
					dX = dX * Speed * elapsedTime;
					dY = dY * Speed * elapsedTime;
					sprite_unit.SetPosition (posX + dX, posY + dY);
					if (D <= 2)
					{
						dests [i * 2] = r.Next ((int)Width);
						dests [i * 2 + 1] = r.Next ((int)Height);
					}
				}							
            }
        }
    }

    /// <summary>
    /// Drops a six-frame sprite from above the screen to the bottom strip, plays its frames once
    /// and hides.
    /// </summary>
    public class SceneShiftBag : Panel
    {
        public event ActionEvent OnAnimationStopped = null;
        public int Owner { get; set; }
        UISprite sprite = new UISprite(1);
        ImageAsset asset = null;
        float scale_xy;
		float YStep = 0.001f;
		float YStepAccum = 0;
		float TotalElapsedTime = 0;
		float TotalAnimTime = 1000;
		UISpriteUnit unit = null;
        public SceneShiftBag(MenuBase container, float scale_xy = 1.5f)
        {
            asset = container.LoadImage("/Application/Assets/images/professions/prof_04.png");
            Visible = false;
            TouchResponse = false;
            this.scale_xy = scale_xy;

            unit = sprite.GetUnit(0);

			sprite.Image = asset;
			sprite.ShaderType = ShaderType.Texture;

			// The image is a strip of six equal frames, so one frame is a sixth of its width. The
			// panel is two frames wide with the sprite centred in it.
			unit.SetSize (asset.Width / 6 * scale_xy, asset.Height * scale_xy);
			
            SetSize(unit.Width * 2, unit.Height);

			sprite.SetPosition(Width * 0.5f - unit.Width * 0.5f, 0);

			RootUIElement.AddChildLast (sprite);
        }
        /// <summary>
        /// Centres the bag on screen_x just above the top edge and shows the first frame (U 0 to
        /// 1/6).
        /// </summary>
        public void Start(float screen_x)
        {
			Visible = true;
			SetPosition(screen_x - Width * 0.5f, -Height);
			unit.U1 = 0;
			unit.V1 = 0;
			unit.U2 = ((float)1 / 6);
			unit.V2 = 1;
			YStepAccum = 0;
			TotalElapsedTime = 0;
        }
        public void Stop()
        {
            if (OnAnimationStopped != null)
                OnAnimationStopped();
            Visible = false;
        }
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            if (Visible)
            {
                // While the bag is above the bottom strip its fall speeds up. YStepAccum grows by
                // 0.001 * elapsedTime each update and the move is YStepAccum * elapsedTime, so at
                // 16 ms steps the moves are 0.256, 0.512, 0.768 and so on.
                if (Y < AppMain.viewport.Height - Height - 75 * scale_xy)
                {
					YStepAccum += YStep * elapsedTime;
					SetPosition(X, Y + YStepAccum * elapsedTime);
                }
                else
                {
					// Once landed, the six frames are spread over 1000 ms, about 166.7 ms each. At
					// 400 ms Frame is 2 and U runs from 1/3 to 1/2. At 1000 ms, Stop raises
					// OnAnimationStopped and then hides the bag.
					TotalElapsedTime += elapsedTime;
					float Frame = FMath.Floor (TotalElapsedTime / (TotalAnimTime / 6));
					float horizOffset = (float)1 / 6;
					if (TotalElapsedTime < TotalAnimTime)
					{					
						unit.U1 = horizOffset * Frame;
						unit.U2 = horizOffset * (Frame + 1);
					}
					else
						Stop ();	
                }
            }
        }
    }
		
	/// <summary>
	/// Clase de uso para la animacion del letrero.
	/// </summary>
    public class EventBillboard : Widget
    {
		UISprite sprite = new UISprite(1);
		Label text = new Label();
        float scale_xy;
		SlideInEffect slideIn;
		SlideOutEffect slideOut;
        /// <summary>
        /// True while a slide effect runs; Show, Hide and the lifetime count all wait on it.
        /// </summary>
        bool animating = false;
        /// <summary>
        /// Time shown since the slide-in ended, counted only while the game is not paused.
        /// </summary>
        float ElapsedTime = 0;
        float LifeTime = Timings.BILLBOARD_HINT_LIFETIME;
		ImageBox PopularityStar = new ImageBox();
		ImageBox ArrowLeft = new ImageBox();
        //Constructor
        public EventBillboard(MenuBase container, float scale_xy = 1.5f)
        {
            ImageAsset PopularityStarAsset = container.LoadImage ("/Application/Assets/images/menu/hud/popularity_icon.png");
			ImageAsset image = container.LoadImage("/Application/Assets/images/menu/hud/event_billboard.png");
			ImageAsset ArrowLeftAsset = container.LoadImage ("/Application/Assets/images/menu/profiles/profile_back_icon.png");

            this.scale_xy = scale_xy;
			
			// Both slides use the UI_SLIDE_IN duration. The end of the slide-in restarts the
			// lifetime count, and the end of the slide-out hides the billboard and both icons.
			slideIn = new SlideInEffect(this, Timings.UI_SLIDE_IN, FourWayDirection.Up);
			slideOut = new SlideOutEffect(this, Timings.UI_SLIDE_IN, FourWayDirection.Down);

			slideIn.EffectStopped += (sender, e) => { ElapsedTime = 0; animating = false; };
			slideOut.EffectStopped += (sender, e) => { Visible = false; animating = false; PopularityStar.Visible = false; ArrowLeft.Visible = false; };
			
			TouchResponse = false;
			Visible = false;

            sprite.Image = image;
			sprite.ShaderType = ShaderType.Texture;
			var billboard_unit = sprite.GetUnit (0);

			billboard_unit.SetPosition (0, 0);
			billboard_unit.SetSize (sprite.Image.Width * scale_xy, sprite.Image.Height * scale_xy);
			
            SetSize(billboard_unit.Width, billboard_unit.Height);
			// Placed at the left edge, directly above the bottom strip of 75 * scale_xy.
			SetPosition(0, AppMain.viewport.Height - Height - 75 * scale_xy);

			RootUIElement.AddChildLast (sprite);
            //Add Children
            AddChildLast(text);

            //Text
            text.TextColor = new UIColor(1, 0.5f, 0, 1);
            // The text fills 92% of the width and 65% of the height, inset by 10 and 6 scaled
            // pixels.
            text.SetPosition(10 * scale_xy, 6 * scale_xy);
            text.SetSize(Width * 0.92f, Height * 0.65f);
            text.HorizontalAlignment = HorizontalAlignment.Center;
            text.VerticalAlignment = VerticalAlignment.Middle;
            text.LineBreak = LineBreak.Hyphenation;
            text.Font = Game.resource.font._14;

			PopularityStar.TouchResponse = false;
			PopularityStar.PivotType = PivotType.MiddleCenter;
			PopularityStar.Image = PopularityStarAsset;
			PopularityStar.SetSize(PopularityStar.Image.Width * scale_xy, PopularityStar.Image.Height * scale_xy);
			// With the middle-centre pivot, the star's centre sits one and a half star widths left
			// of the middle, just past half the height. ArrowLeft's centre likewise sits one arrow
			// width from the left edge at a third of the height.
			PopularityStar.SetPosition(Width*0.5f - PopularityStar.Width*1.5f, Height*0.55f);
			PopularityStar.Visible = false;

			AddChildLast (PopularityStar);
			
			ArrowLeft.TouchResponse = false;
			ArrowLeft.PivotType = PivotType.MiddleCenter;
			ArrowLeft.Image = ArrowLeftAsset;
			ArrowLeft.SetSize(ArrowLeft.Image.Width * scale_xy, ArrowLeft.Image.Height * scale_xy);
			ArrowLeft.SetPosition(ArrowLeft.Width, Height*0.334f);
			ArrowLeft.Visible = false;

			AddChildLast (ArrowLeft);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            // Once LifeTime has passed, Hide starts the slide-out, and animating then pauses the
            // count until the slide ends.
            if (!Game.options.paused && !animating)
            {
                ElapsedTime += elapsedTime;
                if (ElapsedTime >= LifeTime)
                    Hide();
            }
        }

//funcion de mostrar la letrero
        public Boolean Show(float x, string hint, Boolean showArrow = false, int popValue = -1)
        {
            // Returns false with no change while an effect runs or the billboard is already up, so
            // a second hint is dropped rather than queued.
            if (animating || Visible)
                return false;

            ArrowLeft.Visible = showArrow;
			// A popValue of -1 or less hides the star; otherwise the value is appended to the
			// text.
			PopularityStar.Visible = popValue > -1;

			text.Text = Game.localization.GetValue (hint);
			// The localized text may hold the two characters backslash and n, which are turned
			// into real line breaks.
			if (PopularityStar.Visible)
				text.Text = text.Text.Replace ("\\n", "\n") + popValue.ToString ();
			else
				text.Text = text.Text.Replace ("\\n", "\n");
			
			// x is in the ground's own pixels, as RaiseHint gives it. Y keeps the value set in the
			// constructor, above the bottom strip.
			SetPosition(x, Y);
			
            slideIn.Start();

            animating = true;
            return true;
        }
		
		/// <summary>
		/// Replaces the billboard's content and X at once, with no busy check and no effect. It
		/// changes neither Visible nor the lifetime count, so the current timer keeps running.
		/// </summary>
		public void ForceShow(float x, string hint, Boolean showArrow = false, int popValue = -1)
		{
			ArrowLeft.Visible = showArrow;
			PopularityStar.Visible = popValue > -1;
			
			text.Text = Game.localization.GetValue (hint);
			if (PopularityStar.Visible)
				text.Text = text.Text.Replace ("\\n", "\n") + popValue.ToString ();
			else
				text.Text = text.Text.Replace ("\\n", "\n");
			
			SetPosition(x, Y);
		}
		
        /// <summary>
        /// Ignored during an effect or when already hidden. Otherwise the slide-out runs, and its
        /// end handler does the hiding.
        /// </summary>
        public void Hide()
        {
            if (animating || !Visible)
                return;

            slideOut.Start();

            animating = true;
        }
    }
	
}
