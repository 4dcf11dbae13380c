/*
 * Builds a training menu scene with six profession icons along the bottom, a tip label, a fire
 * animation and a back button over a full-screen background, plus one hidden popup per profession.
 * Pressing an icon slides in the popup chosen by the profession's integer value.
 * current_shown_panel remembers which popup is open until its slide-out ends. A double tap on the
 * background flips the tip, starts the fire and shows the gesture detectors. Either the fire
 * ending or a completed profession gesture turns the detectors off and allows the next double tap,
 * and a completed gesture also zooms the matching icon in and back out.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class TrainProfessionsScene : MenuBase
	{
		// DECLARATION AREA
		
		private GestureDetectors detectors = new GestureDetectors(true, true, 1.5f * AppMain.SCALE_MULTIPLIER);
		private DoubleTapGestureDetector doubleTap = new DoubleTapGestureDetector();
		private TapGestureDetector tap = new TapGestureDetector();
		private Tips tips = new Tips(1.5f * AppMain.SCALE_MULTIPLIER);
		
		/// <summary>
		/// Indexed by the integer value of Game.ProfessionType in Profession's constructor, so the
		/// entry order must follow that enum, not the order of the buttons.
		/// </summary>
		private static string[] images = new string[6] {
			"/Application/Assets/images/menu/hud/Profesiones/Atrezzista.png",
			"/Application/Assets/images/menu/hud/Profesiones/Productor.png",
			"/Application/Assets/images/menu/hud/Profesiones/Electricista.png",
			"/Application/Assets/images/menu/hud/Profesiones/Publico.png",
			"/Application/Assets/images/menu/hud/Profesiones/Ebanista.png",
			"/Application/Assets/images/menu/hud/Profesiones/Tramoyista.png"
		};
		
		/// <summary>
		/// A non-interactive icon; ProfessionButtons hit-tests each icon itself to detect presses.
		/// </summary>
		private class Profession : ImageBox
		{
			private Game.ProfessionType _profession;
			public Game.ProfessionType ProfessionType { get { return _profession; } }
	
			public Profession(MenuBase container, Game.ProfessionType profession, float scale_xy = 1.5f)
			{
				_profession = profession;
				Image = container.LoadImage(images[(int)profession]);
				SetSize(Image.Width * scale_xy, Image.Height * scale_xy);
				SetPosition(0f, 0f);
				// With TouchResponse off, the touch is left to the containing ProfessionButtons
				// and its OnTouchEvent.
				TouchResponse = false;
				// With a centered pivot, later SetPosition calls place the icon's center, which is
				// why the first icon is placed at half its width and height.
				PivotType = PivotType.MiddleCenter;
			}
		}
		
		private class Background : ImageBox {
			public Background(MenuBase container, float scale_xy = 1.5f) 
			{
				Image = container.LoadImage("/Application/Assets/images/menu/hud/Profesiones/bak.png");
				// Sized to the whole viewport, so the tap and double-tap detectors attached to it
				// in the scene cover the full screen area.
				SetSize(AppMain.viewport.Width, AppMain.viewport.Height);
				SetPosition(0f, 0f);
			}
		}
		
		private class ProfessionButtons : ContainerWidget 
		{
			/// <summary>
			/// Slots hold the icons in button order, which differs from the order of the enum
			/// values; ScaleAnimation translates between the two.
			/// </summary>
			private Profession[] professions = new Profession[6];
			
			/// <summary>
			/// The icon under the most recent Down touch, or null if that touch landed between
			/// icons; it is checked again on Up.
			/// </summary>
			private Profession last_touch = null;
			
			public event ProfessionEvent OnProfessionPressed;
			
			public ProfessionButtons(MenuBase container, float scale_xy = 1.5f)
			{
				float margin = 25f * scale_xy;
				
				professions[0] = new Profession(container, Game.ProfessionType.Applause, scale_xy);
				professions[1] = new Profession(container, Game.ProfessionType.Cabinetmaker, scale_xy);
				professions[2] = new Profession(container, Game.ProfessionType.Electrician, scale_xy);
				professions[3] = new Profession(container, Game.ProfessionType.Producer, scale_xy);
				professions[4] = new Profession(container, Game.ProfessionType.Public, scale_xy);
				professions[5] = new Profession(container, Game.ProfessionType.Sceneshifter, scale_xy);
				
				professions[0].SetPosition(professions[0].Width / 2f, professions[0].Height / 2f);
				// Each icon's center is one width plus margin * scale_xy to the right of the
				// previous one. Because margin already includes scale_xy, at scale 1.5 the gap is
				// 25 × 1.5 × 1.5 = 56.25.
				professions[1].SetPosition(professions[0].X + professions[0].Width + margin * scale_xy, professions[0].Y);
				professions[2].SetPosition(professions[1].X + professions[1].Width + margin * scale_xy, professions[0].Y);
				professions[3].SetPosition(professions[2].X + professions[2].Width + margin * scale_xy, professions[0].Y);
				professions[4].SetPosition(professions[3].X + professions[3].Width + margin * scale_xy, professions[0].Y);
				professions[5].SetPosition(professions[4].X + professions[4].Width + margin * scale_xy, professions[0].Y);
				
				AddChildLast(professions[0]);
				AddChildLast(professions[1]);
				AddChildLast(professions[2]);
				AddChildLast(professions[3]);
				AddChildLast(professions[4]);
				AddChildLast(professions[5]);
				
				// The width is six times the first icon's width plus five gaps, so it matches the
				// row only when all icons share that width. The row is then centered horizontally,
				// 13 * scale_xy above the bottom edge.
				SetSize((professions[0].Width * 6f) + (margin * scale_xy * 5), professions[0].Height);
				SetPosition((AppMain.viewport.Width / 2f) - (this.Width / 2f), AppMain.viewport.Height - this.Height - 13f * scale_xy);
			}
			
			protected override void OnTouchEvent(TouchEventCollection touchEvents)
			{
				base.OnTouchEvent(touchEvents);
				foreach(TouchEvent touch_event in touchEvents)
				{
					// HitTest takes screen coordinates, so the local touch position is converted
					// first.
					Vector2 point = ConvertLocalToScreen(touch_event.LocalPosition);
					if(touch_event.Type == TouchEventType.Down)
					{
						// Reset on every Down, so an icon from an earlier press can't be matched
						// on a later Up.
						last_touch = null;
						foreach(Profession profession in professions)
						{
							if(profession.HitTest(point))
							{
								last_touch = profession;
								break;
							}
						}
					}
					else
					if(touch_event.Type == TouchEventType.Up)
					{
						// A press counts only if the finger goes down and lifts on the same icon.
						if(last_touch != null && last_touch.HitTest(point) && OnProfessionPressed != null)
							OnProfessionPressed(last_touch.ProfessionType);
					}
				}
			}
			
			public void ScaleAnimation(Game.ProfessionType profession)
			{
				// Maps an enum integer value to a slot in professions; for example, value 1 picks
				// professions[4] and value 3 picks professions[1].
				int[] reorder = new int[6]{0,4,2,1,3,5};
				
				Profession prof = professions[reorder[(int)profession]];
				// Zooms the icon to 1.5. When that effect stops, the code waits
				// PROFESSION_UNDO_ZOOM_DELAY and then zooms back to 1; both lambdas capture prof.
				ZoomEffect zoom = new ZoomEffect(prof, Timings.PROFESSION_ZOOM, 1.5f);
				zoom.EffectStopped += (sender, e) => {
					DelayedExecutor.CreateAndStart(Timings.PROFESSION_UNDO_ZOOM_DELAY, () => {
						ZoomEffect back = new ZoomEffect(prof, Timings.PROFESSION_ZOOM, 1);
						back.Start();
					});
				};
				zoom.Start();
			}
		}
		
		private class Tips : Label 
		{
			/// <summary>
			/// Localization keys, not display text; they are looked up through Game.localization.
			/// </summary>
			private static string[] tips = new string[2] {
				"Text Training 1",
				"Text Training 2"
			};
			private int tip = 0;
			
			public void FlipTip()
			{
				// Advances cyclically: with two keys the index goes 0, 1, 0, so two flips bring
				// back the original tip.
				tip++;
				tip = tip % tips.Length;
				Text = Game.localization.GetValue(tips[tip]);
			}
			
			public Tips(float scale_xy = 1.5f)
			{
				SetSize(AppMain.viewport.Width / 4.5f, AppMain.viewport.Height / 5f);
				HorizontalAlignment = HorizontalAlignment.Center;
				VerticalAlignment = VerticalAlignment.Middle;
				LineBreak = LineBreak.Word;
				Font = Game.resource.font._14;
				Text = Game.localization.GetValue(tips[tip]);
			}
		}
		
		private class BackButton : ImageBox
		{
			public event ActionEvent OnPressed;
			
			Label text = new Label();
			
			public BackButton(MenuBase container, float scale_xy = 1.5f)
			{
				Image = container.LoadImage("/Application/Assets/images/menu/map/boton.png");
				
				// The button image holds two states side by side, so each state is half the
				// image's width; integer division drops an odd pixel.
				int height = Image.Height;
				int width = Image.Width / 2;
				
				SetSize(width * scale_xy, height * scale_xy);
				SetPosition(AppMain.viewport.Width - this.Width - 15f * scale_xy, AppMain.viewport.Height - this.Height - 9f * scale_xy);
				
				// up is the left half and down the right half; swapping CropArea between them
				// shows the pressed state.
				up = new ImageRect(0, 0, width, height);
				down = new ImageRect(width, 0, width, height);
				
				CropArea = up;
				
				text.TouchResponse = false;
				text.Font = Game.resource.font._13;
				text.Text = Game.localization.GetValue("Back");
				text.SetSize(this.Width, this.Height);
				text.SetPosition(0, 0);
				text.HorizontalAlignment = HorizontalAlignment.Center;
				text.VerticalAlignment = VerticalAlignment.Middle;
				AddChildLast(text);
			}
			
			ImageRect down, up;
			
			protected override void OnTouchEvent(TouchEventCollection touchEvents)
			{
				base.OnTouchEvent(touchEvents);
				foreach(TouchEvent touch_event in touchEvents)
				{
					if(touch_event.Type == TouchEventType.Down)
					{
						CropArea = down;
					}
					if(touch_event.Type == TouchEventType.Up)
					{
						CropArea = up;
						// OnPressed fires only when the lift lands inside the button.
						if(OnPressed != null && HitTest(ConvertLocalToScreen(touch_event.LocalPosition))) OnPressed();
					}
				}
			}
		}
		
		public class Popup : ImageBox
		{
			public event ActionEvent OnHidden;
			
			private float scale_xy;
			
			/// <summary>
			/// True while either slide runs. AnimateIn and AnimateOut return early while it is set,
			/// so a request made during a slide is dropped rather than queued.
			/// </summary>
			private bool animating = false;
			
			private SlideInEffect slideIn;
			private SlideOutEffect slideOut;
			
			public Popup(MenuBase container, string title, string text, string img, float scale_xy = 1.5f) 
			{
				this.scale_xy = scale_xy;
				
				slideIn = new SlideInEffect(this, Timings.UI_SLIDE_IN, FourWayDirection.Down);
				slideOut = new SlideOutEffect(this, Timings.UI_SLIDE_IN, FourWayDirection.Up);
				
				slideIn.EffectStopped += (sender, e) => {
					animating = false;
				};
				
				// Only the slide-out hides the popup and raises OnHidden, which the scene uses to
				// clear current_shown_panel.
				slideOut.EffectStopped += (sender, e) => {
					animating = false;
					Visible = false;
					if(OnHidden != null) OnHidden();
				};
				
				Image = container.LoadImage("/Application/Assets/images/menu/statistics/statistics_frame_empty.png");
				SetSize(Image.Width * scale_xy, Image.Height * scale_xy);
				// The popup starts centered horizontally, just above the top edge, and hidden.
				SetPosition((AppMain.viewport.Width / 2f) - (this.Width / 2f), -25f * scale_xy);
				Visible = false;
				ImageBox profession_image = new ImageBox();
				profession_image.TouchResponse = false;
				profession_image.Image = container.LoadImage(img);
				profession_image.SetSize(profession_image.Image.Width * scale_xy, profession_image.Image.Height * scale_xy);
				// Places the picture 30 * scale_xy from the left edge, with its center at three
				// fifths of the frame's height.
				profession_image.SetPosition(30f * scale_xy, ((this.Height / 5) * 3) - (profession_image.Height / 2f));
				
				AddChildLast(profession_image);
				
				Label label = new Label();
				label.TouchResponse = false;
				label.Text = title;
				label.Font = Game.resource.font._15;
				label.HorizontalAlignment = HorizontalAlignment.Center;
				label.VerticalAlignment = VerticalAlignment.Middle;
				label.SetSize(200f * scale_xy, 50f * scale_xy);
				// Centers the title within the area to the right of the first 25 * scale_xy of the
				// frame.
				label.SetPosition(((this.Width - 25f * scale_xy) / 2f) - label.Width / 2f + 25f * scale_xy, 50f * scale_xy);
				
				AddChildLast(label);
				
				Label body = new Label();
				body.TouchResponse = false;
				body.LineBreak = LineBreak.Word;
				body.Text = text;
				body.Font = Game.resource.font._15;
				body.HorizontalAlignment = HorizontalAlignment.Left;
				body.VerticalAlignment = VerticalAlignment.Middle;
				// The body text fills the right half of the frame, less 20 * scale_xy, starting
				// 100 * scale_xy from the top.
				body.SetSize(this.Width / 2f - 20f * scale_xy, 150f * scale_xy);
				body.SetPosition(this.Width / 2f, 100f * scale_xy);
				
				AddChildLast(body);
			}
			
			protected override void OnTouchEvent(TouchEventCollection touchEvents)
			{
				base.OnTouchEvent(touchEvents);
				foreach(TouchEvent touchEvent in touchEvents)
				{
					// Any lift on the popup asks it to slide out; the request is ignored while a
					// slide is running.
					if(touchEvent.Type == TouchEventType.Up) AnimateOut();
				}
			}
			
			public void AnimateIn()
			{
				if(animating) return;
				
				slideIn.Start();
				animating = true;
			}
			
			public void AnimateOut()
			{
				if(animating) return;
				
				slideOut.Start();
				animating = true;
			}
		}
		
		private Background background;
		private ProfessionButtons professions;
		private BackButton backButton;
		private Popup[] popups;
		private FireAnimation fire;
		
		/// <summary>
		/// Index into popups of the open panel, or -1 when none is open. An icon press sets it, and
		/// only a finished slide-out resets it.
		/// </summary>
		private int current_shown_panel = -1;
		/// <summary>
		/// False while a fire round runs, so further double taps are ignored until the fire ends or
		/// a gesture completes.
		/// </summary>
		private bool permitFlip = true;
		
		public TrainProfessionsScene() : base() 
		{
			// Indexed by (int)profession in OnProfessionPressed, so this order must follow the
			// enum values, like the images array.
			popups = new Popup[] {
				new Popup(this, Game.localization.GetValue("Applause"), Game.localization.GetValue("UseApplause"), "/Application/Assets/images/menu/common/circulo.png", 1.5f * AppMain.SCALE_MULTIPLIER),
				new Popup(this, Game.localization.GetValue("Producer"), Game.localization.GetValue("UseProducer"), "/Application/Assets/images/menu/common/ceta.png", 1.5f * AppMain.SCALE_MULTIPLIER),
				new Popup(this, Game.localization.GetValue("Electrician"), Game.localization.GetValue("UseElectrician"), "/Application/Assets/images/menu/common/rayo.png", 1.5f * AppMain.SCALE_MULTIPLIER),
				new Popup(this, Game.localization.GetValue("Public"), Game.localization.GetValue("UsePublic"), "/Application/Assets/images/menu/common/ese.png", 1.5f * AppMain.SCALE_MULTIPLIER),
				new Popup(this, Game.localization.GetValue("Cabinetmaker"), Game.localization.GetValue("UseCabinetmaker"), "/Application/Assets/images/menu/common/ene.png", 1.5f * AppMain.SCALE_MULTIPLIER),
				new Popup(this, Game.localization.GetValue("Sceneshifter"), Game.localization.GetValue("UseSceneshifter"), "/Application/Assets/images/menu/common/gancho.png", 1.5f * AppMain.SCALE_MULTIPLIER)
			};
			
			background = new Background(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			professions = new ProfessionButtons(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			backButton = new BackButton(this, 2f * AppMain.SCALE_MULTIPLIER);
			fire = new FireAnimation(this, 1.5f * AppMain.SCALE_MULTIPLIER);
			
			AddUIChild(background);
			AddUIChild(professions);
			AddUIChild(tips);
			AddUIChild(fire);
			AddUIChild(detectors);
			
			AddUIChild(backButton);
			
			// The popups are added after every other widget, so they come last in the widget
			// order.
			AddUIChild(popups[0]);
			AddUIChild(popups[1]);
			AddUIChild(popups[2]);
			AddUIChild(popups[3]);
			AddUIChild(popups[4]);
			AddUIChild(popups[5]);
			
			popups[0].OnHidden += () => { current_shown_panel = -1; };
			popups[1].OnHidden += () => { current_shown_panel = -1; };
			popups[2].OnHidden += () => { current_shown_panel = -1; };
			popups[3].OnHidden += () => { current_shown_panel = -1; };
			popups[4].OnHidden += () => { current_shown_panel = -1; };
			popups[5].OnHidden += () => { current_shown_panel = -1; };
			
			// The exiting check stops a second press from starting another scene change while the
			// scene is already leaving.
			backButton.OnPressed += () => { if(exiting) return; ChangeScene(() => new ProfileScene(-1), true); };
			tap.TapDetected += (object sender, TapEventArgs e) => {
				
				// A tap on the background closes any open panel; the tap does not open one.
				if(current_shown_panel != -1){
					
					popups[current_shown_panel].AnimateOut();
				}
			};
			
			doubleTap.MaxDistance = 100f;
			doubleTap.DoubleTapDetected += (object sender, DoubleTapEventArgs e) => {
				if(!permitFlip) return;
				
				tips.FlipTip();
				permitFlip = false;
				fire.Start();
				detectors.Visible = true;
			};
			fire.OnFireEnd += () => {
				permitFlip = true;
				// This second flip matches the one made on the double tap; with two tips, it
				// restores the tip shown before the round.
				tips.FlipTip();
				detectors.Visible = false;
			};
			
			background.AddGestureDetector(tap);
			background.AddGestureDetector(doubleTap);
			
			detectors.OnProfessionGestureComplete += (Game.ProfessionType profession) => {
				professions.ScaleAnimation(profession);
				fire.Stop();
				detectors.Visible = false;
				permitFlip = true;
			};
			professions.OnProfessionPressed += (Game.ProfessionType profession) => {
				// If a panel is open, a press only closes it, so opening another takes a second
				// press after the slide-out clears current_shown_panel.
				if(current_shown_panel != -1){
					
					popups[current_shown_panel].AnimateOut();
				}
				else{
					
					current_shown_panel = (int) profession;
					popups[current_shown_panel].AnimateIn();
				}
			};
		}
	}
}
