/*
 * Builds an options menu with two tilted vertical sliders for music and effect volume, two on/off
 * toggles for life and hints, and a back button. The constructor creates the widgets, seeds them
 * from Game.options and only then subscribes handlers, so each later user change is written
 * straight back into Game.options and music volume is applied live. Each slider derives its 0..1
 * value from the knob's Y position, while the Buttons panel turns touch releases into toggle and
 * back events. Pressing back saves the profile unless in survival mode, fades the whole UI out and
 * pops the scene; entering and leaving swap the menu theme in and restore the previous one.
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
	public class OptionsScene : MenuBase
	{
		/// <summary>
		/// Drives the slide-in of the buttons panel, started only once the scene's fade-in has
		/// finished.
		/// </summary>
		private SlideInEffect buttonSlide;
		
		private SliderSound sliderSound;
		private SliderSFX sliderSFX;
		private Buttons buttons;
		
		private ImageBox slidersRope = new ImageBox();
		
		/// <summary>
		/// Theme that was playing when the scene was entered, so OnExit can restore it; None until
		/// OnEnter runs.
		/// </summary>
		private Music.ThemeSong prevSong = Music.ThemeSong.None;
		
		// A survival game has changed the profile in memory only: it must not be saved.
		private bool survival;
		
		public OptionsScene(bool survival = false) : base("Options")
		{
			this.survival = survival;
			
			//	INIT
			sliderSound = new SliderSound(this,1.8f*AppMain.SCALE_MULTIPLIER,30.0f);
			sliderSFX	= new SliderSFX(this,1.8f*AppMain.SCALE_MULTIPLIER,30.0f);
			buttons = new Buttons(this,1.5f*AppMain.SCALE_MULTIPLIER);
			AnimatedBackground bkg = new AnimatedBackground(this);
			
			buttonSlide = new SlideInEffect(buttons,Timings.UI_SLIDE_IN);	//	Init 'SlideInEffect' element
			buttons.Visible = false;
			//	SliderRope
			slidersRope.Image = LoadImage("/Application/Assets/images/menu/options/opt_sliders_background.png");
			// The rope art is scaled to the viewport height minus a 69-unit margin while keeping
			// its proportions; for a 200x400 image and a height of 500 the width becomes 500 / 2 =
			// 250.
			float aspect = (float)slidersRope.Image.Height / slidersRope.Image.Width;
			float height = AppMain.viewport.Height - 69.0f * AppMain.SCALE_MULTIPLIER;
			slidersRope.SetSize(height/aspect,height);
			slidersRope.SetPosition(135.0f * AppMain.SCALE_MULTIPLIER,0.0f);
			
			AddUIChild(bkg);
			AddUIChild(slidersRope);
			AddUIChild(sliderSound);
			AddUIChild(sliderSFX);
			AddUIChild(buttons);
			
			// Initial values are assigned before any handler is subscribed below, so opening the
			// scene neither writes the options back, changes the music volume nor plays a click
			// sound.
			sliderSound.Volume = Game.options.GameSound;
			sliderSFX.Volume   = Game.options.GameSFX;
			buttons.HintsOption = Game.options.GameHints;
			buttons.LifeOption = Game.options.GameLife;
			
			// Music volume is applied immediately while the knob moves; the effect volume is only
			// stored in the options.
			sliderSound.OnVolumeChanged += (float soundValue) =>
			{
				Game.options.GameSound = soundValue;
				Music.SetSoundVolume(soundValue);
			};
			sliderSFX.OnVolumeChanged += (float sfxValue) =>
			{
				Game.options.GameSFX = sfxValue;
			};
			buttons.OnHintsChanged += (bool option) =>
			{
				Game.options.GameHints	= option;
				Music.PlaySound(Music.SFXSong.Click);
			};
			buttons.OnLifeChanged += (bool option) =>
			{
				Game.options.GameLife	= option;
				Music.PlaySound(Music.SFXSong.Click);
			};
			buttons.OnBackPressed += () =>
			{
				// Guards against a second back press during the fade starting another save and
				// another scene pop.
				if(exiting)
					return;
				exiting = true;
				Game.options.paused = true;
				if(!survival) Game.Save();
				FadeOutEffect fadeEffect = new FadeOutEffect(ui.RootWidget,Timings.SCENE_FADE_OUT);
				
				// Popping waits for the fade to finish, so the whole root widget fades out before
				// the scene leaves.
				fadeEffect.EffectStopped += (object sender, EventArgs e) =>
				{
					delete_resources = true;
					Director.Instance.PopScene();
				};
				fadeEffect.Start();	
				Music.PlaySound(Music.SFXSong.Click);
			};
			
		}	
		
		public override void OnEnter()
		{
			base.OnEnter();
			// Remembered before switching so OnExit can put the same theme back.
			prevSong = Music.CurrentTheme;
			Music.PlayTheme(Music.ThemeSong.Menu);
		}
		
		public override void OnExit()
		{
			base.OnExit();
			Music.PlayTheme(prevSong);

		}
		protected override void AfterFadeInEffects(object sender, EventArgs e)
		{
			base.AfterFadeInEffects(sender, e);
			// The buttons panel was hidden at construction; its slide starts only after the scene
			// fade-in completes.
			buttonSlide.Start();
		}
		
		/// <summary>
		/// A vertical slider made of an add area at the top, a subtract area at the bottom and a
		/// draggable knob between them; the top of the track means full volume.
		/// </summary>
		private class SliderSound : Panel
		{
			public event VolumeChangedEvent OnVolumeChanged;
			/// <summary>
			/// The value is 1 when the knob sits at the top limit and 0 at the bottom limit.
			/// Example: with Height 300, a knob 50 high and the 50-unit buttons, the track runs
			/// from Y 25 to 225, so a knob at Y 125 gives 1 - 100/200 = 0.5.
			/// </summary>
			public float Volume
			{
				get
				{
					float min_range = addButton.Height/2.0f;
					float max_range = this.Height - subButton.Height/2.0f - slider.Height;
					
					float length = max_range - min_range;
					float current = slider.Y - min_range;
					
					return 1.0f - current/length;
				}
				set
				{
					// Values outside 0..1 are ignored. On the track above, 0.25 places the knob at
					// 0.75 * 200 + 25 = 175, and OnVolumeChanged is raised whenever a handler
					// exists, even if the value did not change.
					if(value >= 0.0f && value <= 1.0f)
					{
						float min_range = addButton.Height/2.0f;
						float max_range = this.Height - subButton.Height/2.0f - slider.Height;
						
						float length = max_range - min_range;
						
						float newY = (1.0f - value)*length + min_range;
						
						slider.SetPosition(slider.X, newY);
						
						if(OnVolumeChanged != null)
							OnVolumeChanged(Volume);
					}
				}
			}

			private float scale;
			/// <summary>
			/// Distance the knob moves per tap on the add or subtract area.
			/// </summary>
			private float step;
			/// <summary>
			/// True between a touch down on the knob and the next touch up; last_position holds the
			/// previous local touch point so moves are applied as deltas.
			/// </summary>
			private bool sliding = false;
			private Vector2 last_position;
			
			protected ImageBox slider = new ImageBox();
			protected Panel addButton = new Panel();
			protected Panel subButton = new Panel();
			
			public SliderSound(MenuBase container, float scale_xy=1.5f,float _step=30.0f) : base()
			{
				slider.TouchResponse = false;
				addButton.TouchResponse = false;
				subButton.TouchResponse = false;
				
				scale = scale_xy;
				step = _step;
				
				// A slight rotation tilts the whole slider; SliderSFX replaces it with the
				// opposite angle.
				this.Transform3D = Matrix4.RotationZ(0.03f);
				this.SetPosition(82.0f*scale_xy,5.0f*scale_xy);
				this.SetSize(50.0f*scale_xy,AppMain.viewport.Height-80.0f*scale_xy);
				
				// The add and subtract areas are fixed 50x50 unscaled panels with no image, used
				// only for hit testing.
				addButton.SetSize(50.0f*1.0f,50.0f*1.0f);
				subButton.SetSize(50.0f*1.0f,50.0f*1.0f);
				addButton.SetPosition(this.Width/2.0f-addButton.Width/2.0f,0.0f);
				subButton.SetPosition(this.Width/2.0f-subButton.Width/2.0f,this.Height-subButton.Height);
				
				slider.Image = container.LoadImage("/Application/Assets/images/menu/options/opt_sliders.png");
				// The knob image holds two frames stacked vertically; this slider shows the top
				// one and SliderSFX the bottom one.
				var cropHeight = slider.Image.Height / 2;
				slider.SetSize(slider.Image.Width*scale_xy,cropHeight*scale_xy);
				slider.SetPosition(this.Width/2f - slider.Width/3f*2f,this.Height/2.0f - slider.Height/2.0f);
				slider.CropArea = new ImageRect(0,0,slider.Image.Width,cropHeight);
				
				this.AddChildLast(addButton);
				this.AddChildLast(subButton);
				this.AddChildLast(slider);
				
			}
			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);
				
				foreach(TouchEvent t in touchEvents)
				{
					Vector2 pos = ConvertLocalToScreen(t.LocalPosition);
					
					// Volume is read before and after handling each event, so OnVolumeChanged
					// fires only when the knob actually moved.
					float old = Volume;
					
					if(t.Type == TouchEventType.Down)
					{
						if(addButton.HitTest(pos))
						{
							// Tapping the add area moves the knob up by step, clamped at the top
							// limit; the subtract area below mirrors this at the bottom limit.
							float newValue = slider.Y - step;
							if(newValue <= addButton.Height/2.0f)
								slider.SetPosition(slider.X,addButton.Height/2.0f);
							else
								slider.SetPosition(slider.X,newValue);

						}
						else
						if(subButton.HitTest(pos))
						{
							float newValue = slider.Y + step;
							if(newValue >= this.Height - slider.Height - subButton.Height/2.0f)
								slider.SetPosition(slider.X,this.Height - slider.Height - subButton.Height/2.0f);
							else
								slider.SetPosition(slider.X,newValue);

						}
						else
						if(slider.HitTest(pos))
						{
							sliding = true;
							last_position = t.LocalPosition;
						}
					}
					else
					if(t.Type == TouchEventType.Up)
					{
						// Any touch release ends a drag and plays a click, even if the knob never
						// moved.
						sliding = false;
						Music.PlaySound(Music.SFXSong.Click);
					}
					else
					if(t.Type == TouchEventType.Move)
					{
						if(sliding)
						{
							Vector2 now = t.LocalPosition;
							// Only the vertical delta since the previous move is applied, clamped
							// to both track limits, so the knob follows the finger without jumping
							// to it.
							Vector2 diff = now - last_position;
							last_position = now;
							
							float newValue = slider.Y + diff.Y;
							if(newValue < addButton.Height/2.0f)
								slider.SetPosition(slider.X, addButton.Height/2.0f);
							else
							if(newValue > this.Height - slider.Height - subButton.Height/2.0f)
								slider.SetPosition(slider.X, this.Height - slider.Height - subButton.Height/2.0f);
							else
								slider.SetPosition(slider.X, newValue);
						}
					}	
					
					float current = Volume;
					
					if(OnVolumeChanged != null && old != current)
						OnVolumeChanged(Volume);
				}
				
			}
		}
		
		/// <summary>
		/// Same slider as SliderSound, placed further right with the opposite tilt and showing the
		/// lower frame of the knob image.
		/// </summary>
		private class SliderSFX : SliderSound
		{
			public SliderSFX(MenuBase container, float scale_xy=1.5f,float _step=30.0f) : base(container,scale_xy,_step)
			{
				this.SetPosition(0.0f,0.0f);
				this.Transform3D = Matrix4.RotationZ(-0.03f);
				this.SetPosition(175.0f*scale_xy,25.0f*scale_xy);
				slider.CropArea = new ImageRect(0,slider.Image.Height/2,slider.CropArea.Width,slider.CropArea.Height);
			}	
		}
		/// <summary>
		/// Panel on the title image holding the life, hints and back controls; the icon images are
		/// pressed-state overlays that are visible only while a finger is over them.
		/// </summary>
		private class Buttons : ImageBox
		{	
			public event ActionEvent OnBackPressed;
			public event OptionChangedEvent OnLifeChanged;
			public event OptionChangedEvent OnHintsChanged;
			
			public bool LifeOption
			{
				get { return _lifeOption; } 
				set
				{ 
					// Setting the option relabels the button and raises OnLifeChanged; the scene's
					// first assignment happens before it subscribes, so that one raises nothing.
					lifeLabel.Text = Game.localization.GetValue("Life") + Game.localization.GetValue(value?"ON":"OFF");
					_lifeOption = value;
					
					if(OnLifeChanged != null)
						OnLifeChanged(_lifeOption);
				}
			}
			
			public bool HintsOption
			{
				get{ return _hintsOption; }
				set
				{
					hintsLabel.Text = Game.localization.GetValue("Hints: ")+Game.localization.GetValue(value?"ON":"OFF");
					_hintsOption = value;
					
					if(OnHintsChanged != null)
						OnHintsChanged(_hintsOption);
				}
			}
			
			private Label titleLabel = new Label();
			private Label lifeLabel = new Label();
			private Label hintsLabel = new Label();
			private Label backLabel = new Label();
			
			private ImageBox life = new ImageBox();
			private ImageBox hints = new ImageBox();
			private ImageBox back = new ImageBox();
			
			/// <summary>
			/// Each icon image is a strip of three equal frames and these rects select the middle
			/// one; a 300-wide image gives ImageRect(100, 0, 100, height).
			/// </summary>
			private ImageRect lifeDown;
			private ImageRect hintsDown;
			private ImageRect backDown;
			
			private bool _lifeOption = false;
			private bool _hintsOption = false;
			
			private float scale_xy;
			public Buttons(MenuBase container, float scale_xy=1.5f) : base()
			{
				this.scale_xy = scale_xy;
				
				Image = container.LoadImage("/Application/Assets/images/menu/options/opt_tittle.png");
				this.SetSize(Image.Width*scale_xy,Image.Height*scale_xy);
				this.SetPosition(AppMain.viewport.Width-this.Width-25.0f*scale_xy,0.0f);
				
				life.Image = container.LoadImage("/Application/Assets/images/menu/options/opt_icon2.png");
				hints.Image = container.LoadImage("/Application/Assets/images/menu/options/opt_icon3.png");
				back.Image = container.LoadImage("/Application/Assets/images/menu/options/opt_icon.png");
				
				int lifeW = life.Image.Width/3;
				int lifeH = life.Image.Height;
				
				int hintsW = hints.Image.Width/3;
				int hintsH = hints.Image.Height;
				
				int backW = back.Image.Width/3;
				int backH = back.Image.Height;
				
				
				life.SetSize(lifeW*scale_xy,lifeH*scale_xy);
				hints.SetSize(hintsW*scale_xy,hintsH*scale_xy);
				back.SetSize(backW*scale_xy,backH*scale_xy);
				
				
				life.SetPosition(53.0f*scale_xy,114.0f*scale_xy);
				hints.SetPosition(93.0f*scale_xy,180.0f*scale_xy);
				back.SetPosition(158.0f*scale_xy,243.0f*scale_xy);
				
				lifeDown = 	new ImageRect(lifeW,0,lifeW,lifeH);
				hintsDown = new ImageRect(hintsW,0,hintsW,hintsH);
				backDown = 	new ImageRect(backW,0,backW,backH);
				
				life.TouchResponse = false;
				hints.TouchResponse = false;
				back.TouchResponse = false;
				
				// The pressed frames stay hidden until a touch lands on them.
				life.Visible = false;
				hints.Visible = false;
				back.Visible = false;
				
				life.CropArea = lifeDown;
				hints.CropArea = hintsDown;
				back.CropArea = backDown;
				
				SetLabels();
				
				this.AddChildLast(life);
				this.AddChildLast(hints);
				this.AddChildLast(back);
				this.AddChildLast(titleLabel);
				this.AddChildLast(lifeLabel);
				this.AddChildLast(hintsLabel);
				this.AddChildLast(backLabel);
			}
			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);
				
				foreach(var t in touchEvents)
				{
					var pos = ConvertLocalToScreen(t.LocalPosition);
					// A touch down only highlights; nothing is toggled until release.
					if(t.Type == TouchEventType.Down)
					{
						if(life.HitTest(pos))
						{
							life.Visible = true;
						}
						else 
						if(hints.HitTest(pos))
						{
							hints.Visible = true;
						}
						else
						if(back.HitTest(pos))
						{
							back.Visible = true;
						}
					}
					else
					if(t.Type == TouchEventType.Move)
					{
						// On move every overlay is hidden and at most one is shown again, so the
						// highlight follows the finger between buttons.
						life.Visible = false;
						hints.Visible = false;
						back.Visible = false;
						
						if(life.HitTest(pos))
						{
							life.Visible = true;
						}
						else 
						if(hints.HitTest(pos))
						{
							hints.Visible = true;
						}
						else
						if(back.HitTest(pos))
						{
							back.Visible = true;
						}
					}
					else
					if(t.Type == TouchEventType.Up)
					{
						// A release toggles an option or goes back only when it happens over a
						// button, so sliding off a button cancels the press.
						life.Visible = false;
						hints.Visible = false;
						back.Visible = false;
						
						if(life.HitTest(pos))
						{
							LifeOption = !LifeOption;
						}
						else 
						if(hints.HitTest(pos))
						{
							HintsOption = !HintsOption;
						}
						else
						if(back.HitTest(pos))
						{
							if(OnBackPressed != null)
								OnBackPressed();
						}
					}
				}
			
			}
			
			private void SetLabels()
			{
				backLabel.TouchResponse = false;
				hintsLabel.TouchResponse = false;
				lifeLabel.TouchResponse = false;
				titleLabel.TouchResponse = false;
				
				// Back and title use the shared 19-point font; the toggle labels use a GoodDog
				// font sized by the asset scale.
				var def = Game.resource.font._19;
				var goodDogFont = new UIFont("/Application/Assets/fonts/GoodDog.ttf",(int)(19*Game.resource.AssetScale), FontStyle.Regular);
				
				backLabel.Font = def;
				hintsLabel.Font = goodDogFont;
				lifeLabel.Font = goodDogFont;
				titleLabel.Font = def;
				
				titleLabel.TextColor = new UIColor(0.3f,0.8f,0.0f,1.0f);
				backLabel.TextColor = new UIColor(1.0f,0.5f,0.0f,1.0f);
				lifeLabel.TextColor = backLabel.TextColor;
				hintsLabel.TextColor = backLabel.TextColor;
				
				backLabel.Text = Game.localization.GetValue("Back");
				hintsLabel.Text = Game.localization.GetValue("Hints: ") + (_hintsOption? Game.localization.GetValue("ON") : Game.localization.GetValue("OFF"));
				lifeLabel.Text = Game.localization.GetValue("Life") + (_hintsOption? Game.localization.GetValue("ON") : Game.localization.GetValue("OFF"));
				titleLabel.Text = Game.localization.GetValue("Options");
				
				// Each label gets a height matching its text before it is placed.
				backLabel.SetSize(backLabel.Width,backLabel.TextHeight);
				hintsLabel.SetSize(hintsLabel.Width,hintsLabel.TextHeight);
				lifeLabel.SetSize(lifeLabel.Width,lifeLabel.TextHeight);
				titleLabel.SetSize(titleLabel.Width,titleLabel.TextHeight);

				titleLabel.Transform3D = Matrix4.RotationZ(-0.15f);
				lifeLabel.Transform3D = titleLabel.Transform3D;
				hintsLabel.Transform3D = titleLabel.Transform3D;
				backLabel.Transform3D = Matrix4.RotationZ(0.05f);
				
				// Measured text widths let each label be centred horizontally on a fixed design
				// point scaled by scale_xy, and vertically by half its text height.
				int bW = backLabel.Font.GetFont().GetTextWidth(backLabel.Text);
				int hW = hintsLabel.Font.GetFont().GetTextWidth(hintsLabel.Text);
				int lW = lifeLabel.Font.GetFont().GetTextWidth(lifeLabel.Text);
				int tW = titleLabel.Font.GetFont().GetTextWidth(titleLabel.Text);
				
				backLabel.SetPosition(205.0f*scale_xy - bW/2.0f,270.0f*scale_xy - backLabel.TextHeight/2.0f);
			    hintsLabel.SetPosition(157.0f*scale_xy - hW/2.0f,212.0f*scale_xy - hintsLabel.TextHeight/2.0f);
				lifeLabel.SetPosition(115.0f*scale_xy - lW/2.0f,150.0f*scale_xy - lifeLabel.TextHeight/2.0f);
				titleLabel.SetPosition(120.0f*scale_xy - tW/2.0f,60.0f*scale_xy - titleLabel.TextHeight/2.0f);
			}
			
		
		}
		
	}
}
