/*
 * Builds the tutorial menu scene: a topic panel with four buttons and, for each topic, a strip of
 * billboards the user swipes through horizontally. The constructor links the parts with event
 * handlers. A panel press slides in the matching strip. The back button's skip event slides the
 * visible strip out and brings the panel back, and its back event leaves for the title scene. Only
 * the background and back button start visible. The panel is first brought on screen by the
 * slide-in started in AfterFadeInEffects. The nested IndexInfo subclasses fix each strip's index
 * count to match that strip's billboard count.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Imaging;



namespace MELTAZO
{
	public class TutorialScene : MenuBase
	{
		#region Fields
		/// <summary>
		/// Kept as a field, unlike the other parts, because AfterFadeInEffects must reach it after
		/// the constructor has returned.
		/// </summary>
		private Buttons buttons;
		#endregion

		public TutorialScene () : base ("Unnamed Scene")
		{
			TutorialBackground background;
			ModeTutorial modeTutorial;
			GameTutorial gameTutorial;
			WeatherTutorial weatherTutorial;
			UnitsTutorial unitsTutorial;
			TutorialButton back;

			background = new TutorialBackground (this, 1.5f * AppMain.SCALE_MULTIPLIER);
			buttons = new Buttons (this, 1.5f * AppMain.SCALE_MULTIPLIER);
			modeTutorial = new ModeTutorial (this, 1.5f * AppMain.SCALE_MULTIPLIER);
			gameTutorial = new GameTutorial (this, 1.5f * AppMain.SCALE_MULTIPLIER);
			weatherTutorial = new WeatherTutorial (this, 1.5f * AppMain.SCALE_MULTIPLIER);
			unitsTutorial = new UnitsTutorial (this, 1.5f * AppMain.SCALE_MULTIPLIER);
			back = new TutorialButton (this, 1.5f * AppMain.SCALE_MULTIPLIER);

			AddUIChild (background);
			AddUIChild (buttons);
			AddUIChild (modeTutorial);
			AddUIChild (gameTutorial);
			AddUIChild (weatherTutorial);
			AddUIChild (unitsTutorial);
			AddUIChild (back);
			// The panel and all four strips start hidden; the panel appears through the slide-in
			// in AfterFadeInEffects and each strip through its AnimateIn.
			this.buttons.Visible = false;
			modeTutorial.Visible = false;
			gameTutorial.Visible = false;
			weatherTutorial.Visible = false;
			unitsTutorial.Visible = false;

			// While the MenuBase exiting flag is set, further back presses do nothing, so
			// ChangeScene and the click sound are not repeated.
			back.OnBackPressed += delegate {
				if (this.exiting) return;
				back.TurnLabels();
				ChangeScene( delegate { return new PSPTitleScene(); } , true);
				Music.PlaySound( Music.SFXSong.Click );
			};
			// Slides out the first visible strip, checked in the order mode, game, weather, units,
			// so at most one is animated out; then the topic panel slides back in, even when no
			// strip was visible.
			back.OnSkipPressed += delegate {
				if (modeTutorial.Visible) modeTutorial.AnimateOut();
				else if (gameTutorial.Visible) gameTutorial.AnimateOut();
				else if (weatherTutorial.Visible) weatherTutorial.AnimateOut();
				else if (unitsTutorial.Visible) unitsTutorial.AnimateOut();
				this.buttons.AnimateIn();
				Music.PlaySound( Music.SFXSong.Click );
			};

			// Buttons.OnTouchEvent has already started the panel's slide-out before raising this
			// event; each topic handler only brings in its own strip and calls TurnLabels on the
			// back button.
			buttons.OnModePressed += delegate {
				modeTutorial.AnimateIn();
				back.TurnLabels();
				Music.PlaySound( Music.SFXSong.Click );
			};

			buttons.OnGamePressed += delegate {
				gameTutorial.AnimateIn();
				back.TurnLabels();
				Music.PlaySound( Music.SFXSong.Click );
			};

			buttons.OnUnitsPressed += delegate {
				unitsTutorial.AnimateIn();
				back.TurnLabels();
				Music.PlaySound( Music.SFXSong.Click );
			};

			buttons.OnWeatherPressed += delegate {
				weatherTutorial.AnimateIn();
				back.TurnLabels();
				Music.PlaySound( Music.SFXSong.Click );
			};
		}

		/// <summary>
		/// Starts the topic panel's slide-in from the right only after the base fade-in handling
		/// has run.
		/// </summary>
		protected override void AfterFadeInEffects(object sender, EventArgs e)
		{
			base.AfterFadeInEffects( sender, e );
			var slideIn = new SlideInEffect( buttons, Timings.UI_SLIDE_IN, FourWayDirection.Right, SlideInEffectInterpolator.EaseOutQuad);
			slideIn.Start();
		}

		/// <summary>
		/// Topic panel: one background image with four button slots, each with a hidden highlight
		/// image and a label. Pressing shows the highlight under the touch. Releasing over a slot
		/// hides all highlights, slides the panel out and raises that slot's event.
		/// </summary>
		class Buttons : ImageBox
		{
			public event ActionEvent OnModePressed;
			public event ActionEvent OnGamePressed;
			public event ActionEvent OnWeatherPressed;
			public event ActionEvent OnUnitsPressed;
			/// <summary>
			/// Highlights for the four slots; all share one image and show only while a touch is
			/// held down over them.
			/// </summary>
			private ImageBox mode = new ImageBox();
			private ImageBox game = new ImageBox();
			private ImageBox weather = new ImageBox();
			private ImageBox units = new ImageBox();
			private Label modeLabel = new Label();
			private Label gameLabel = new Label();
			private Label weatherLabel = new Label();
			private Label unitsLabel = new Label();
			private float scale_xy;
			/// <summary>
			/// Built once and reused: the panel slides down into view and up out of it.
			/// </summary>
			private SlideInEffect slideIn;
			private SlideOutEffect slideOut;

			public Buttons (MenuBase container, float scale_xy = 1.5f)
			{
				ImageAsset buttonImage;

				this.scale_xy = scale_xy;
				this.slideIn = new SlideInEffect (this, Timings.BILLBOARD_SLIDE, FourWayDirection.Down, SlideInEffectInterpolator.EaseOutQuad);
				this.slideOut = new SlideOutEffect (this, Timings.BILLBOARD_SLIDE, FourWayDirection.Up, SlideOutEffectInterpolator.EaseOutQuad);
				// Hides the panel when the slide-out finishes, so it stays hidden until the next
				// AnimateIn.
				this.slideOut.EffectStopped += delegate {
					this.Visible = false;
				};

				Image = container.LoadImage ("/Application/Assets/images/menu/tutorial/buttons_group.png");
				SetSize( Image.Width * scale_xy, Image.Height * scale_xy );
				// Centers the panel horizontally at the top of the viewport.
				SetPosition( AppMain.viewport.Width / 2f - this.Width / 2f, 0);

				buttonImage = container.LoadImage ("/Application/Assets/images/menu/tutorial/tutorial_button.png");

				this.mode.Image = buttonImage;
				this.mode.SetSize( this.mode.Image.Width * scale_xy, this.mode.Image.Height * scale_xy);
				// Slot offsets are image pixels multiplied by scale_xy, and each next slot sits 67
				// of them lower. With scale_xy of 1.5, mode sits at (40.5, 55.5), and game,
				// weather and units at y 156, 256.5 and 357.
				this.mode.SetPosition ( 27f * scale_xy, 37f * scale_xy);
				// Shows only the right half of the button image; the other three highlights copy
				// this crop.
				this.mode.CropArea = new ImageRect ( this.mode.Image.Width / 2, 0, this.mode.Image.Width / 2, this.mode.Image.Height);

				this.game.Image = buttonImage;
				this.game.SetSize( this.game.Image.Width * scale_xy, this.game.Image.Height * scale_xy);
				this.game.SetPosition ( this.mode.X, this.mode.Y + 67f * scale_xy);
				this.game.CropArea = this.mode.CropArea;

				this.weather.Image = buttonImage;
				this.weather.SetSize( this.weather.Image.Width * scale_xy, this.weather.Image.Height * scale_xy);
				this.weather.SetPosition ( this.mode.X, this.game.Y + 67f * scale_xy);
				this.weather.CropArea = this.mode.CropArea;

				this.units.Image = buttonImage;
				this.units.SetSize( this.units.Image.Width * scale_xy, this.units.Image.Height * scale_xy);
				this.units.SetPosition ( this.mode.X, this.weather.Y + 67f * scale_xy);
				this.units.CropArea = this.mode.CropArea;

				// Highlights ignore touch, so hit testing is left to the panel's own OnTouchEvent.
				this.mode.TouchResponse = false;
				this.game.TouchResponse = false;
				this.weather.TouchResponse = false;
				this.units.TouchResponse = false;

				this.mode.Visible = false;
				this.game.Visible = false;
				this.weather.Visible = false;
				this.units.Visible = false;

				AddChildLast ( this.mode );
				AddChildLast ( this.game );
				AddChildLast ( this.weather );
				AddChildLast ( this.units );

				SetLabels();
			}

			/// <summary>
			/// Each label covers the left half of its slot, text centered both ways in orange with
			/// font Game.resource.font._19. The text comes from localization keys, MODOS and JUEGO
			/// shared with the strips' first titles.
			/// </summary>
			private void SetLabels(){
				var font = Game.resource.font._19;
				var textColor = new UIColor(1.0f, 0.5f, 0.0f, 1.0f);

				this.modeLabel.TouchResponse = false;
				this.modeLabel.TextColor = textColor;
				this.modeLabel.Font = font;
				this.modeLabel.Text = Game.localization.GetValue("MODOS");
				this.modeLabel.SetSize (this.mode.Width/2, this.mode.Height);
				this.modeLabel.SetPosition (this.mode.X, this.mode.Y);
				this.modeLabel.VerticalAlignment = VerticalAlignment.Middle;
				this.modeLabel.HorizontalAlignment = HorizontalAlignment.Center;

				this.gameLabel.TouchResponse = false;
				this.gameLabel.TextColor = textColor;
				this.gameLabel.Font = font;
				this.gameLabel.Text = Game.localization.GetValue("JUEGO");
				this.gameLabel.SetSize (this.game.Width/2, this.game.Height);
				this.gameLabel.SetPosition (this.game.X, this.game.Y);
				this.gameLabel.VerticalAlignment = VerticalAlignment.Middle;
				this.gameLabel.HorizontalAlignment = HorizontalAlignment.Center;

				this.weatherLabel.TouchResponse = false;
				this.weatherLabel.TextColor = textColor;
				this.weatherLabel.Font = font;
				this.weatherLabel.Text = Game.localization.GetValue("CLIMA");
				this.weatherLabel.SetSize (this.weather.Width/2, this.weather.Height);
				this.weatherLabel.SetPosition (this.weather.X, this.weather.Y);
				this.weatherLabel.VerticalAlignment = VerticalAlignment.Middle;
				this.weatherLabel.HorizontalAlignment = HorizontalAlignment.Center;

				this.unitsLabel.TouchResponse = false;
				this.unitsLabel.TextColor = textColor;
				this.unitsLabel.Font = font;
				this.unitsLabel.Text = Game.localization.GetValue("TROPAS");
				this.unitsLabel.SetSize (this.units.Width/2, this.units.Height);
				this.unitsLabel.SetPosition (this.units.X, this.units.Y);
				this.unitsLabel.VerticalAlignment = VerticalAlignment.Middle;
				this.unitsLabel.HorizontalAlignment = HorizontalAlignment.Center;

				AddChildLast (modeLabel);
				AddChildLast (gameLabel);
				AddChildLast (weatherLabel);
				AddChildLast (unitsLabel);
			}

			/// <summary>
			/// Private: the panel slides itself out only from its release handling.
			/// </summary>
			private void AnimateOut (){
				this.slideOut.Start();
			}

			public void AnimateIn(){
				this.slideIn.Start();
			}

			/// <summary>
			/// HitTest is given screen coordinates, so each touch's local position is converted
			/// first.
			/// </summary>
			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);

				foreach (TouchEvent te in touchEvents) {
					var position = this.ConvertLocalToScreen (te.LocalPosition);

					// On press, shows the highlight of the first slot under the touch, checking
					// mode, game, weather, units in order.
					if (te.Type == TouchEventType.Down) {
						if (this.mode.HitTest (position))
							this.mode.Visible = true;
						else if (this.game.HitTest (position))
							this.game.Visible = true;
						else if (this.weather.HitTest (position))
							this.weather.Visible = true;
						else if (this.units.HitTest (position))
							this.units.Visible = true;
					} else if (te.Type == TouchEventType.Up) {
						// Clears every highlight on release. The topic chosen is the slot under
						// the release point, not the one pressed, and releasing outside all slots
						// chooses nothing.
						this.mode.Visible = false;
						this.game.Visible = false;
						this.weather.Visible = false;
						this.units.Visible = false;

						if (this.mode.HitTest (position)){
							// The slide-out starts before the event is raised, so listeners run
							// while the panel is already leaving.
							AnimateOut ();
							if (OnModePressed != null)
								OnModePressed ();
						}
						else if (this.game.HitTest (position)){
							AnimateOut ();
							if (OnGamePressed != null)
								OnGamePressed ();
						}
						else if (this.weather.HitTest (position)){
							AnimateOut ();
							if (OnWeatherPressed != null)
								OnWeatherPressed ();
						}
						else if (this.units.HitTest (position)){
							AnimateOut ();
							if (OnUnitsPressed != null)
								OnUnitsPressed ();
						}
					}
				}
			}
		}

		/// <summary>
		/// Fix the index count at 2, 3 or 4 with IndexType.Tutorial; each strip uses the one equal
		/// to its number of billboards.
		/// </summary>
		class IndexInfo2 : IndexInfo
		{
			public IndexInfo2(MenuBase container, float scale_xy = 1.5f)
				: base(container, 2, IndexType.Tutorial, scale_xy)
			{ }
		}

		class IndexInfo3 : IndexInfo
		{
			public IndexInfo3(MenuBase container, float scale_xy = 1.5f)
				: base(container, 3, IndexType.Tutorial, scale_xy)
			{ }
		}

		class IndexInfo4 : IndexInfo
		{
			public IndexInfo4(MenuBase container, float scale_xy = 1.5f)
				: base(container, 4, IndexType.Tutorial, scale_xy)
			{ }
		}

		/// <summary>
		/// Two-page strip; its index is built at a fixed scale of 3 whatever scale_xy is, and added
		/// before the billboards.
		/// </summary>
		class ModeTutorial : TutorialSwitcher
		{
			public ModeTutorial(MenuBase container, float scale_xy = 1.5f)
			{
				this.index = new TutorialScene.IndexInfo2 (container, 3f);
				this.AddChildLast (this.index);

				billboard = new TutorialBillboard[]{
					new TutorialBillboard(container, Game.localization.GetValue("OBJETIVO"), Game.localization.GetValue("OBJETIVO_text"), "/Application/Assets/images/menu/tutorial/objetivo.png", scale_xy),
					new TutorialBillboard(container, Game.localization.GetValue("MODOS"), Game.localization.GetValue("MODOS_text"), "/Application/Assets/images/menu/tutorial/modos_juego.png", scale_xy)
				};

				// The first page is centered and each next page sits one viewport width to the
				// right, the same layout Restart rebuilds. With a 960-wide viewport and 600-wide
				// billboards, pages sit at x 180 and 1140.
				var currentPos = AppMain.viewport.Width * 0.5f - (billboard [0].Width) * 0.5f;

				for (int i = 0; i < billboard.Length; i++)
				{
					this.AddChildLast(billboard[i]);
					billboard[i].X = currentPos;
					currentPos += AppMain.viewport.Width;
				}
			}
		}

		/// <summary>
		/// Four pages; the two GENERAL pages share a title and image and differ only in their text
		/// key.
		/// </summary>
		class GameTutorial : TutorialSwitcher
		{
			public GameTutorial(MenuBase container, float scale_xy = 1.5f)
			{
				this.index = new TutorialScene.IndexInfo4 (container, 3f);
				this.AddChildLast (this.index);
				
				billboard = new TutorialBillboard[]{
					new TutorialBillboard(container, Game.localization.GetValue("JUEGO"), Game.localization.GetValue("JUEGO_text"), "/Application/Assets/images/menu/tutorial/juego.png", scale_xy),
					new TutorialBillboard(container, Game.localization.GetValue("GENERAL"), Game.localization.GetValue("GENERAL_text"), "/Application/Assets/images/menu/tutorial/general.png", scale_xy),
					new TutorialBillboard(container, Game.localization.GetValue("GENERAL"), Game.localization.GetValue("GENERAL_text2"), "/Application/Assets/images/menu/tutorial/general.png", scale_xy),
					new TutorialBillboard(container, Game.localization.GetValue("PROFESIONES"), Game.localization.GetValue("PROFESIONES_text"), "/Application/Assets/images/menu/tutorial/profesiones.png", scale_xy)
				};
				
				var currentPos = AppMain.viewport.Width * 0.5f - (billboard [0].Width) * 0.5f;

				for (int i = 0; i < billboard.Length; i++)
				{
					this.AddChildLast(billboard[i]);
					billboard[i].X = currentPos;
					currentPos += AppMain.viewport.Width;
				}
			}
		}

		/// <summary>
		/// Three pages, paired with IndexInfo3.
		/// </summary>
		class WeatherTutorial : TutorialSwitcher
		{
			public WeatherTutorial(MenuBase container, float scale_xy = 1.5f)
			{
				this.index = new TutorialScene.IndexInfo3 (container, 3f);
				this.AddChildLast (this.index);
				
				billboard = new TutorialBillboard[]{
					new TutorialBillboard(container, Game.localization.GetValue("CLIMA1"), Game.localization.GetValue("CLIMA1_text"), "/Application/Assets/images/menu/tutorial/clima1.png", scale_xy),
					new TutorialBillboard(container, Game.localization.GetValue("CLIMA2"), Game.localization.GetValue("CLIMA2_text"), "/Application/Assets/images/menu/tutorial/clima2.png", scale_xy),
					new TutorialBillboard(container, Game.localization.GetValue("CLIMA3"), Game.localization.GetValue("CLIMA3_text"), "/Application/Assets/images/menu/tutorial/clima3.png", scale_xy)
				};
				
				var currentPos = AppMain.viewport.Width * 0.5f - (billboard [0].Width) * 0.5f;
				
				for (int i = 0; i < billboard.Length; i++)
				{
					this.AddChildLast(billboard[i]);
					billboard[i].X = currentPos;
					currentPos += AppMain.viewport.Width;
				}
			}
		}

		/// <summary>
		/// Four pages, using IndexInfo4 like GameTutorial.
		/// </summary>
		class UnitsTutorial : TutorialSwitcher
		{
			public UnitsTutorial(MenuBase container, float scale_xy = 1.5f)
			{
				this.index = new TutorialScene.IndexInfo4 (container, 3f);
				this.AddChildLast (this.index);
				
				billboard = new TutorialBillboard[]{
					new TutorialBillboard(container, Game.localization.GetValue("TROPAS1"), Game.localization.GetValue("TROPAS1_text"), "/Application/Assets/images/menu/tutorial/tropas1.png", scale_xy),
					new TutorialBillboard(container, Game.localization.GetValue("TROPAS2"), Game.localization.GetValue("TROPAS2_text"), "/Application/Assets/images/menu/tutorial/tropas2.png", scale_xy),
					new TutorialBillboard(container, Game.localization.GetValue("TROPAS3"), Game.localization.GetValue("TROPAS3_text"), "/Application/Assets/images/menu/tutorial/tropas3.png", scale_xy),
					new TutorialBillboard(container, Game.localization.GetValue("TROPAS4"), Game.localization.GetValue("TROPAS4_text"), "/Application/Assets/images/menu/tutorial/tropas4.png", scale_xy)
				};
				
				var currentPos = AppMain.viewport.Width * 0.5f - (billboard [0].Width) * 0.5f;
				
				for (int i = 0; i < billboard.Length; i++)
				{
					this.AddChildLast(billboard[i]);
					billboard[i].X = currentPos;
					currentPos += AppMain.viewport.Width;
				}
			}
		}
	}
}
