/*
 * Shows a credits screen: a full-screen background image under a panel of centered text labels and
 * logo sprites that starts just below the viewport and drifts upward on every update. SlidingPanel
 * builds its whole layout once in its constructor. PushLabels and PushImages stack items downward
 * through the shared last_offset cursor, so the call order in the constructor is the on-screen
 * order. The scene returns to PSPTitleScene when the background reports a touch release or when
 * the panel's accumulated update time reaches its total. Both paths use the same scene change,
 * guarded by exiting.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class CreditsScene : MenuBase
	{
		#region Private UI auxiliar classes
		
		/// <summary>
		/// Full-viewport image whose only job beyond drawing is raising OnTouch when a touch is
		/// released.
		/// </summary>
		private class Background : ImageBox 
		{		
			#region Events
			
			public event ActionEvent OnTouch;
			
			#endregion
				
			private float scale_xy;
				
			public Background(MenuBase container, float scale_xy = 1.5f) 
			{
				this.scale_xy = scale_xy;
				
				TouchResponse = true;
				
				SetSize (AppMain.viewport.Width, AppMain.viewport.Height);
				SetPosition (0, 0);

				Image = container.LoadImage("/Application/Assets/images/menu/credits/credits_background.png");
				// AspectOutside scales the image to cover the whole viewport, cropping instead of
				// leaving empty bars.
				ImageScaleType = ImageScaleType.AspectOutside;
			}
			
			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);
				
				// Each Up event in the collection raises OnTouch, so one collection can raise it
				// more than once; the scene's handler returns early once exiting is set.
				foreach(TouchEvent e in touchEvents)
				{
					if( e.Type == TouchEventType.Up )
					{
						if (OnTouch != null) OnTouch ();
					}
				}
			}	
		}
		
		private class SlidingPanel : ContainerWidget 
		{
			#region Texts
			
			/// <summary>
			/// Each array is one credit group, shown by PushLabels as one label per entry under a
			/// title.
			/// </summary>
			private static string[] gameBy = {
				"A game by Norvevel Games"
			};
			private static string[] norvevel_direction = {
				"Marcus Hale",
				"Diego Serrano Vidal"
			};
			private static string[] norvevel_producer = {
				"Marcus Hale"
			};
			private static string[] norvevel_programming_lead = {
				"Lukas Brandt Osorio"
			};
			private static string[] norvevel_testing_localizing = {
				"Oriol Marc Benet",
				"Haruka Tanabe",
				"Lucia Rivas Castell"
			};
			private static string[] norvevel_additional_qa = {
				"Ramon Iglesias Ruiz"
			};
			private static string[] norvevel_subvention = {
				"Actividad subvencionada por el Ministerio de Cultura"
			};
			
			private static string[] small_producer = { 
				"Pedro Campos Lozano" 
			};
			private static string[] small_designer = {
				"Andres Vela Ferrer"
			};
			private static string[] small_programmers = {
				"Tomas Gil Navarro",
				"Hugo Pena Castro",
				"Mateo Soler Ibanez"
			};
			private static string[] small_additional_code = {
				"Raul Ortega Blanco",
				"Ignacio Marin Prieto"
			};
			private static string[] small_artists = {
				"Sergio Dominguez Lago",
				"Clara Santos Mejia",
				"Bruno Herrera Costa"
			};
			private static string[] small_music = {
				"Velnelin Estudios(Lugo-Spain):",
				"Emilio Cano(Music,SFX)",
				"Dario Montes(SFX)"
			};
			private static string[] small_direction = {
				"Victor Salas Guerra",
				"Alberto Nunez Pardo",
				"Fabio Rey Calvo",
				"Adrian Medina Soto"
			};
			private static string[] small_marketing = {
				"Felipe Cruz Arias",
				"Oscar Leon",
				"Rafael Duran"
			};

			#endregion
			
			#region Methods
			
			/// <summary>
			/// Adds a centered title label and then one label per entry in list, each placed at
			/// last_offset. The cursor advances by each label's TextHeight, followed by a trailing
			/// gap. A null list gives a title only.
			/// </summary>
			private void PushLabels(string title, string[] list)
			{
				//Create title label
				Label title_label = new Label ();
				title_label.Text = title;
				title_label.Font = titleFont;
				title_label.HorizontalAlignment = HorizontalAlignment.Center;
				title_label.VerticalAlignment = VerticalAlignment.Middle;
				// Font must be assigned before this line because the box height is read from it.
				// The box is the font's metric height plus 5 × 1.5 = 7.5, but the cursor below
				// advances only by TextHeight.
				title_label.SetSize (AppMain.viewport.Width, title_label.Font.GetFont().Metrics.Height + 5f * scale_xy);
				title_label.SetPosition (0, last_offset);
				last_offset += title_label.TextHeight;
				AddChildLast (title_label);
				
				//Create the labels
				if (list != null)
				{
					foreach(string str in list)
					{
						Label label = new Label ();
						label.Text = str;
						label.Font = namesFont;
						label.HorizontalAlignment = HorizontalAlignment.Center;
						label.VerticalAlignment = VerticalAlignment.Middle;
						label.SetSize (AppMain.viewport.Width, label.Font.GetFont().Metrics.Height + 5f * scale_xy);
						label.SetPosition (0, last_offset);
						last_offset += label.TextHeight;
						AddChildLast (label);
					}
				}
				
				// Gap after each group: 25 × 1.5 = 37.5 at the default scale.
				last_offset += 25f * scale_xy;
			}
			
			/// <summary>
			/// Creates single-unit sprites, sizes each unit from its image dimensions, and stacks
			/// the centered logos downward from last_offset. Each advance multiplies the unit
			/// height, which is already scaled, by scale_xy again. A 100-high image at scale 1.5
			/// gives a 150-high unit and moves the cursor 225.
			/// </summary>
			private void PushImages(MenuBase container)
			{
				//Images
				UISprite norvevel_logo = new UISprite (1);
				UISprite dormetix_logo = new UISprite (1);
				UISprite sw_logo = new UISprite (1);
				UISprite cocos_logo = new UISprite (1);
				UISprite norvevel_logo_2 = new UISprite(1);
				UISprite ministerio_cultura = new UISprite(1);
				UISprite copyright = new UISprite(1);
				
				//Set options
				norvevel_logo.ShaderType = ShaderType.Texture;
				dormetix_logo.ShaderType = ShaderType.Texture;
				sw_logo.ShaderType = ShaderType.Texture;
				cocos_logo.ShaderType = ShaderType.Texture;
				norvevel_logo_2.ShaderType = ShaderType.Texture;
				ministerio_cultura.ShaderType = ShaderType.Texture;
				copyright.ShaderType = ShaderType.Texture;
				
				norvevel_logo.Image = container.LoadImage ("/Application/Assets/images/menu/credits/logo_velnelin.png");
				dormetix_logo.Image = container.LoadImage ("/Application/Assets/images/menu/credits/logo_dormetix.png");
				sw_logo.Image = container.LoadImage ("/Application/Assets/images/menu/credits/logo_norvivo.png");
				cocos_logo.Image = container.LoadImage ("/Application/Assets/images/menu/credits/logo_cocos2d.png");
				norvevel_logo_2.Image = container.LoadImage ("/Application/Assets/images/menu/credits/norvevel_logo_black_512.png");
				ministerio_cultura.Image = container.LoadImage ("/Application/Assets/images/menu/credits/Logo_Ministerio_Cultura_512_128.png");
				copyright.Image = container.LoadImage ("/Application/Assets/images/copyright.png");
				
				//Set size
				UISpriteUnit norvevel_unit = norvevel_logo.GetUnit (0);
				UISpriteUnit dormetix_unit = dormetix_logo.GetUnit (0);
				UISpriteUnit sw_unit = sw_logo.GetUnit (0);
				UISpriteUnit cocos_unit = cocos_logo.GetUnit (0);
				UISpriteUnit norvevel2_unit = norvevel_logo_2.GetUnit (0);
				UISpriteUnit ministerio_unit = ministerio_cultura.GetUnit (0);
				UISpriteUnit copyright_unit = copyright.GetUnit (0);
				
				norvevel_unit.SetSize (norvevel_logo.Image.Width * scale_xy, norvevel_logo.Image.Height * scale_xy);
				dormetix_unit.SetSize (dormetix_logo.Image.Width * scale_xy, dormetix_logo.Image.Height * scale_xy);
				sw_unit.SetSize (sw_logo.Image.Width * scale_xy, sw_logo.Image.Height * scale_xy);
				cocos_unit.SetSize (cocos_logo.Image.Width * scale_xy, cocos_logo.Image.Height * scale_xy);
				norvevel2_unit.SetSize(norvevel_logo_2.Image.Width * 0.5f * scale_xy , norvevel_logo_2.Image.Height * 0.5f * scale_xy );
				ministerio_unit.SetSize(ministerio_cultura.Image.Width * 0.25f * scale_xy , ministerio_cultura.Image.Height * 0.25f * scale_xy );
				copyright_unit.SetSize(copyright.Image.Width * 1.25f, copyright.Image.Height * 1.25f);
				
				//Set positions (center)
				copyright.SetPosition(AppMain.viewport.Width * 0.5f - 140f * scale_xy, last_offset - 50f * scale_xy);
				norvevel_logo_2.SetPosition(AppMain.viewport.Width * 0.5f - (norvevel2_unit.Width * 0.5f), last_offset);
				last_offset += norvevel2_unit.Height * scale_xy;
				
				sw_logo.SetPosition(AppMain.viewport.Width * 0.5f - (sw_unit.Width * 0.5f), last_offset);
				last_offset += sw_unit.Height * scale_xy;
				
				// These two logos share one row at roughly one third and two thirds of the width.
				// The cursor advances by the taller of the two.
				dormetix_logo.SetPosition(AppMain.viewport.Width * 0.33f - (dormetix_unit.Width * 0.5f), last_offset);
				norvevel_logo.SetPosition (AppMain.viewport.Width * 0.66f - (norvevel_unit.Width * 0.5f), last_offset);
				last_offset += (norvevel_unit.Height > dormetix_unit.Height ? norvevel_unit.Height : dormetix_unit.Height) * scale_xy;
				
				ministerio_cultura.SetPosition(AppMain.viewport.Width * 0.5f - (ministerio_unit.Width * 0.5f), last_offset);
				last_offset += ministerio_unit.Height * scale_xy;
						
				//Add widget
				RootUIElement.AddChildLast(norvevel_logo);
				RootUIElement.AddChildLast(dormetix_logo);
				RootUIElement.AddChildLast (sw_logo);
				RootUIElement.AddChildLast(norvevel_logo_2);
				RootUIElement.AddChildLast(ministerio_cultura);
				RootUIElement.AddChildLast (copyright);
			}
			
			#endregion
			
			#region Events
			
			public event ActionEvent OnElapsed;
			
			#endregion
			
			private float scale_xy;
			/// <summary>
			/// Field initializers run before the constructor body, so both fonts exist when the
			/// constructor calls PushLabels.
			/// </summary>
			private UIFont titleFont = new UIFont("/Application/Assets/fonts/GoodDog.ttf", 42, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			private UIFont namesFont = new UIFont("/Application/Assets/fonts/GoodDog.ttf", 27, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			
			/// <summary>
			/// Vertical layout cursor in panel coordinates; every pushed item is placed at it and
			/// moves it down.
			/// </summary>
			private float last_offset = 0f;
			private float total_time;
			
			/// <summary>
			/// Update time accumulated so far, compared against total_time.
			/// </summary>
			private float elapsed = 0;
			
			/// <summary>
			/// Set once OnElapsed has fired, so the event is raised only once.
			/// </summary>
			private bool paused = false;

			/// <summary>
			/// scale_xy is assigned before any PushLabels call because every size and gap uses it.
			/// </summary>
			public SlidingPanel (MenuBase container, float total_time, float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;
				this.total_time = total_time;
				
				TouchResponse = false;
				
				// Starts just below the bottom edge, so the first line scrolls in from off-screen.
				SetPosition (0, AppMain.viewport.Height);
				
				//Labels
				PushLabels(gameBy [0], null);
				PushLabels("Norvevel Games", null);
				// Cancels the gap PushLabels just added, so this header-only heading sits directly
				// above the groups that follow.
				last_offset -= 25f * scale_xy;
				PushLabels("Direction", norvevel_direction);
				PushLabels("Producer", norvevel_producer);
				PushLabels("Programming Lead", norvevel_programming_lead);
				PushLabels("Testing & localizing", norvevel_testing_localizing);
				PushLabels("Additional QA", norvevel_additional_qa);
				
				PushLabels("Brightfield Studio SL.", null);
				last_offset -= 25f * scale_xy;
				PushLabels("Producer", small_producer);
				PushLabels("Designer", small_designer);
				PushLabels("Programmers", small_programmers);
				PushLabels("Additional Code", small_additional_code);
				PushLabels("Artists", small_artists);
				PushLabels("Music", small_music);
				PushLabels("Direction", small_direction);
				PushLabels("Marketing", small_marketing);
				
				//Images
				last_offset += 100f * scale_xy;
				PushLabels("©Norvevel Global, S.L. 2013", null);
				PushImages(container);
				// The empty title still takes a row before the subvention text.
				PushLabels("", norvevel_subvention);
			}
			
			/// <summary>
			/// Moves the panel up on every update and raises OnElapsed once the accumulated time
			/// reaches total_time.
			/// </summary>
			protected override void OnUpdate (float elapsedTime)
			{
				base.OnUpdate (elapsedTime);
				// The panel moves whether or not paused is set. At scale 1.5 it rises 0.045 per
				// unit of elapsedTime, so 68000 units move it 3060.
				SetPosition (X, Y - (0.03f * scale_xy) * elapsedTime);
				
				if(!paused) 
				{
					elapsed += elapsedTime;
					if(elapsed >= total_time) 
					{
						// paused is only set when a handler is attached, so with no subscriber the
						// check simply repeats every update.
						if(OnElapsed!=null)
						{
							paused = true;
							OnElapsed();	
						}
					}
				}
			}
		}
		
		#endregion
				
		private Background back;
		private SlidingPanel scrollCredits;

		/// <summary>
		/// The panel is added after the background so it stays on top, and it ignores touches so
		/// presses fall through to the background. Its 68000 total is measured in the same units as
		/// the update's elapsedTime.
		/// </summary>
		public CreditsScene () : base("Credits Scene")
		{
			back = new Background(this);
			scrollCredits = new SlidingPanel(this, 68000f, 1.5f);
			
			AddUIChild (back);
			AddUIChild (scrollCredits);
			
			// Both handlers start the same change to PSPTitleScene; the exiting check stops a
			// second transition once one is underway.
			back.OnTouch += ()=> 
			{
				if(exiting) return;
				DelayedExecutor.CreateAndStart(0, () => { ChangeScene(() => new PSPTitleScene(),true); });
			};
			
			scrollCredits.OnElapsed += () => 
			{
				if(exiting) return;
				DelayedExecutor.CreateAndStart(0, () => { ChangeScene(() => new PSPTitleScene(),true); });
			};
		}
	}
}
