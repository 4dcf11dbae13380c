/*
 * Draws a top-right HUD panel of money, popularity, unit count, an optional timer and an optional
 * wave counter, and runs the per-frame economy behind them. Each value property writes straight
 * through to its label, so game code changes the display just by assigning. Update must be called
 * once per frame with the frame time in milliseconds. It advances the timer, pays out money and
 * popularity once per accumulated second, and raises the popularity level against
 * Game.PopularityLevelChecks, firing OnTimeOut and OnPupularityLevelChanged along the way.
 */
#define DEBUG


using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO {
	public class MoneyTime : Widget {
		//events
		public event ActionEvent OnTimeOut;
		/// <summary>
		/// Carries the new level index, which starts at 0 and rises by one for each threshold
		/// reached.
		/// </summary>
		public event PopularityLevelEvent OnPupularityLevelChanged;
		
		//level
		public int TotalUnits {
			get;
			set;
		}
		
		public int Points {
			get;
			set;
		}
		
		public int MoneyIncreaseBase {
			get;
			set;
		}
		
		public int ConqueredTowers {
			get;
			set;
		}
		
		public bool Chronometer {
			get { return chronometer; }
			set { chronometer = value; }
		}
		
		/// <summary>
		/// Length of the countdown in milliseconds. The setter also redraws the time label, so the
		/// value can be set after construction. In chronometer mode the label ignores it and shows
		/// elapsed time.
		/// </summary>
		public float TotalTime {
			get { return _time; }
			set { _time = value;
				if(lTime != null){
					float time;
					
					// The label shows elapsed time when counting up and remaining time when
					// counting down. With TotalTime 900000 and CurrentTime 0, a countdown reads
					// 15:00.
					if(chronometer) time = _curr_time;
					else time = _time-_curr_time;
					
					// Converts milliseconds to m:ss. 125500 gives min = 2 and sec = (125500 -
					// 120000) / 1000 = 5, truncated, so the label reads 2:05. Minutes are not
					// capped at 59.
					int min = (int)FMath.Floor(time/(60.0f*1000.0f));
					int sec = (int)((time-(min*60.0f*1000.0f))/1000.0f);
					lTime.Text = min + ":";
					lTime.Text += (sec<10)?"0"+sec:sec.ToString();
				}
			}
		}
		/// <summary>
		/// Elapsed timer value in milliseconds, advanced by Update; the label is formatted the same
		/// way as in TotalTime's setter.
		/// </summary>
		public float CurrentTime {
			get { return _curr_time; }
			set { _curr_time = value;
				if(lTime != null){
					float time;
					
					if(chronometer) time = _curr_time;
					else time = _time-_curr_time;
					
					int min = (int)FMath.Floor(time/(60.0f*1000.0f));
					int sec = (int)((time-(min*60.0f*1000.0f))/1000.0f);
					lTime.Text = min + ":";
					lTime.Text += (sec<10)?"0"+sec:sec.ToString();
				}
			}
		}
		/// <summary>
		/// Unlike the time and wave labels, lMoney, lPop and lUnits are created with the widget, so
		/// these setters write without a null check.
		/// </summary>
		public int Money {
			get { return _money; }
			set { _money = value;
				lMoney.Text = _money.ToString();
			}
		}
		public int Popularity {
			get { return _pop; }
			set { _pop = value;
				lPop.Text = _pop.ToString();
			}
		}
		/// <summary>
		/// Shown as current/limit, so 3 units with a limit of 9 reads 3/9; MaxUnits rebuilds the
		/// same text.
		/// </summary>
		public int Units {
			get { return _units; }
			set { _units = value;
				lUnits.Text = _units + "/" + _unit_limit;
			}
		}
		public int MaxUnits {
			get { return _unit_limit; }
			set { _unit_limit = value;
				lUnits.Text = _units + "/" + _unit_limit;
			}
		}
		public int Wave {
			get { return iWave; }
			set { iWave = value;
				// lWave exists only when the widget was built with showWave.
				if (lWave != null){
					lWave.Text = iWave.ToString();
				}
			}
		}
		
		//hud_dinero
		private static ImageAsset[] images = new ImageAsset[]{
			new ImageAsset("/Application/Assets/images/menu/hud/hud_dinero.png", false),
			new ImageAsset("/Application/Assets/images/menu/hud/hud_tiempo.png", false)
		};
		
		//Wave meter.
		private static ImageAsset hudWave = new ImageAsset("/Application/Assets/images/menu/hud/hud_wave.png", false);
		
		//Level elements
		private UISprite sprite = new UISprite(1);
		private UISprite wave = null;
		/// <summary>
		/// Index of the next entry in Game.PopularityLevelChecks to test, which is also the number
		/// of levels reached so far.
		/// </summary>
		private int _pop_level = 0;
		private int _money = 0;
		private int _pop = 0;
		private int _units = 0;
		/// <summary>
		/// Starts at 9 to match the 0/9 placeholder text of lUnits.
		/// </summary>
		private int _unit_limit = 9;
		private float _time = 0f;
		private float _curr_time = 0f;
		/// <summary>
		/// Milliseconds gathered toward the next one-second payout in Update.
		/// </summary>
		private float _elapsed_sec = 0f;
		private bool chronometer = false;
		
		//wave level variable 
		private int iWave = 1;
		//labels
		private Label lMoney = new Label();
		private Label lPop = new Label();
		private Label lUnits = new Label();
		/// <summary>
		/// Created only when the widget is timed or shows a wave; the time setters skip the label
		/// while it is null.
		/// </summary>
		private Label lTime = null;
		private Label lWave = null;
		
		private UIColor orange = new UIColor(1.0f,0.5f,0.0f,1.0f);
		
		//scale
		private float scale_xy;
		
		//timing
		private bool timed;
		
		public MoneyTime (bool showWave, bool timed = false, float scale_xy = 1.5f) : base()
		{
			// Chronometer mode follows showWave, so a wave HUD counts time up while a timed HUD
			// without a wave counts down.
			chronometer = showWave;
			this.scale_xy = scale_xy;
			this.timed = timed;
			
			// Font size scales with the HUD: the default 1.5 gives (int)22.5 = 22.
			UIFont font = new UIFont("/Application/Assets/fonts/GoodDog.ttf", (int)(15.0f*scale_xy), FontStyle.Regular);
			
			if(showWave){
				wave = new UISprite(1);
				wave.ShaderType = ShaderType.Texture;
				
				wave.Image = hudWave;
				
				wave.GetUnit(0).SetSize (wave.Image.Width*scale_xy,wave.Image.Height*scale_xy);
				// The wave badge sits left of the widget's origin, shifted by 0.7 of its scaled
				// width, so it appears beside the main panel.
				wave.SetPosition(-wave.GetUnit(0).Width*0.7f, 0f);
				
				lWave = new Label();
				lWave.Font = font;
				lWave.TextColor = orange;
			
				lWave.HorizontalAlignment = HorizontalAlignment.Center;
				lWave.VerticalAlignment = VerticalAlignment.Middle;
				
				lWave.SetSize(wave.GetUnit(0).Width,lWave.Font.GetFont().Metrics.Height+5.0f*scale_xy);
				lWave.SetPosition(wave.X + 8.0f*scale_xy, wave.GetUnit(0).Height*0.45f);
				
				lWave.Text = iWave.ToString();
                
				RootUIElement.AddChildLast(wave);
				AddChildLast(lWave);
			}
			
			sprite.ShaderType = ShaderType.Texture;
			// Index 1 is the panel variant with a time slot, used whenever a time label will be
			// created.
			sprite.Image = images[(timed||showWave)?1:0];
			
			sprite.SetPosition(0f,0f);
			// Anchors the widget so the scaled panel's right edge meets the viewport's right edge.
			SetPosition(AppMain.viewport.Width - sprite.Image.Width*scale_xy,0);
			
			UISpriteUnit sprite_unit = sprite.GetUnit(0);
            sprite_unit.SetSize (sprite.Image.Width*scale_xy,sprite.Image.Height*scale_xy);
			sprite_unit.SetPosition(0f,0f);
			RootUIElement.AddChildLast(sprite);
			
			lMoney.TextColor = orange;
			lMoney.Font = font;
			lMoney.SetSize(40f*scale_xy,lMoney.Font.GetFont().Metrics.Height+5f*scale_xy);
			// Labels are right-aligned to the panel's scaled width and vertically centred on a
			// row, here y = 33 * scale. The placeholder text is replaced as soon as Money is
			// assigned.
			lMoney.SetPosition(sprite.Image.Width*scale_xy - lMoney.Width, 33.0f*scale_xy-lMoney.Height/2.0f);
			lMoney.HorizontalAlignment = HorizontalAlignment.Center;
			lMoney.Text = "800";
			
			AddChildLast(lMoney);
			
			lPop.TextColor = orange;
			lPop.Font = font;
			lPop.SetSize(40f*scale_xy,lPop.Font.GetFont().Metrics.Height+5f*scale_xy);
			lPop.SetPosition(sprite.Image.Width*scale_xy - lPop.Width, 78f*scale_xy-lPop.Height/2.0f);
			lPop.HorizontalAlignment = HorizontalAlignment.Center;
			lPop.Text = "1450";
			AddChildLast(lPop);
			
			lUnits.TextColor = orange;
			lUnits.Font = font;
			lUnits.SetSize(35f*scale_xy,lUnits.Font.GetFont().Metrics.Height+5f*scale_xy);
			lUnits.SetPosition(sprite.Image.Width*scale_xy - lUnits.Width - 3.0f*scale_xy, 100f*scale_xy);
			lUnits.HorizontalAlignment = HorizontalAlignment.Center;
			lUnits.Text = "0/9";
			AddChildLast(lUnits);
			
			if(timed || showWave || chronometer){
				lTime = new Label();
				lTime.TextColor = orange;
				lTime.Font = font;
				lTime.SetSize(40f*scale_xy,lTime.Font.GetFont().Metrics.Height+5f*scale_xy);
				lTime.SetPosition(37f*scale_xy - lTime.Width/2.0f, 45f*scale_xy-lTime.Height/2.0f);
				lTime.HorizontalAlignment = HorizontalAlignment.Center;
				lTime.Text = "14:59";
				AddChildLast(lTime);
			}
			
			// Assigning through the property rewrites the time placeholder from the current
			// values, both still 0, so a timer shows 0:00 until TotalTime or CurrentTime is set.
			CurrentTime = 0f;
			_elapsed_sec = 0f;
		}
		
		public void Update(float elapsedTime){
			if(!Game.options.paused){
				// Frames of a second or longer are dropped entirely, so a long stall neither
				// advances the timer nor pays out.
				if(elapsedTime >= 1000.0f) return;
				
				if(timed){
					if(!chronometer){
						// Once the countdown reaches TotalTime it is clamped there and OnTimeOut
						// fires. Because the condition stays true, it fires again on each later
						// unpaused Update, and a TotalTime of 0 fires on the first call.
						if(CurrentTime < TotalTime)
							CurrentTime += elapsedTime;
						else{
							CurrentTime = TotalTime;
							if(OnTimeOut != null) OnTimeOut();
						}
					} else {
						CurrentTime += elapsedTime;
					}
				}
				
				_elapsed_sec += elapsedTime;
				if(_elapsed_sec >= 1000.0f){
					// The counter is reset rather than reduced by 1000, so any time beyond one
					// second is discarded.
					_elapsed_sec = 0.0f;
					// Payout per second: with MoneyIncreaseBase 5 and 2 towers, money rises by 5 *
					// 3 = 15 and popularity by (5 * 2)^2 = 100. With no towers popularity rises by
					// 1, because the exponent is 0.
					int power = (int)FMath.Pow((float)(MoneyIncreaseBase*2),(float)ConqueredTowers);
					Money += MoneyIncreaseBase*(ConqueredTowers+1);
					Popularity += power;
				}
				
				// Only one threshold is checked per call, so a jump past several thresholds raises
				// the level one step per frame.
				if(_pop_level < Game.PopularityLevelChecks.Length){
					if(Game.PopularityLevelChecks[_pop_level] <= Popularity){
						_pop_level++;
						if(OnPupularityLevelChanged != null) OnPupularityLevelChanged(_pop_level);
					}
				}
			}
		}
	}

}
