/*
 * Builds the title menu: an animated background plus four widgets (a three-cloud button panel, a
 * profile name plate, a three-banner profile selector and an endless-mode puppet) that slide in
 * after the scene's fade-in. Each widget turns raw touch Down, Move and Up events into a pressed
 * frame while the finger is over a target and raises one event when the finger is released over
 * it. The scene subscribes to those events and moves to other scenes. The transition handlers
 * check the base class's `exiting` flag first, so a second tap during a transition does nothing.
 * The selector's `Selected` setter feeds the name plate through `OnChangeProfile`, so that
 * subscription must exist before `Selected` is assigned.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class TitleScene : MenuBase
	{
		/// <summary>
		/// The four slide effects are created in the constructor, but `AfterFadeInEffects` starts
		/// them only after `OnEnter` has hidden the widgets they move.
		/// </summary>
		private SlideInEffect buttonsSlide;
		private SlideInEffect profileSlide;
		private SlideInEffect selectorSlide;
		private SlideInEffect puppetSlide;
		
		private AnimatedBackground background;
		private TitleProfile profile;
		private ProfileSelector selector;
		private Buttons buttons;
		private Puppet puppet;

		public TitleScene () : base("Unnamed Scene")
		{
			// A survival game changes the profile in memory only, so the title starts from the saved one.
			Game.Load();
			this.background = new AnimatedBackground(this);
			// Each widget gets its own scale factor on top of the global multiplier: 1.7 for the
			// plate, 1.68 for the selector, 1.5 for the buttons and the puppet.
			this.profile = new TitleProfile(this, 1.7f * AppMain.SCALE_MULTIPLIER);
			this.selector = new ProfileSelector(this, 1.68f * AppMain.SCALE_MULTIPLIER);
			this.buttons = new Buttons(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			this.puppet = new Puppet(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			
			// The buttons and the plate slide in from the right, and the selector and the puppet
			// from the left; all four use the same duration.
			this.buttonsSlide = new SlideInEffect(this.buttons, 
			                                     Timings.UI_SLIDE_IN, 
			                                     FourWayDirection.Right, 
			                                     SlideInEffectInterpolator.Linear);
			this.profileSlide = new SlideInEffect(this.profile, 
			                                     Timings.UI_SLIDE_IN, 
			                                     FourWayDirection.Right, 
			                                     SlideInEffectInterpolator.Linear);
			this.selectorSlide = new SlideInEffect(this.selector, 
			                                     Timings.UI_SLIDE_IN, 
			                                     FourWayDirection.Left, 
			                                     SlideInEffectInterpolator.Linear);
			this.puppetSlide = new SlideInEffect(this.puppet, 
			                                     Timings.UI_SLIDE_IN, 
			                                     FourWayDirection.Left, 
			                                     SlideInEffectInterpolator.Linear);
			
			this.AddUIChild(this.background);
			this.AddUIChild(this.buttons);
			this.AddUIChild(this.profile);
			this.AddUIChild(this.selector);
			this.AddUIChild(this.puppet);
			
			// Reloads before branching so the choice uses the saved profile. A started profile
			// that has a save file and a last city resumes that city. A started profile without
			// them goes to city choice, and a new profile goes to difficulty selection.
			this.buttons.OnNewPressed += delegate {
				if(this.exiting) return;
				
				Game.Load();
				// The save path is built from the profile index, so profile 1 checks
				// "/Documents/ng_profile1.dat".
				if(Game.profile[Game.active_profile].started 
				   && System.IO.File.Exists("/Documents/ng_profile"+Game.active_profile+".dat") 
				   && Game.profile[Game.active_profile].last_played_city != Game.CityName.None) {
					Game.CityName cityName = Game.profile[Game.active_profile].last_played_city;
					Game.ProfessionType cityProfession = ChooseCityScene.GetCityProfession(cityName);
					int cityIndex = (int)cityName;
					
					City city = new City(cityName, cityProfession, 1.5f * AppMain.SCALE_MULTIPLIER);
					
					// `cities_info` is a flat table with five entries per city, read in order as
					// resources, time limit, weather, opera and game type; city index 3 reads
					// entries 15 to 19.
					city.Resources = Game.cities_info[cityIndex * 5];
					city.TimeLimit = Game.cities_info[cityIndex * 5 + 1];
					city.Weather = (Game.WeatherType)Game.cities_info[cityIndex * 5 + 2];
					city.Opera = (Game.OperaType)Game.cities_info[cityIndex * 5 + 3];
					city.GameType = (Game.GameType)Game.cities_info[cityIndex * 5 + 4];

					// The lambda is evaluated only when `ChangeScene` invokes it, so the next
					// scene is not built here.
					ChangeScene(() => new LoadingScene(city, false), true);
				} else if(Game.profile[Game.active_profile].started) {
					ChangeScene(() => new ChooseCityScene(), true);
				} else {
					ChangeScene(() => new DifficultyScene(), true);
				}
				
				// The click sound plays once after whichever branch ran.
				Music.PlaySound(Music.SFXSong.Click);
			};
			// Options does not use `ChangeScene`. It sets `exiting` itself, fades the root widget
			// out and then pushes `OptionsScene` onto the director's stack, so this scene stays
			// beneath it rather than being replaced.
			this.buttons.OnOptionsPressed += delegate {
				if(this.exiting) return;
				
				this.exiting = true;

				FadeOutEffect fadeOut = new FadeOutEffect(this.ui.RootWidget, Timings.SCENE_FADE_OUT, FadeOutEffectInterpolator.Linear);
				fadeOut.EffectStopped += delegate {
					Director.Instance.PushScene(new OptionsScene());
				};
				fadeOut.Start();
				
				Music.PlaySound(Music.SFXSong.Click);
			};
			this.buttons.OnCreditsPressed += delegate {
				if(this.exiting) return;
				
				ChangeScene(() => new CreditsScene(), true);
				Music.PlaySound(Music.SFXSong.Click);
			};
			// The puppet's endless button starts a random siege game, with the same `exiting`
			// guard inside `StartEndlessGame`.
			this.puppet.OnEndlessPressed += this.StartEndlessGame;
			// Wired before `Selected` is assigned below, so the assignment updates the name plate
			// straight away. The selector's own constructor sets `Selected` to 0 before any
			// subscriber exists, so that first call raises nothing.
			this.selector.OnChangeProfile += this.profile.OnProfileChanged;
			// Tapping a banner never changes `Selected` here; it opens the profile screen for
			// banner index 0, 1 or 2.
			this.selector.OnRequestProfile += delegate(int iProfile) {
				if(this.exiting) return;
				
				ChangeScene(() => new ProfileScene(iProfile), true);
				Music.PlaySound(Music.SFXSong.Click);
			};
			// Moves the shadow onto the active profile's banner and, through the subscription
			// above, sets the plate's name text.
			this.selector.Selected = Game.active_profile;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			
			// Hidden on every entry so the widgets do not show in their final places before their
			// slide effects run.
			this.buttons.Visible = false;
			this.profile.Visible = false;
			this.selector.Visible = false;
			this.puppet.Visible = false;
			
			Music.PlayTheme(Music.ThemeSong.Menu, true, 1f);
		}
		/// <summary>
		/// Runs once the base fade-in has finished. All four slides start together and have the
		/// same duration, so they arrive at the same moment.
		/// </summary>
		protected override void AfterFadeInEffects( object sender, EventArgs e )
		{
			base.AfterFadeInEffects( sender, e );
			
			this.buttonsSlide.Start();
			this.profileSlide.Start();
			this.selectorSlide.Start();
			this.puppetSlide.Start();
		}

		/// <summary>
		/// Builds an endless siege game on a random city and hands it to opera selection. Only
		/// weather and opera come from the city table; resources are fixed at 300 and the time
		/// limit is 0.
		/// </summary>
		void StartEndlessGame() {
			if(this.exiting) return;

			Random rand = new Random();
			// `Next(21)` has an exclusive upper bound, so `city_i` is 0 to 20; for city 4 the
			// weather is read from entry 22 and the opera from entry 23.
			int city_i = rand.Next(21);
			int target_city_i = rand.Next(2,3);

			City target_city = new City((Game.CityName)city_i, Game.ProfessionType.None, 1.5f * AppMain.SCALE_MULTIPLIER);
			target_city.GameType = Game.GameType.Siege;
			target_city.TimeLimit = 0;
			target_city.Weather = (Game.WeatherType)Game.cities_info[city_i * 5 + 2];
			target_city.Opera = (Game.OperaType)Game.cities_info[city_i * 5 + 3];
			target_city.Resources = 300;

			ChangeScene(() => new ChooseOperaScene(target_city, true), true);
				
		}

		/// <summary>
		/// Puppet art with an endless-mode button. The button's sheet holds two frames side by
		/// side: the left half is the released look and the right half the pressed look.
		/// </summary>
		private class Puppet : ImageBox
		{
			public event ActionEvent OnEndlessPressed;
			private ImageBox endlessButton = new ImageBox();
			
			ImageRect endlessUp;
			ImageRect endlessDown;
			
			public Puppet (MenuBase container, float scale_xy = 1.5f)
			{
				this.Image = container.LoadImage("/Application/Assets/images/menu/mainMenuScene/puppet_contest.png");
				this.SetSize(this.Image.Width * scale_xy, this.Image.Height * scale_xy);
				this.SetPosition(0, 0);
				
				this.endlessButton.Image = container.LoadImage("/Application/Assets/images/menu/mainMenuScene/contest_button1.png");
				
				// Each frame is half the sheet width; a 200 by 80 sheet gives 100 by 80 frames,
				// drawn at 150 by 120 at scale 1.5.
				int width = this.endlessButton.Image.Width / 2;
				int height = this.endlessButton.Image.Height;
				
				this.endlessUp = new ImageRect(0, 0, width, height);
                this.endlessDown = new ImageRect(width, 0, width, height);
				
				this.endlessButton.SetSize(width * scale_xy, height * scale_xy);
				// Right-aligned inside the puppet with an 8-unit scaled margin, and 92 scaled
				// units from its top.
				this.endlessButton.SetPosition((this.Width - this.endlessButton.Width) - 8 * scale_xy, 92 * scale_xy);
				
				this.endlessButton.CropArea = this.endlessUp;
				// The child ignores touches, so the puppet receives them and hit-tests the button
				// itself.
				this.endlessButton.TouchResponse = false;
				
				this.AddChildLast(this.endlessButton);
			}

			/// <summary>
			/// Down over the button shows the pressed frame. Move resets it and presses it again
			/// only while the finger is still over it. Up always restores the released frame and
			/// raises `OnEndlessPressed` only if the finger was lifted over the button.
			/// </summary>
			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);
				
				Vector2 point;
				
				foreach(TouchEvent e in touchEvents) {
					// The touch position is local to the puppet and is converted before it is
					// given to `HitTest`.
					point = this.ConvertLocalToScreen(e.LocalPosition);
					
					if(e.Type == TouchEventType.Down) {
						if(this.endlessButton.HitTest(point)) {
							this.endlessButton.CropArea = this.endlessDown;
						}
					} else if(e.Type == TouchEventType.Move) {
						this.endlessButton.CropArea = this.endlessUp;
						
						if(this.endlessButton.HitTest(point)) {
							this.endlessButton.CropArea = this.endlessDown;
						}
					} else if(e.Type == TouchEventType.Up) {
						this.endlessButton.CropArea = this.endlessUp;
						
						if(this.endlessButton.HitTest(point)) {
							if(this.OnEndlessPressed != null) this.OnEndlessPressed();
						}
					}
				}
			}	
		}
		
		/// <summary>
		/// Cloud panel anchored to the top-right corner. The pressed sheet is a grid of two columns
		/// by three rows, and only the right column is used: row 0 for Options, row 1 for New and
		/// row 2 for Credits. Each pressed overlay stays hidden until it is touched.
		/// </summary>
		public class Buttons : ImageBox
		{
			public event ActionEvent OnNewPressed;
			public event ActionEvent OnOptionsPressed;
			public event ActionEvent OnCreditsPressed;
			
			private ImageBox newButton = new ImageBox();
			private ImageBox optionsButton = new ImageBox();
			private ImageBox creditsButton = new ImageBox();
			
			private Label newLabel = new Label();
			private Label optionsLabel = new Label();
			private Label creditsLabel = new Label();

			private float scale_xy;
			
			public Buttons (MenuBase container, float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;

				this.Image = container.LoadImage("/Application/Assets/images/menu/mainMenuScene/botones_nubes.png");
				this.SetSize(this.Image.Width * scale_xy, this.Image.Height * scale_xy);
				this.SetPosition(AppMain.viewport.Width - this.Width, 0);
				
				ImageAsset image = container.LoadImage("/Application/Assets/images/menu/mainMenuScene/botones_nubes_pulsadas.png");
				
				this.newButton.Image = image;
				this.optionsButton.Image = image;
				this.creditsButton.Image = image;
				
				// Cell size comes from the grid; a 400 by 300 sheet gives 200 by 100 cells, and
				// 300 by 150 on screen at scale 1.5.
				int width = image.Width / 2;
				int height = image.Height / 3;
				
				this.newButton.SetSize(width * scale_xy, height * scale_xy);
				this.optionsButton.SetSize(width * scale_xy, height * scale_xy);
				this.creditsButton.SetSize(width * scale_xy, height * scale_xy);
				
				this.newButton.SetPosition(20 * scale_xy, 30 * scale_xy);
				// The buttons are stacked with a 7-unit scaled gap, each placed below the previous
				// one's bottom, with left offsets of 20, 25 and 28 following the clouds.
				this.optionsButton.SetPosition(25 * scale_xy, this.newButton.Y + this.newButton.Height + 7 * scale_xy);
				this.creditsButton.SetPosition(28 * scale_xy, this.optionsButton.Y + this.optionsButton.Height + 7 * scale_xy);
				
				this.newButton.CropArea = new ImageRect(width, height, width, height);
				this.optionsButton.CropArea = new ImageRect(width, 0, width, height);
				this.creditsButton.CropArea = new ImageRect(width, height * 2, width, height);
				
				this.newButton.Visible = false;
				this.optionsButton.Visible = false;
				this.creditsButton.Visible = false;
				
				this.newButton.TouchResponse = false;
				this.optionsButton.TouchResponse = false;
				this.creditsButton.TouchResponse = false;

				// Must run after the buttons are sized and placed, because every label position is
				// computed from its button's rectangle.
				this.SetupLabels();
				
				this.AddChildLast(this.newButton);
				this.AddChildLast(this.optionsButton);
				this.AddChildLast(this.creditsButton);
				
				this.AddChildLast(this.newLabel);
				this.AddChildLast(this.optionsLabel);
				this.AddChildLast(this.creditsLabel);
			}

			/// <summary>
			/// Styles the three non-interactive labels and centres each on its button. The labels
			/// are children of the panel, so these coordinates are panel-local.
			/// </summary>
			void SetupLabels()
			{
				this.newLabel.TouchResponse = false;
				this.optionsLabel.TouchResponse = false;
				this.creditsLabel.TouchResponse = false;

				UIFont font = Game.resource.font._18;
				this.newLabel.Font = font;
				this.optionsLabel.Font = font;
				this.creditsLabel.Font = font;
				
				this.newLabel.TextColor = new UIColor(1, 0.5f, 0, 1.0f);
				this.optionsLabel.TextColor = this.newLabel.TextColor;
				this.creditsLabel.TextColor = this.newLabel.TextColor;

				// The first label is chosen once at construction: "Continue" for a started
				// profile, otherwise "New".
				this.newLabel.Text = (Game.profile[Game.active_profile].started) ? Game.localization.GetValue("Continue") : Game.localization.GetValue("New");
				this.optionsLabel.Text = Game.localization.GetValue("Options");
				this.creditsLabel.Text = Game.localization.GetValue("Credits");

				// The rotations are in radians, about -11.5 and 9.7 degrees, tilting each label to
				// match its cloud.
				this.newLabel.Transform3D = Matrix4.RotationZ(-0.2f);
				this.optionsLabel.Transform3D = Matrix4.RotationZ(0.17f);
				this.creditsLabel.Transform3D = Matrix4.RotationZ(-0.2f);

				// Only the height changes, to the text height; the width stays as it was.
				this.newLabel.SetSize(this.newLabel.Width, this.newLabel.TextHeight);
				this.optionsLabel.SetSize(this.optionsLabel.Width, this.optionsLabel.TextHeight);
				this.creditsLabel.SetSize(this.creditsLabel.Width, this.creditsLabel.TextHeight);

				// Centring uses the measured text width rather than the label width. Each label
				// then gets its own scaled nudge: New goes 10 down, Options 25 right and 10 up,
				// Credits 10 left and 5 down.
				float newwidth = this.newLabel.Font.GetFont().GetTextWidth(this.newLabel.Text);
				float optionswidth = this.optionsLabel.Font.GetFont().GetTextWidth(this.optionsLabel.Text);
				float creditswidth = this.creditsLabel.Font.GetFont().GetTextWidth(this.creditsLabel.Text);

				this.newLabel.SetPosition(this.newButton.X + this.newButton.Width / 2 - newwidth / 2, this.newButton.Y + this.newButton.Height / 2 - this.newLabel.Height / 2 + 10 * scale_xy);
				this.optionsLabel.SetPosition(this.optionsButton.X + this.optionsButton.Width / 2 - optionswidth / 2 + 25 * scale_xy, this.optionsButton.Y + this.optionsButton.Height / 2 - this.optionsLabel.Height / 2 - 10 * scale_xy);
				this.creditsLabel.SetPosition(this.creditsButton.X + this.creditsButton.Width / 2 - creditswidth / 2 - 10 * scale_xy, this.creditsButton.Y + this.creditsButton.Height / 2 - this.creditsLabel.Height / 2 + 5 * scale_xy);
			}
			
			/// <summary>
			/// Same press pattern as the puppet. The else-if chain lights at most one overlay per
			/// event, and on release at most one event is raised.
			/// </summary>
			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);
				
				Vector2 point;
				
				foreach(TouchEvent e in touchEvents) {
					point = this.ConvertLocalToScreen(e.LocalPosition);
					
					if(e.Type == TouchEventType.Down) {
						if(this.newButton.HitTest(point)) {
							this.newButton.Visible = true;
						} else if(this.optionsButton.HitTest(point)) {
							this.optionsButton.Visible = true;
						} else if(this.creditsButton.HitTest(point)) {
							this.creditsButton.Visible = true;
						}
					} else if(e.Type == TouchEventType.Move) {
						this.newButton.Visible = false;
						this.optionsButton.Visible = false;
						this.creditsButton.Visible = false;
						
						if(this.newButton.HitTest(point)) {
							this.newButton.Visible = true;
						} else if(this.optionsButton.HitTest(point)) {
							this.optionsButton.Visible = true;
						} else if(this.creditsButton.HitTest(point)) {
							this.creditsButton.Visible = true;
						}
					} else if(e.Type == TouchEventType.Up) {
						this.newButton.Visible = false;
						this.optionsButton.Visible = false;
						this.creditsButton.Visible = false;
						
						if(this.newButton.HitTest(point)) {
							if(this.OnNewPressed != null) this.OnNewPressed();
						} else if(this.optionsButton.HitTest(point)) {
							if(this.OnOptionsPressed != null) this.OnOptionsPressed();
						} else if(this.creditsButton.HitTest(point)) {
							if(this.OnCreditsPressed != null) this.OnCreditsPressed();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Name plate centred at the top of the screen. It ignores touches, and its label shows the
		/// active profile's name.
		/// </summary>
		private class TitleProfile : ImageBox
		{
			private float scale_xy;
			private Label label = new Label();
			public TitleProfile(MenuBase container, float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;

				this.TouchResponse = false;
				
				this.Image = container.LoadImage("/Application/Assets/images/menu/common/profile.png");
				this.SetSize(this.Image.Width * scale_xy, this.Image.Height * scale_xy);
				this.SetPosition(AppMain.viewport.Width / 2 - this.Width / 2, 0);

				this.label.Font = Game.resource.font._19;
				this.label.TouchResponse = false;
				this.label.SetSize(this.Width, this.Height);
				this.label.Text = Game.profile[Game.active_profile].name;
				// The label's left edge is centre minus half the text width, plus 10 scaled units
				// (20 * scale / 2); its top is centred and then raised 3 scaled units.
				this.label.SetPosition(this.Width / 2 - this.label.Font.GetFont().GetTextWidth(this.label.Text) / 2 + 20 * scale_xy / 2, this.Height / 2 - this.label.Height / 2 - 3 * scale_xy);

				this.AddChildLast(this.label);
			}

			/// <summary>
			/// Repeats the constructor's placement because the new name's width changes the
			/// centring. `profile` indexes `Game.profile` directly.
			/// </summary>
			public void OnProfileChanged(int profile)
			{
				this.label.Text = Game.profile[profile].name;
				this.label.SetPosition(this.Width / 2 - this.label.Font.GetFont().GetTextWidth(this.label.Text) / 2 + 20 * scale_xy / 2, this.Height / 2 - this.label.Height / 2 - 3 * scale_xy);
			}
		}
		
		/// <summary>
		/// Three signboards along the bottom edge with a shadow marking the selected profile.
		/// Pressed overlays come from the right column of a two-by-three sheet, with rows in banner
		/// order.
		/// </summary>
		private class ProfileSelector : ImageBox
		{
			public event IntActionEvent OnChangeProfile;
			public event IntActionEvent OnRequestProfile;
			public int Selected {
				get {
					return this._selected;
				}
				// Clears every pressed overlay and resets the shadow before placing it. Values
				// other than 0, 1 or 2 leave the shadow at the origin, unrotated. The setter
				// raises `OnChangeProfile` on every assignment, including when the value is
				// unchanged.
				set {
					this.firstDown.Visible = false;
					this.secondDown.Visible = false;
					this.thirdDown.Visible = false;
					
					this._selected = value;
					
					this.shadow.SetPosition(0, 0);
					// The reset keeps one banner's rotation from carrying over when the next
					// banner is chosen.
					this.shadow.Transform3D = Matrix4.Identity;
					
					switch(this._selected) {
						case 0:
							this.shadow.Transform3D = Matrix4.RotationZ(-0.03f);
							this.shadow.SetPosition(30 * this.scale_xy, 13 * this.scale_xy);
							break;
						case 1:
							this.shadow.Transform3D = Matrix4.RotationZ(0.12f);
							this.shadow.SetPosition(105 * this.scale_xy, 0 * this.scale_xy);
							break;
						case 2:
							this.shadow.Transform3D = Matrix4.RotationZ(-0.03f);
							this.shadow.SetPosition(172 * this.scale_xy, 16 * this.scale_xy);
							break;
					}
					
					if(this.OnChangeProfile != null) this.OnChangeProfile(this._selected);

				}
			}
			
			private ImageBox firstDown = new ImageBox();
			private ImageBox secondDown = new ImageBox();
			private ImageBox thirdDown = new ImageBox();
			private ImageBox shadow = new ImageBox();
			
			private int _selected = 0;
			private float scale_xy;
			
			public ProfileSelector (MenuBase container, float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;

				this.Image = container.LoadImage("/Application/Assets/images/menu/mainMenuScene/pancartas.png");
				this.SetSize(this.Image.Width * scale_xy, this.Image.Height * scale_xy);
				this.SetPosition(55 * scale_xy, AppMain.viewport.Height - this.Height);
				
				this.shadow.Image = container.LoadImage("/Application/Assets/images/menu/choose_armie/shadow.png");
				// The shadow uses half a unit less scale than the selector; with a multiplier of 1
				// that is 1.18 instead of 1.68.
				this.shadow.SetSize(this.shadow.Image.Width * (scale_xy - 0.5f), this.shadow.Image.Height * (scale_xy - 0.5f));
				
				ImageAsset image = container.LoadImage("/Application/Assets/images/menu/mainMenuScene/pancartas_clicadas.png");
				this.firstDown.Image = image;
				this.secondDown.Image = image;
				this.thirdDown.Image = image;
				
				int width = image.Width / 2;
				int height = image.Height / 3;
				
				this.firstDown.SetSize(width * scale_xy, height * scale_xy);
				this.secondDown.SetSize(width * scale_xy, height * scale_xy);
				this.thirdDown.SetSize(width * scale_xy, height * scale_xy);
				
				this.firstDown.SetPosition(11 * scale_xy, 4 * scale_xy);
				// The overlay offsets follow the signboards' uneven heights; the second board sits
				// 6 scaled units above the selector's top.
				this.secondDown.SetPosition(83 * scale_xy, -6 * scale_xy);
				this.thirdDown.SetPosition(153 * scale_xy, 7 * scale_xy);
				
				this.firstDown.CropArea = new ImageRect(width, 0, width, height);
				this.secondDown.CropArea = new ImageRect(width, height, width, height);
				this.thirdDown.CropArea = new ImageRect(width, height * 2, width, height);

				// Places the shadow on banner 0 and hides the overlays. No handler is attached
				// yet, so this raises no event.
				this.Selected = 0;
				
				this.shadow.TouchResponse = false;
				
				this.firstDown.TouchResponse = false;
				this.secondDown.TouchResponse = false;
				this.thirdDown.TouchResponse = false;
				
				this.AddChildLast(this.firstDown);
				this.AddChildLast(this.secondDown);
				this.AddChildLast(this.thirdDown);
				this.AddChildLast(this.shadow);
			}
			/// <summary>
			/// Same Down/Move/Up handling as the other widgets. On release it reports the index of
			/// the banner under the finger and leaves `Selected` unchanged.
			/// </summary>
			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);
				
				Vector2 point;
				
				foreach(TouchEvent e in touchEvents) {
					point = this.ConvertLocalToScreen(e.LocalPosition);
					
					if(e.Type == TouchEventType.Down) {
						if(this.firstDown.HitTest(point)) {
							this.firstDown.Visible = true;
						} else if(this.secondDown.HitTest(point)) {
							this.secondDown.Visible = true;
						} else if(this.thirdDown.HitTest(point)) {
							this.thirdDown.Visible = true;
						}
					} else if(e.Type == TouchEventType.Move) {
						this.firstDown.Visible = false;
						this.secondDown.Visible = false;
						this.thirdDown.Visible = false;
						
						if(this.firstDown.HitTest(point)) {
							this.firstDown.Visible = true;
						} else if (this.secondDown.HitTest(point)) {
							this.secondDown.Visible = true;
						} else if(this.thirdDown.HitTest(point)) {
							this.thirdDown.Visible = true;
						}
					} else if(e.Type == TouchEventType.Up) {
						this.firstDown.Visible = false;
						this.secondDown.Visible = false;
						this.thirdDown.Visible = false;
						
						if(this.firstDown.HitTest(point)) {
							if(this.OnRequestProfile != null) this.OnRequestProfile(0);
						} else if(this.secondDown.HitTest(point)) {
							if(this.OnRequestProfile != null) this.OnRequestProfile(1);
						} else if(this.thirdDown.HitTest(point)) {
							if(this.OnRequestProfile != null) this.OnRequestProfile(2);
						}
					}
				}
			}
		}
	}
}
