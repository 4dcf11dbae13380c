/*
 * Builds the difficulty menu: an animated background, a left title panel with a Back button, and a
 * right panel with four difficulty buttons. The two panels start hidden and slide down into view
 * once the scene's fade-in has finished. Each panel handles its own touches and raises an event on
 * release over a button. The scene handles those events: it stores the chosen difficulty in the
 * active profile and opens the opera selection, or returns to the title scene.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class DifficultyScene : MenuBase
	{
		/// <summary>
		/// Slide for the title panel; it is built in the constructor and only started in
		/// AfterFadeInEffects.
		/// </summary>
		private SlideInEffect buttonsSlide;
		private SlideInEffect optionsSlide;
		
		public DifficultyScene() : base("Dificulty Scene")
		{
			var animatedBackground = new AnimatedBackground(this);
			
			// Both panels get the same scale, so their design coordinates, which are multiplied by
			// it, stay in proportion with each other.
			var buttons = new Buttons(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			var options = new Options(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			
			this.buttonsSlide = new SlideInEffect(buttons, Timings.UI_SLIDE_IN, FourWayDirection.Down, SlideInEffectInterpolator.Linear);
			this.optionsSlide = new SlideInEffect(options, Timings.UI_SLIDE_IN, FourWayDirection.Down, SlideInEffectInterpolator.Linear);
			
			// The panels stay hidden until the slides run after the fade-in, so they do not appear
			// before their animation starts.
			options.Visible = false;
			buttons.Visible = false;
			
			// Children are added in draw order, so the background sits beneath both panels.
			this.AddUIChild(animatedBackground);
			this.AddUIChild(buttons);
			this.AddUIChild(options);
			
			options.OnDifficultySelected += (Game.Difficulty difficulty) =>
			{
				// Once exiting is set, further presses are ignored, so a second tap cannot start
				// another scene change. The difficulty is written to the profile before the scene
				// changes.
				if (exiting) return;
				Game.profile[Game.active_profile].difficulty = difficulty;
				ChangeScene(() => new ChooseOperaScene());
				Music.PlaySound(Music.SFXSong.Click);
			};
			
			buttons.OnBackPressed += () =>
			{
				// Same guard as the difficulty handler: only the first Back press during an exit
				// starts a scene change.
				if (exiting) return;
				ChangeScene(() => new PSPTitleScene());
				Music.PlaySound(Music.SFXSong.Click);
			};
		}
		
		/// <summary>
		/// The base fade-in handling runs first, and then both panels slide in together.
		/// </summary>
		protected override void AfterFadeInEffects(object sender, EventArgs e)
		{
			base.AfterFadeInEffects(sender, e);
			
			this.buttonsSlide.Start();
			this.optionsSlide.Start();
		}
		
		/// <summary>
		/// Title panel with a Back hotspot. The hotspot is an invisible highlight image that is
		/// shown while it is touched.
		/// </summary>
		private class Buttons : ImageBox
		{
			public event ActionEvent OnBackPressed;
		
			private Label titleLabel = new Label();
			private Label backLabel = new Label();
			
			/// <summary>
			/// Highlight for the Back hotspot. Its bounds double as the hit area even while it is
			/// hidden.
			/// </summary>
			private ImageBox backDown = new ImageBox();
			private float scale_xy;
			
			public Buttons(MenuBase container, float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;
				this.Image = container.LoadImage("/Application/Assets/images/menu/n_game/n_game_tittle.png");
				this.SetSize(this.Image.Width * scale_xy, this.Image.Height * scale_xy);
				
				// The negative y places a third of the panel above the top edge of the screen.
				this.SetPosition (0f, -(this.Height/3f));
				
				this.backDown.Image = container.LoadImage("/Application/Assets/images/menu/n_game/n_game_icons.png");
				
				// Integer division splits the icon sheet into 2 columns and 5 rows. For example, a
				// 200x500 sheet gives 100x100 cells.
				var width = this.backDown.Image.Width / 2;
				var height = this.backDown.Image.Height / 5;
				
				this.backDown.SetSize(width * scale_xy, height * scale_xy);
				// Centred horizontally but shifted 7 design units left, and placed 6 units above
				// the panel's bottom edge, with both offsets scaled.
				this.backDown.SetPosition(
					(this.Width / 2) - (this.backDown.Width / 2) - 7f * scale_xy,
					this.Height - this.backDown.Height - 6f * scale_xy
				);
				// Uses the cell in the right column of the top row.
				this.backDown.CropArea = new ImageRect(width, 0,	width, height);
				
				this.backDown.Visible = false;
				// With touch response turned off, touches pass to the panel, which then hit-tests
				// the hidden image itself.
				this.backDown.TouchResponse = false;
				
				this.SetLabels();
				
				this.AddChildLast(this.backDown);
				this.AddChildLast(this.titleLabel);
				this.AddChildLast(this.backLabel);
			}
		
			protected override void OnTouchEvent(TouchEventCollection touchEvents)
			{
				base.OnTouchEvent(touchEvents);
				
				foreach (TouchEvent t in touchEvents)
				{
					// HitTest is given screen coordinates, so the touch's local position is
					// converted first.
					var p = this.ConvertLocalToScreen(t.LocalPosition);
					
					if (t.Type == TouchEventType.Down)
					{
						if (this.backDown.HitTest(p)) {
							this.backDown.Visible = true;
						}
					}
					else if (t.Type == TouchEventType.Move)
					{
						// Dragging off the hotspot removes the highlight, and dragging back onto
						// it shows the highlight again.
						if (this.backDown.HitTest(p)) {
							this.backDown.Visible = true;
						} else
							this.backDown.Visible = false;
					}
					else if (t.Type == TouchEventType.Up)
					{
						// The highlight is always cleared on release. OnBackPressed fires only if
						// the finger is lifted over the hotspot, so pressing and sliding away
						// cancels the press.
						this.backDown.Visible = false;
						if (this.backDown.HitTest(p)) {
							if (this.OnBackPressed != null)
								this.OnBackPressed();
						}
					}
				}
			}
			
			/// <summary>
			/// Styles and lays out the title and Back labels. Each label is centred on a fixed
			/// design point multiplied by scale_xy.
			/// </summary>
			private void SetLabels()
			{
				this.titleLabel.TouchResponse = false;
				this.backLabel.TouchResponse = false;
				
				this.titleLabel.TextColor = new UIColor(0.3f, 0.8f, 0f, 1f);
				this.backLabel.TextColor = new UIColor(1f, 0.5f, 0f, 1);
				
				this.titleLabel.Font = Game.resource.font._19;
				this.backLabel.Font = Game.resource.font._13;
				
				this.titleLabel.Text = Game.localization.GetValue("Title");
				this.backLabel.Text = Game.localization.GetValue("Back");
				
				// Text widths are measured in pixels from the actual font, so centring works for
				// any localized string.
				int titleLabelTextWidth = this.titleLabel.Font.GetFont().GetTextWidth(this.titleLabel.Text);
				int backLabelTextWidth = this.backLabel.Font.GetFont().GetTextWidth(this.backLabel.Text);
				
				// The title gets 50 pixels of padding beyond its text width. The Back label keeps
				// its current width.
				this.titleLabel.SetSize (
					titleLabelTextWidth + 50.0f,
					this.titleLabel.TextHeight
				);
				this.backLabel.SetSize (
					this.backLabel.Width,
					this.backLabel.TextHeight
				);
				
				// Both labels are tilted 0.1 radians, about 5.7 degrees, around Z.
				this.titleLabel.Transform3D = Matrix4.RotationZ(0.1f);
				this.backLabel.Transform3D = Matrix4.RotationZ(0.1f);
				
				// Centres the text on the point (125, 342) in design units. For example, with
				// scale_xy 1.5 and a 100-pixel text width, x = 187.5 - 50 = 137.5.
				this.titleLabel.SetPosition (
					125.0f * scale_xy - titleLabelTextWidth/2f,
					342.0f * scale_xy - this.titleLabel.Height/2
				);
				
				this.backLabel.SetPosition (
					122 * scale_xy - backLabelTextWidth/2f,
					417.0f * scale_xy - this.backLabel.Height/2
				);
			}
		}
		
		/// <summary>
		/// Panel with four difficulty hotspots. Each hotspot is a hidden highlight image with a
		/// label on top of it.
		/// </summary>
		private class Options : ImageBox
		{
			/// <summary>
			/// Raised on release over a hotspot, with the matching difficulty.
			/// </summary>
			public event ChooseDifficultyEvent OnDifficultySelected;
			
			private ImageBox easyPressed = new ImageBox();
			private ImageBox normalPressed = new ImageBox();
			private ImageBox hardPressed = new ImageBox();
			private ImageBox insanePressed = new ImageBox();
			
			private Label easyLabel = new Label();
			private Label normalLabel = new Label();
			private Label hardLabel = new Label();
			private Label insaneLabel = new Label();
			
			private float scale_xy;
			
			public Options(MenuBase container, float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;
				this.Image = container.LoadImage("/Application/Assets/images/menu/n_game/n_game_options.png");
				this.SetSize(this.Image.Width * scale_xy, this.Image.Height * scale_xy);
				
				// Aligns the panel's right edge with the right edge of the viewport.
				this.SetPosition(AppMain.viewport.Width - this.Width, 0f);
				var img = container.LoadImage("/Application/Assets/images/menu/n_game/n_game_icons.png");
				
				// Uses the same 2x5 cell grid as the Back hotspot. One image instance is shared by
				// all four highlights.
				var width = img.Width / 2;
				var height = img.Height / 5;
				
				this.easyPressed.Image = img;
				this.normalPressed.Image = img;
				this.hardPressed.Image = img;
				this.insanePressed.Image = img;
				
				this.easyPressed.SetSize (width *scale_xy, height *scale_xy);
				this.normalPressed.SetSize (width *scale_xy, height *scale_xy);
				this.hardPressed.SetSize (width *scale_xy, height *scale_xy);
				this.insanePressed.SetSize (width *scale_xy, height *scale_xy);
				
				// The design offsets step down the panel by roughly 75 units, with small x shifts
				// that follow the artwork.
				this.easyPressed.SetPosition (26f * scale_xy, 12f * scale_xy);
				this.normalPressed.SetPosition (30f * scale_xy, 87f * scale_xy);
				this.hardPressed.SetPosition (34f * scale_xy, 160f * scale_xy);
				this.insanePressed.SetPosition (31f * scale_xy, 235f * scale_xy);
				
				this.easyPressed.TouchResponse = false;
				this.normalPressed.TouchResponse = false;
				this.hardPressed.TouchResponse = false;
				this.insanePressed.TouchResponse = false;
				
				// Easy, Normal, Hard and Insane use rows 1 to 4 of the right column. Row 0 belongs
				// to the Back hotspot.
				this.easyPressed.CropArea = new ImageRect(width, height, width, height);
				this.normalPressed.CropArea = new ImageRect(width, height * 2, width, height);
				this.hardPressed.CropArea = new ImageRect(width, height * 3, width, height);
				this.insanePressed.CropArea = new ImageRect(width, height * 4, width, height);
				
				this.easyPressed.Visible = false;
				this.normalPressed.Visible = false;
				this.hardPressed.Visible = false;
				this.insanePressed.Visible = false;
				
				this.SetLabels();
				
				// Highlights are added before the labels so that the labels are drawn on top of
				// them.
				this.AddChildLast(this.easyPressed);
				this.AddChildLast(this.normalPressed);
				this.AddChildLast(this.hardPressed);
				this.AddChildLast(this.insanePressed);
				
				this.AddChildLast(this.easyLabel);
				this.AddChildLast(this.normalLabel);
				this.AddChildLast(this.hardLabel);
				this.AddChildLast(this.insaneLabel);
			}
		
			protected override void OnTouchEvent(TouchEventCollection touchEvents)
			{
				base.OnTouchEvent(touchEvents);
				foreach (TouchEvent t in touchEvents)
				{
					var p = this.ConvertLocalToScreen(t.LocalPosition);
					
					// On touch down, only the first matching hotspot in the else-if order lights
					// up, and the others are left unchanged.
					if (t.Type == TouchEventType.Down)
					{
						if (this.easyPressed.HitTest(p)) {
							this.easyPressed.Visible = true;
						} else if (this.normalPressed.HitTest(p)) {
							this.normalPressed.Visible = true;
						} else if (this.hardPressed.HitTest(p)) {
							this.hardPressed.Visible = true;
						} else if (this.insanePressed.HitTest(p)) {
							this.insanePressed.Visible = true;
						}
					}
					else if (t.Type == TouchEventType.Move)
					{
						// Every highlight is cleared before testing, so at most one stays lit
						// while the finger drags across buttons.
						this.easyPressed.Visible = false;
						this.normalPressed.Visible = false;
						this.hardPressed.Visible = false;
						this.insanePressed.Visible = false;
						if (this.easyPressed.HitTest(p)) {
							this.easyPressed.Visible = true;
						} else if (this.normalPressed.HitTest(p)) {
							this.normalPressed.Visible = true;
						} else if (this.hardPressed.HitTest(p)) {
							this.hardPressed.Visible = true;
						} else if (this.insanePressed.HitTest(p)) {
							this.insanePressed.Visible = true;
						}
					}
					else if (t.Type == TouchEventType.Up)
					{
						// Clearing everything before the hit test leaves no highlight after a
						// release. A difficulty is chosen only when the release lands on a
						// hotspot, and the first match wins.
						this.easyPressed.Visible = false;
						this.normalPressed.Visible = false;
						this.hardPressed.Visible = false;
						this.insanePressed.Visible = false;
						if (this.easyPressed.HitTest(p)) {
							if (this.OnDifficultySelected != null)
								this.OnDifficultySelected(Game.Difficulty.Easy);
						} else if (this.normalPressed.HitTest(p)) {
							if (this.OnDifficultySelected != null)
								this.OnDifficultySelected(Game.Difficulty.Normal);
						} else if (this.hardPressed.HitTest(p)) {
							if (this.OnDifficultySelected != null)
								this.OnDifficultySelected(Game.Difficulty.Hard);
						} else if (this.insanePressed.HitTest(p)) {
							if (this.OnDifficultySelected != null)
								this.OnDifficultySelected(Game.Difficulty.Insane);
						}
					}
				}
			}
		
			/// <summary>
			/// All four labels share one font, one colour and one layout formula. Only their design
			/// points and tilt differ.
			/// </summary>
			private void SetLabels()
			{
				this.easyLabel.TouchResponse = false;
				this.normalLabel.TouchResponse = false;
				this.hardLabel.TouchResponse = false;
				this.insaneLabel.TouchResponse = false;
				
				var font = Game.resource.font._19;
				
				this.easyLabel.Font = font;
				this.normalLabel.Font = font;
				this.hardLabel.Font = font;
				this.insaneLabel.Font = font;
				
				this.easyLabel.TextColor = new UIColor(1f, 0.5f, 0f, 1f);
				// The other labels copy Easy's colour, so changing that one value recolours all
				// four.
				this.normalLabel.TextColor = this.easyLabel.TextColor;
				this.hardLabel.TextColor = this.easyLabel.TextColor;
				this.insaneLabel.TextColor = this.easyLabel.TextColor;
				
				this.easyLabel.Text = Game.localization.GetValue("Easy");
				this.normalLabel.Text = Game.localization.GetValue("Normal");
				this.hardLabel.Text = Game.localization.GetValue("Difficult");
				this.insaneLabel.Text = Game.localization.GetValue("Insane");
				
				// The height is set to the text height, which the positioning below uses for
				// vertical centring.
				this.easyLabel.SetSize (
					this.easyLabel.Width,
					this.easyLabel.TextHeight
				);
				this.normalLabel.SetSize (
					this.normalLabel.Width,
					this.normalLabel.TextHeight
				);
				this.hardLabel.SetSize (
					this.hardLabel.Width,
					this.hardLabel.TextHeight
				);
				this.insaneLabel.SetSize (
					this.insaneLabel.Width,
					this.insaneLabel.TextHeight
				);
				
				// Normal tilts the opposite way, by 0.15 radians. Hard and Insane reuse Easy's
				// -0.1 tilt.
				this.easyLabel.Transform3D = Matrix4.RotationZ(-0.1f);
				this.normalLabel.Transform3D = Matrix4.RotationZ(0.15f);
				this.hardLabel.Transform3D = this.easyLabel.Transform3D;
				this.insaneLabel.Transform3D = this.easyLabel.Transform3D;
				
				int easyTextWidth = this.easyLabel.Font.GetFont().GetTextWidth(this.easyLabel.Text);
				int normalTextWidth = this.normalLabel.Font.GetFont().GetTextWidth(this.normalLabel.Text);
				int hardTextWidth = this.hardLabel.Font.GetFont().GetTextWidth(this.hardLabel.Text);
				int insaneTextWidth = this.insaneLabel.Font.GetFont().GetTextWidth(this.insaneLabel.Text);
				
				// The text is centred on the design point (120, 45), with the same arithmetic as
				// the title label. Each label's point sits near its highlight's position.
				this.easyLabel.SetPosition (
					120.0f * scale_xy - easyTextWidth / 2f,
					45.0f * scale_xy - this.easyLabel.TextHeight / 2
				);
				this.normalLabel.SetPosition (
					135.0f * scale_xy - normalTextWidth / 2f,
					115.0f * scale_xy - this.normalLabel.TextHeight / 2
				);
				this.hardLabel.SetPosition (
					120.0f * scale_xy - hardTextWidth / 2f,
					202.0f * scale_xy - this.hardLabel.TextHeight / 2
				);
				// Insane's centre x of 97 is further left than the others, and its y of 275 lines
				// up with the lowest highlight at 235.
				this.insaneLabel.SetPosition (
					97.0f * scale_xy - insaneTextWidth / 2f,
					275.0f * scale_xy - this.insaneLabel.TextHeight / 2
				);
			}
		}
	}
}
