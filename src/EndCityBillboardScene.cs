/*
 * Shows a city's end-of-game statistics on a billboard, plus one button whose label and action
 * step through a short chain of screens before leaving the scene. The constructor builds every
 * widget, picks the button label from the outcome, saves the result to the profile for
 * non-survival games, and prepares a slide-in that OnEnter starts. The button handler is a closure
 * over `screen`, `isProfession` and the widgets. A New York win first swaps the billboard for the
 * puppeteer and end-game board, then opens the credits. A newly won profession first shows its
 * panel and then falls through to the normal scene change.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class EndCityBillboardScene : MenuBase
	{
		/// <summary>
		/// Created only for a New York win and left null otherwise; it joins the UI tree on the
		/// first button press, not in the constructor.
		/// </summary>
		private EndCityBillboardScene.Puppeteer puppetter;
		private EndCityBillboardScene.EndGameBillboard endGame;
		private float scale_xy = 1.5f * AppMain.SCALE_MULTIPLIER;
		private SlideInEffect slideIn;
		/// <summary>
		/// Step counter for the New York chain: 0 while the statistics billboard shows, 1 once the
		/// end-game board has replaced it; the next press at 1 opens the credits.
		/// </summary>
		private int screen = 0;
		
		public EndCityBillboardScene(int time, int units, int money, int popularity, int points, bool won, City city, bool isSurvival = false)
			: base("End City Scene")
		{
			DisableFadeAnimation();
			
			Background background = new Background(this,scale_xy);		
			MapButton mapButton = new MapButton(this,scale_xy);
			
			bool isProfession = false;
			EndCityBillboardScene.WonProfession wonProff = null;
			
			// The profession panel is built only when the city was won, the city has a profession,
			// and the active profile's entry for that profession is still 0. Both arrays below are
			// indexed by the profession's int value, so it must lie in 0..5; for example value 2
			// picks rayo.png with the "UseElectrician" text.
			if (won && city.Profession != Game.ProfessionType.None && Game.profile[Game.active_profile].professions[(int)city.Profession] == 0){
				string[] profPic = new string[6]{
					"/Application/Assets/images/menu/common/circulo.png",
					"/Application/Assets/images/menu/common/ene.png",
					"/Application/Assets/images/menu/common/rayo.png",
					"/Application/Assets/images/menu/common/ceta.png",
					"/Application/Assets/images/menu/common/ese.png",
					"/Application/Assets/images/menu/common/gancho.png"
				};
				string[] profText = new string[6]{
					"UseApplause",
					"UseCabinetmaker",
					"UseElectrician",
					"UseProducer",
					"UsePublic",
					"UseSceneshifter"
				};
				wonProff = new EndCityBillboardScene.WonProfession(this, Game.localization.GetValue("Congratulations"),
				                                       	Game.localization.GetValue(profText[(int)city.Profession]), profPic[(int)city.Profession]);
				mapButton.MakeNextButton();
				isProfession = true;
			}
			
			// A New York win needs both the puppeteer and the end-game board ready before the
			// first press, because the handler only adds them to the tree.
			if (won && city.CityName == Game.CityName.newyork){
				puppetter = new EndCityBillboardScene.Puppeteer(this,scale_xy);
				endGame = new EndCityBillboardScene.EndGameBillboard(this,scale_xy);
				endGame.OnSaveWallpaper += SaveWallpaper;
				mapButton.MakeNextButton();
			}else
				mapButton.MakeMapButton();
			
			Billboard billboard = new Billboard(this,scale_xy);
			Ground.Bottom ground = new Ground.Bottom(this,6,scale_xy);
			
			// Each press takes exactly one step. The New York check comes first, so when both it
			// and a profession apply, the New York chain runs.
			mapButton.OnTouched += ()=>{
				if (won && city.CityName == Game.CityName.newyork){
					// First press: show the end-game widgets and drop the statistics billboard,
					// then slide the board down into view.
					if (screen == 0){
						AddUIChild(puppetter);
						AddUIChild(endGame);
						RemoveUIChild(billboard);
						screen++;
						SlideInEffect fin = new SlideInEffect(endGame,Timings.UI_SLIDE_IN,FourWayDirection.Down);
						fin.Start();
					}else if (screen == 1){
						ChangeScene(()=> new CreditsScene(), true);
					}
				}else if(isProfession){
					AddUIChild(wonProff);
					RemoveUIChild(billboard);
					wonProff.AnimateIn();
					mapButton.MakeMapButton();
					isProfession = false;
				}else
					if (!isSurvival)
						ChangeScene(()=> new ChooseCityScene(), true);
				else
						ChangeScene(()=> new PSPTitleScene(), true);
			};
			
			// Each setter formats its label immediately, replacing the defaults the Billboard
			// constructor wrote.
			billboard.GameWon = won;
			billboard.Time = time;
			billboard.Units = units;
			billboard.Money = money;
			billboard.Popularity = popularity;
			billboard.Points = points;
						
			AddUIChild(background);
			AddUIChild(ground);
			AddUIChild(mapButton);
			AddUIChild(billboard);
			
			// Survival results are never written to the profile. A loss is still saved, as
			// Lost, together with its points.
			if (!isSurvival){
				city.SaveData(won ? Game.CityType.Won : Game.CityType.Lost, points);
				Game.Save();
			}
			// Created here but only started in OnEnter, so the billboard slides in when the scene
			// becomes active rather than during construction.
			slideIn = new SlideInEffect(billboard,Timings.UI_SLIDE_IN,Sce.PlayStation.HighLevel.UI.FourWayDirection.Down);
		}
		
		/// <summary>
		/// Raised from the end-game board's button. The profile's opera value indexes both parallel
		/// arrays, so it must be 0..4. For example, opera 1 loads wallpaper_carmen.png and exports
		/// it as "Carmen.png" into the "BattleOfPuppets" album. The image is decoded before export
		/// and disposed afterwards.
		/// </summary>
		void SaveWallpaper()
		{
			Music.PlaySound(Music.SFXSong.ButtonYes1);
			string[] opera = new string[5]{
				"wallpaper_butterfly",
				"wallpaper_carmen",
				"wallpaper_aida",
				"wallpaper_valkiria",
				"wallpaper_salome"
			};
			
			string[] opera_names = new string[5]{
				"Butterfly",
				"Carmen",
				"Aida",
				"Valkiria",
				"Salome"
			};
			int selectedOpera = (int)Game.profile[Game.active_profile].opera;
			string path = "/Application/Assets/images/menu/end_of_game/"+opera[selectedOpera]+".png";
			Image image = new Image (path);
			image.Decode();
			
			image.Export("BattleOfPuppets", opera_names[selectedOpera] + ".png");
			
			image.Dispose();
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			slideIn.Start();
		}
		
		/// <summary>
		/// Full-screen curtain that ignores touches. Only the top-left cell of the sheet, half its
		/// width and a third of its height, is stretched over the viewport.
		/// </summary>
		private class Background : ImageBox
		{
			public Background(MenuBase container, float scale_xy = 1.5f)
			{
				TouchResponse = false;
				Image = container.LoadImage("/Application/Assets/images/menu/common/curtain_open.png");
				SetSize(AppMain.viewport.Width,AppMain.viewport.Height);
				SetPosition(0,0);
				CropArea = new ImageRect(0,0,Image.Width/2,Image.Height/3);
			}
		}
		
		/// <summary>
		/// A text button drawn from a two-face sprite sheet. The left half (U 0 to 0.5) is the
		/// normal face and the right half the pressed face. Its width uses 0.75 of the scaled image
		/// width, while its height uses the full scaled height.
		/// </summary>
		private class MapButton : Widget
		{
			private Label buttonText = new Label();
			private UISprite sprite = new UISprite(1);
			private UISpriteUnit unit;
			private float scale_xy;
			
			public MapButton(MenuBase container, float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;
				sprite.Image = container.LoadImage("/Application/Assets/images/menu/map/boton.png");
				sprite.ShaderType = ShaderType.Texture;
				unit = sprite.GetUnit(0);
				unit.SetSize(sprite.Image.Width*scale_xy*0.75f,sprite.Image.Height*scale_xy);
				unit.U1 = 0;
				unit.V1 = 0;
				unit.U2 = 0.5f;
				unit.V2 = 1.0f;
				
				RootUIElement.AddChildLast(sprite);
				
				SetSize(unit.Width,unit.Height);
				// Anchors the button to the bottom-right corner with scaled margins of 50
				// horizontally and 12 vertically.
				SetPosition(AppMain.viewport.Width-Width - 50 * scale_xy,AppMain.viewport.Height-Height - 12 * scale_xy);
				
				buttonText.TouchResponse = false;
				buttonText.Font = Game.resource.font._18;
				buttonText.SetSize(Width,Height);
				buttonText.HorizontalAlignment = HorizontalAlignment.Center;
				buttonText.VerticalAlignment = VerticalAlignment.Middle;
				buttonText.TextColor = new UIColor(1,1,1,1);
				
				AddChildLast(buttonText);
			}
			
			public void MakeNextButton()
			{
				buttonText.Text = Game.localization.GetValue("Next");
			}
			
			public void MakeMapButton()
			{
				buttonText.Text = Game.localization.GetValue("Sta_map");
			}
			
			/// <summary>
			/// Down and Move show the pressed face, and Up and Leave restore it. Only Up fires
			/// OnTouched, so a cancelled touch does nothing. The sound plays after the handler,
			/// even if the handler changes scene.
			/// </summary>
			protected override void OnTouchEvent(TouchEventCollection touchEvents)
			{
				base.OnTouchEvent(touchEvents);
				
				foreach (TouchEvent touchEvent in touchEvents) {
					if (touchEvent.Type == TouchEventType.Down || touchEvent.Type == TouchEventType.Move){
						unit.U1 = 0.5f;
						unit.U2 = 1.0f;
					}else if (touchEvent.Type == TouchEventType.Up || touchEvent.Type == TouchEventType.Leave){
						unit.U1 = 0;
						unit.U2 = 0.5f;
						if (touchEvent.Type != TouchEventType.Leave && OnTouched != null){
							OnTouched();
							Music.PlaySound(Music.SFXSong.ButtonYes1);
						}
					}
				}
			}
			
			/// <summary>
			/// Raised on a touch Up only; handlers may change scene.
			/// </summary>
			public event ActionEvent OnTouched;
			public string Text {
				get{
					return buttonText.Text;
				}
				set{
					buttonText.Text = value;
				}
			}
			
			public UIFont Font{
				set{buttonText.Font = value; }
			}
		}
		
		/// <summary>
		/// Statistics frame with six labels. Its properties are write-only and format their label
		/// as soon as they are assigned.
		/// </summary>
		private class Billboard : Widget
		{
			private Label title = new Label();
			private Label pointsText = new Label();
			private Label pop = new Label();
			private Label time = new Label();
			private Label money = new Label();
			private Label units = new Label();
			
			/// <summary>
			/// Title X is the frame's 55% mark; because the title's pivot is TopCenter, this is
			/// where its center sits.
			/// </summary>
			public bool GameWon { set{
					title.Text = Game.localization.GetValue(value ? "Sta_win" : "Sta_lose");
					title.X = Width*0.55f;
				} }
			
			public int Points { set{
					pointsText.Text = Game.localization.GetValue("Sta_tot") + value.ToString();
					// Centers the total horizontally from the label's current width. Example: with
					// a 600-wide frame, the label is 480 wide, so X = 300 - 240 = 60.
					pointsText.X = (Width*0.5f)-(pointsText.Width*0.5f);
				} }
			
			public int Popularity { set{
					pop.Text = value.ToString();
				} }
			
			public int Time { set{
					// The value is in milliseconds and is shown as minutes:seconds, with seconds
					// padded to two digits. For example, 65000 gives 65 s, shown as "1:05"; the
					// default of 100000 shows "1:40".
					int seconds = value / 1000;
					int minutes = seconds/60;
					seconds = seconds%60;
					time.Text = minutes.ToString() +":"+ seconds.ToString("00");
				} }
			
			public int Money { set{
					money.Text = value.ToString();
				} }
			
			public int Units { set{
					units.Text = value.ToString();
				} }
			
			public Billboard(MenuBase container, float scale_xy = 1.5f)
			{
				UISprite board = new UISprite(1);
				board.ShaderType = ShaderType.Texture;
				
				board.Image = container.LoadImage("/Application/Assets/images/menu/statistics/statistics_frame.png");
				SetSize(board.Image.Width * scale_xy,board.Image.Height * scale_xy);
				SetPosition(AppMain.viewport.Width*0.5f - Width*0.5f, -30 * scale_xy);
				
				UISpriteUnit unit = board.GetUnit(0);
				unit.SetPosition(0,0);
				unit.SetSize(Width,Height);
							
				RootUIElement.AddChildLast(board);
				
				UIFont font = Game.resource.font._18;
				UIColor color = new UIColor(1,1,1,1);
				pop.Font = font;
				time.Font = font;
				money.Font = font;
				units.Font = font;
				title.Font = font;
				pointsText.Font = font;
				pop.TextColor = color;
				time.TextColor = color;
				money.TextColor = color;
				title.TextColor = color;
				pointsText.TextColor = color;
				units.TextColor = color;
				
				// Placeholder values so every label has text before the scene assigns the real
				// ones.
				GameWon = false;
				Popularity = 0;
				Time = 100000;
				Money = 0;
				Units = 3;
				Points = 100;
				
				AddChildLast(pop);
				AddChildLast(time);
				AddChildLast(money);
				AddChildLast(units);
				AddChildLast(title);
				AddChildLast(pointsText);
				
				pointsText.HorizontalAlignment = HorizontalAlignment.Center;
				pointsText.VerticalAlignment = VerticalAlignment.Middle;
				title.HorizontalAlignment = HorizontalAlignment.Center;
				title.VerticalAlignment = VerticalAlignment.Middle;
				title.PivotType = PivotType.TopCenter;
				
				pop.SetPosition(Width*0.4f,Height*0.5f);
				units.SetPosition(Width*0.4f,Height*0.65f);
				money.SetPosition(Width*0.75f,Height*0.5f);
				time.SetPosition(Width*0.75f,Height*0.65f);
				title.Y = Height * 0.22f;
				pointsText.Y = Height*0.8f;
				// Set after the Points setter has already run once; later Points assignments
				// center against this 0.8-width label.
				pointsText.Width = Width*0.8f;
			}
		}
		
		
		/// <summary>
		/// Victory panel that starts hidden. `level` selects the cup (0 bronze, 1 silver, 2 gold)
		/// and `style` selects the victory text; both must be 0..2. The scene passes neither, so
		/// both keep their default of 0.
		/// </summary>
		private class EndGameBillboard : Widget
		{
			private UISprite billboard = new UISprite(1);
			private UISprite cup = new UISprite(1);
			private Label title = new Label();
			private Label text = new Label();
			private Label butText = new Label();
			public event ActionEvent OnSaveWallpaper;
			static string[] vict = new string[3]{
					"JuegoRapido",
					"JugadorExperto",
					"Perfeccionista"
				};
			static string[] cups = new string[3]{
					"/Application/Assets/images/menu/end_of_game/cup_bronze.png",
					"/Application/Assets/images/menu/end_of_game/cup_silver.png",
					"/Application/Assets/images/menu/end_of_game/cup_gold.png"
				};
			
			private MapButton button;
			
			public EndGameBillboard(MenuBase container, float scale_xy = 1.5f, int level = 0, int style = 0)
			{
				Visible = false;
				//creamos el baner
				billboard.Image = container.LoadImage("/Application/Assets/images/menu/statistics/statistics_frame_empty.png");
				billboard.ShaderType = ShaderType.Texture;
				
				UISpriteUnit b = billboard.GetUnit(0);
				b.U1 = 0.0f;
				b.V1 = 0.0f;
				b.U2 = 1.0f;
				b.V2 = 1.0f;
				// The frame is drawn whole at its scaled image size, and that size becomes the
				// widget's own size below.
				b.SetSize(billboard.Image.Width * scale_xy,billboard.Image.Height * scale_xy);
				b.SetPosition(0,0);
				
				RootUIElement.AddChildLast(billboard);
				
				//creamos la copa
				cup.Image = container.LoadImage(cups[level]);
				cup.ShaderType = ShaderType.Texture;
				
				UISpriteUnit cu = cup.GetUnit(0);
				cu.U1 = 0.0f;
				cu.V1 = 0.0f;
				cu.U2 = 1.0f;
				cu.V2 = 1.0f;
				cu.SetSize(cup.Image.Width * scale_xy,cup.Image.Height * scale_xy);
				// The cup's Y comes from the viewport height, not from the panel height.
				cu.SetPosition(20*scale_xy,AppMain.viewport.Height*0.4f);
				
				RootUIElement.AddChildLast(cup);
				
				SetSize(b.Width,b.Height);
				SetPosition(AppMain.viewport.Width*0.4f,0);
			
			
				title.TouchResponse = false;
				title.Text = Game.localization.GetValue("Victoria");
				title.Font = Game.resource.font._19;
				title.HorizontalAlignment = HorizontalAlignment.Center;
				title.PivotType = PivotType.TopCenter;
				title.SetPosition(Width*0.55f,Height*0.21f);
				
				AddChildLast(title);
				
				text.TouchResponse = false;
				text.Text = Game.localization.GetValue(vict[style]);
				text.Font = Game.resource.font._28;
				text.HorizontalAlignment = HorizontalAlignment.Center;
				text.SetPosition(Width*0.4f,Height*0.5f);
				// Keeps the measured width but sizes the height to the text height plus a scaled 5
				// of padding.
				text.SetSize(text.Width,text.TextHeight+5*scale_xy);
				
				AddChildLast(text);
				
				// Reuses the MapButton look. Its constructor places it at the screen's
				// bottom-right, which SetPosition then replaces with a spot relative to the panel.
				// A touch is forwarded to OnSaveWallpaper only when that event has subscribers.
				button = new MapButton(container,scale_xy);
				button.Text = Game.localization.GetValue("Save Wallpaper");
				button.SetPosition(Width*0.5f,Height*0.62f);
				button.Font = Game.resource.font._15;
				button.OnTouched += () => {
					if (OnSaveWallpaper != null)
						OnSaveWallpaper();
				};
				AddChildLast(button);
					
			}
		}
		
		/// <summary>
		/// Touch-inert puppeteer image, positioned at 5% of the viewport width and 10% of its
		/// height.
		/// </summary>
		private class Puppeteer : Widget
		{
			private UISprite puppet = new UISprite(1);
			
			public Puppeteer(MenuBase container, float scale_xy = 1.5f)
			{
				TouchResponse = false;
				
				puppet.Image = container.LoadImage("/Application/Assets/images/menu/end_of_game/marionetista.png");
				puppet.ShaderType = ShaderType.Texture;
				
				UISpriteUnit puppetUnit = puppet.GetUnit(0);
				puppetUnit.U1 = 0.0f;
				puppetUnit.V1 = 0.0f;
				puppetUnit.U2 = 1.0f;
				puppetUnit.V2 = 1.0f;
				puppetUnit.SetSize(puppet.Image.Width * scale_xy,puppet.Image.Height * scale_xy);
				puppetUnit.SetPosition(0,0);
				
				RootUIElement.AddChildLast(puppet);
				
				SetPosition(AppMain.viewport.Width*0.05f,AppMain.viewport.Height*0.1f);
			
			}
		}
		
		/// <summary>
		/// Panel announcing a new profession. It slides down from above, and a touch Up slides it
		/// back up. When the slide-out stops, the panel hides itself and raises OnHidden.
		/// `animating` blocks starting either effect while one is running; only the effects'
		/// EffectStopped handlers clear it.
		/// </summary>
		public class WonProfession : ImageBox
		{
			public event ActionEvent OnHidden;
			float scale_xy;
			SlideInEffect slideIn;
			SlideOutEffect slideOut;
			bool animating = false;
			
			public WonProfession(MenuBase container, string title, string text, string img, float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;
				slideIn = new SlideInEffect(this,Timings.UI_SLIDE_IN,FourWayDirection.Down, SlideInEffectInterpolator.EaseOutQuad);
				slideOut = new SlideOutEffect(this,Timings.UI_SLIDE_IN,FourWayDirection.Up, SlideOutEffectInterpolator.EaseOutQuad);
				
				slideIn.EffectStopped += (object sender, EventArgs e) => {
					animating = false;
				};
				// Hiding happens only after the slide-out finishes, so the panel stays visible
				// while it moves.
				slideOut.EffectStopped += (object sender, EventArgs e) => {
					animating = false;
					Visible = false;
					if (OnHidden != null)
						OnHidden();
				};
				
				Image = container.LoadImage("/Application/Assets/images/menu/statistics/statistics_frame_empty.png");
				this.SetSize(Image.Width*scale_xy,Image.Height*scale_xy);
				this.SetPosition(AppMain.viewport.Width/2 - this.Width/2, -25*scale_xy);
				// Starts hidden; AnimateIn is the only thing here that brings it on screen.
				this.Visible = false;
				
				ImageBox image = new ImageBox();
				image.TouchResponse = false;
				image.Image = container.LoadImage(img);
				image.SetSize(image.Image.Width*scale_xy,image.Image.Height*scale_xy);
				// Vertically centers the icon on the 3/5 line of the panel. For example, with a
				// height of 300, its center lands at 180.
				image.SetPosition(30*scale_xy,this.Height/5*3 - image.Height/2);
				
				AddChildLast(image);
				
				Label labelTitle = new Label();
				labelTitle.TouchResponse = false;
				labelTitle.Text = title;
				labelTitle.Font = Game.resource.font._15;
				labelTitle.HorizontalAlignment = HorizontalAlignment.Center;
				labelTitle.VerticalAlignment = VerticalAlignment.Middle;
				labelTitle.SetSize(200*scale_xy,50*scale_xy);
				// Centers the title within the area right of a scaled 25 left margin. The label's
				// center sits at (Width - 25s)/2 + 25s.
				labelTitle.SetPosition((this.Width-25*scale_xy)/2 -labelTitle.Width/2 + 25*scale_xy,50*scale_xy);
				
				AddChildLast(labelTitle);
				
				Label labelText = new Label();
				labelText.TouchResponse = false;
				labelText.LineBreak = LineBreak.Word;
				labelText.Text = text;
				labelText.Font = Game.resource.font._15;
				labelText.HorizontalAlignment = HorizontalAlignment.Left;
				labelText.VerticalAlignment = VerticalAlignment.Middle;
				// The body text fills the right half of the panel, minus a scaled 20, and wraps at
				// word boundaries.
				labelText.SetSize(this.Width/2-20*scale_xy,150*scale_xy);
				labelText.SetPosition(this.Width/2,100*scale_xy);
				
				AddChildLast(labelText);
			}
			
			/// <summary>
			/// Any Up starts the slide-out. An Up during the slide-in is dropped by the `animating`
			/// guard in AnimateOut.
			/// </summary>
			protected override void OnTouchEvent(TouchEventCollection touchEvents)
			{
				base.OnTouchEvent(touchEvents);
				foreach (TouchEvent touchEvent in touchEvents) {
					if (touchEvent.Type == TouchEventType.Up){
						AnimateOut();
					}
				}
			}
			
			public void AnimateIn()
			{
				if (animating)
					return;
				slideIn.Start();
				animating = true;
			}
			
			public void AnimateOut()
			{
				if (animating)
					return;
				slideOut.Start();
				animating = true;
			}
		}
	}
}
