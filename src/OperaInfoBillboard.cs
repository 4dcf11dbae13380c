/*
 * Builds a sliding, touchable billboard for choosing an army and one of its unit types.
 * SlidingBillboardBase slides itself left or right with four elastic slide effects. Its animating
 * flag stops a new slide from starting while one is running, and Reset clears that flag when an
 * effect stops. Before sliding out it raises OnAnimateNext or OnAnimateBack, and a handler can
 * cancel the slide through a ref flag. OperaBillboard stacks a frame, title, portrait, lock
 * overlay, paper and four unit icons cropped from one sprite sheet; the Army setter picks the
 * sheet row and the texts. A touch Down records which icon was hit, and the matching Up reports
 * the selected unit through OnArmyUnitSelected.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;

using Res = Sce.PlayStation.HighLevel.GameEngine2D;

using MELTAZO;

using ImageRect = Sce.PlayStation.Core.Imaging.ImageRect;

namespace MELTAZO
{
	/// <summary>
	/// Subclasses override OnExited and OnEntered to react once a slide has finished and the
	/// billboard has been re-centred.
	/// </summary>
	public class SlidingBillboardBase : ImageBox
	{
		/// <summary>
		/// Raised by AnimateNextOut and AnimateBackOut before the slide starts; a handler that sets
		/// the ref argument to true cancels the slide.
		/// </summary>
		public event AnimationEvent OnAnimateNext;
		public event AnimationEvent OnAnimateBack;
		
		// From now everything is memeber variables
		
		protected bool animating = false;
		
		/// <summary>
		/// Multiplier for sizes and pixel offsets; OperaBillboard scales most sub-images by
		/// scale_xy - 0.3 (1.2 with the default 1.5).
		/// </summary>
		protected float scale_xy;
		
		/// <summary>
		/// "Next" slides use the left-hand effects and "Back" slides use the right-hand ones.
		/// </summary>
		private SlideOutEffect slideOutLeft;
		private SlideInEffect slideInLeft;
		private SlideOutEffect slideOutRight;
		private SlideInEffect slideInRight;	

		public SlidingBillboardBase (float scale_xy = 1.5f) {
			this.scale_xy=scale_xy;
			slideOutLeft = new SlideOutEffect (this, Timings.AVATAR_SLIDE, FourWayDirection.Left, SlideOutEffectInterpolator.Elastic);
			slideInLeft = new SlideInEffect(this, Timings.AVATAR_SLIDE, FourWayDirection.Left, SlideInEffectInterpolator.Elastic);
			
			slideOutRight = new SlideOutEffect (this, Timings.AVATAR_SLIDE, FourWayDirection.Right, SlideOutEffectInterpolator.Elastic);
			slideInRight = new SlideInEffect(this, Timings.AVATAR_SLIDE, FourWayDirection.Right, SlideInEffectInterpolator.Elastic);
			
			// After a slide out, Reset() hides the billboard, moves it back to the centre and
			// clears animating, so it is ready for the matching slide in.
			slideOutLeft.EffectStopped+= (sender, e) => {Reset();OnExited();};
			slideOutRight.EffectStopped+= (sender, e) => {Reset();OnExited();};
			
			// After a slide in, Reset(true) keeps the billboard visible at the centred position.
			slideInLeft.EffectStopped+= (sender, e) => {Reset(true);OnEntered();};
			slideInRight.EffectStopped+= (sender, e) => {Reset(true);OnEntered();};
		}
		protected virtual void OnExited () {}
		protected virtual void OnEntered () {}
		/// <summary>
		/// Ignored while a slide runs. animating is set only after the event returns without a
		/// cancel, so a cancelled call leaves the billboard free to animate.
		/// </summary>
		public void AnimateBackOut()
		{
			if (animating) return;

            bool interrupt = false;
            if (OnAnimateBack != null)
				OnAnimateBack(ref interrupt);
            if (interrupt)
                return;
			
			slideOutRight.Start();
			animating=true;
		}
		
		/// <summary>
		/// Unlike the Out methods, the In methods raise no event and cannot be cancelled.
		/// </summary>
		public void AnimateBackIn()
		{
			if (animating) return;
			slideInRight.Start();
			animating=true;
		}
		
		public void AnimateNextOut()
		{
			if (animating) return;

            bool interrupt = false;
            if (OnAnimateNext != null)
				OnAnimateNext(ref interrupt);
            if (interrupt)
                return;
			
			slideOutLeft.Start();
			animating=true;
		}
		
		public void AnimateNextIn()
		{
			if (animating) return;
			slideInLeft.Start();
			animating=true;
		}
		
		/// <summary>
		/// Only the effect callbacks clear animating, so every Animate call is ignored until a
		/// started effect reports that it has stopped. X is centred in the parent, then shifted
		/// left by 25*scale_xy; with parent width 960, own width 600 and scale 1.5 this gives 480 -
		/// 300 - 37.5 = 142.5. Without a parent the position is left unchanged.
		/// </summary>
		public virtual void Reset(bool visibility=false)
		{
			if (this.Parent!=null)
				this.SetPosition(this.Parent.Width/2 - this.Width/2 - 25*scale_xy, 0);
			this.Visible=visibility;
			animating=false;
		}
	}
	
	public class OperaBillboard : SlidingBillboardBase
	{
		public event ChooseArmyUnitEvent OnArmyUnitSelected;
		
		/// <summary>
		/// Static, so each constructor replaces the portraits that every instance reads.
		/// </summary>
		private static ImageAsset[] profileList;
		/// <summary>
		/// Maps army index to a sprite-sheet row; for example army 0 uses row 3 and army 2 uses row
		/// 0.
		/// </summary>
		private static int[] armie_conversor= { 3 , 1, 0, 2, 4 };
		/// <summary>
		/// Full names are used as localization keys for the description; the short names in
		/// armie_names_text are shown as the title text.
		/// </summary>
		private static string[] armie_names = {"Madama Butterfly","Carmen","Aida","Valkiria","Salome"};
		private static string[] armie_names_text = {"Butterfly","Carmen","Aida","Valkiria","Salome"};
		
		private Sce.PlayStation.HighLevel.UI.Label armieName= new Sce.PlayStation.HighLevel.UI.Label();
		private Sce.PlayStation.HighLevel.UI.Label armieDesc= new Sce.PlayStation.HighLevel.UI.Label();
		
		#region preallocated variables
	  	private Sce.PlayStation.Core.Vector2 last_touchPos;
		private ImageAsset frame_bg;
		private ImageAsset bill_tit;
		private ImageAsset blocking;
		private ImageAsset papers_img;
		private ImageAsset shad;
		private ImageAsset armies;
		#endregion preallocated variables
		
		private ImageBox title=new ImageBox();
		private ImageBox papers=new ImageBox();
		private ImageBox profile =new ImageBox();
		private ImageBox blocked=new ImageBox();
		private ImageBox shadow1=new ImageBox();
		private ImageBox shadow2=new ImageBox();
		private ImageBox shadow3=new ImageBox();
		private ImageBox shadow4=new ImageBox();
		private ImageBox infantry=new ImageBox();
		private ImageBox archer=new ImageBox();
		private ImageBox cavalry=new ImageBox();
		private ImageBox siege=new ImageBox();
		
		/// <summary>
		/// Setting this while Salome is shown re-runs the Army setter, so the lock overlay updates
		/// at once.
		/// </summary>
		public bool BlockedSalome
		{
			get {return  _blocked;}
			set {_blocked=value;
				if (_shown_army == (int)Game.OperaType.Salome)
					Army=_shown_army;
				}
		}
		
		/// <summary>
		/// Icon hit by the latest Down, or null when that Down missed all four icons.
		/// </summary>
		private ImageBox last_touched=null;
		private float _distance_animate=200;
		
		private int _shown_army=-1;
		/// <summary>
		/// Starts true, so Salome shows as locked until a caller clears it.
		/// </summary>
		private bool _blocked=true;
		
		/// <summary>
		/// Out-of-range values are logged and leave every field unchanged. The sheet is cut into 4
		/// columns (one per unit type) and 5 rows (one per army). With a 400x500 sheet and army 0,
		/// each cell is 100x100 and h = 100*3 = 300, so infantry crops (0,300), archer (100,300),
		/// cavalry (200,300) and siege (300,300).
		/// </summary>
		public int Army {get{return _shown_army;}
			set {
			if (value > 4 || value < 0) {
				Console.WriteLine("Error: Army needs to be between[0-4] included values, current_value:" + value);
				return;
			}
			_shown_army = value;
			int width =  infantry.Image.Width / 4;
			int height = infantry.Image.Height / 5;
			
			int h = height * armie_conversor[value];
			
			armieName.Text=armie_names_text[value];
			armieDesc.Text=Game.localization.GetValue(armie_names[value]);
			
			// Re-centres the name over the title, because the text width changes with each army.
			int w = armieName.Font.GetFont().GetTextWidth(armieName.Text);
			armieName.SetPosition(title.X + title.Width/2 - w/2f, title.Y);
			
			if (value==(int)Game.OperaType.Salome && _blocked)
				blocked.Visible=true;
			else
				blocked.Visible=false;
			
			infantry.Visible=true;
			archer.Visible=true;
			cavalry.Visible=true;
			siege.Visible=true;
			
			profile.Image=profileList[value];
			infantry.CropArea = new ImageRect(0				,h,width,height);
			archer.CropArea = new ImageRect(width		,h,width,height);
			cavalry.CropArea = new ImageRect(width*2	,h,width,height);
			siege.CropArea = new ImageRect(width*3		,h,width,height);
		}}
		public float DistanceAnimateStart { get{return _distance_animate;}set{_distance_animate=value;}}
		
		
		/// <summary>
		/// Order matters here: the Army setter reads infantry.Image and title's position, so both
		/// must be set before Army=0. SetLabels then measures the name text that Army has just set.
		/// </summary>
		public OperaBillboard (MenuBase container, float scale_xy = 1.5f) : base(scale_xy)
		{
			// Assets
			profileList = new ImageAsset[] {
											container.LoadImage ("/Application/Assets/images/menu/choose_armie/butterfly.png"),
											container.LoadImage ("/Application/Assets/images/menu/choose_armie/carmen.png"),
											container.LoadImage ("/Application/Assets/images/menu/choose_armie/aida.png"),
											container.LoadImage ("/Application/Assets/images/menu/choose_armie/valkiria.png"),
											container.LoadImage ("/Application/Assets/images/menu/choose_armie/salome.png")
											};

			frame_bg = container.LoadImage("/Application/Assets/images/menu/profiles/profile_frame.png");
			bill_tit = container.LoadImage("/Application/Assets/images/menu/choose_armie/billboard_tittle.png");
			blocking = container.LoadImage("/Application/Assets/images/menu/choose_armie/candado.png");
			papers_img = container.LoadImage("/Application/Assets/images/menu/choose_armie/papers.png");
			shad = container.LoadImage("/Application/Assets/images/menu/choose_armie/shadow.png");
			armies = container.LoadImage("/Application/Assets/images/menu/choose_armie/ejercitos.png");


			// Billboard square
			Image = frame_bg;
			// The billboard takes the frame image's size multiplied by scale_xy.
			SetSize(Image.Width * scale_xy, Image.Height * scale_xy);
		
			// Setting
			this.scale_xy = scale_xy;
			
			// Title
			title.Image = bill_tit;
			title.SetSize ( title.Image.Width * (scale_xy - 0.3f), title.Image.Height * (scale_xy - 0.3f));
			// Centred horizontally, then shifted right by 23*scale_xy; the paper uses the same
			// shift so the two line up.
			title.SetPosition(Width/2-title.Width/2 + 23*scale_xy, 0);
			
			// Head
			profile.SetSize(profileList[0].Width * (scale_xy - 0.3f), profileList[0].Height * (scale_xy - 0.3f));
			
			profile.SetPosition(75* (scale_xy - 0.3f), 45* (scale_xy - 0.3f));
			
			// Blocked
			blocked.Image = blocking;
			blocked.SetSize(profile.Width, profile.Height);
			blocked.SetPosition(profile.X, profile.Y);
		
			// The paper
			papers.Image = papers_img;
			papers.SetSize(papers.Image.Width * scale_xy, papers.Image.Height * scale_xy);
			// Y is Height - 0.733 * papers.Height, so about a quarter of the paper's height
			// reaches past the billboard's bottom edge.
			papers.SetPosition( Width/2-papers.Width/2 + 23*scale_xy, (Height-papers.Height/3*2.2f));
			
			// Shadows
			shadow1.Image=shad;
			shadow2.Image=shad;
			shadow3.Image=shad;
			shadow4.Image=shad;
			
			shadow1.SetSize(shad.Width * scale_xy, shad.Height * scale_xy);
			shadow2.SetSize(shad.Width * scale_xy, shad.Height * scale_xy);
			shadow3.SetSize(shad.Width * scale_xy, shad.Height * scale_xy);
			shadow4.SetSize(shad.Width * scale_xy, shad.Height * scale_xy);
			
			// Small Z rotations in radians give each slot a slight tilt; the unit icons copy these
			// transforms further down so each icon matches its shadow.
			shadow2.Transform3D=Matrix4.RotationZ(0.14f);
			shadow3.Transform3D=Matrix4.RotationZ(-0.07f);
			shadow4.Transform3D=Matrix4.RotationZ(+0.12f);
			
			// The four shadow slots start at 0, 1/4, 1/2 and 3/4 of the paper width, each with its
			// own small offset.
			shadow1.SetPosition( 	papers.X + 2*scale_xy 							, papers.Y + 13f * scale_xy);
			shadow2.SetPosition( 	papers.X + papers.Width/4 + 6 * scale_xy		, papers.Y + 11f * scale_xy);
			shadow3.SetPosition( 	papers.X + papers.Width/2 + 1 * scale_xy		, papers.Y + 6f * scale_xy);
			shadow4.SetPosition( 	papers.X + papers.Width/4*3 + 7 * scale_xy		, papers.Y + 10f * scale_xy);
			
			// Throbber
			ImageAsset throbber = armies;
			infantry.Image=throbber;
			archer.Image=throbber;
			cavalry.Image=throbber;
			siege.Image=throbber;
			// Each icon is 10*scale_xy larger than a shadow and is moved 5 to 7*scale_xy up and
			// left, so the shadow frames it.
			infantry.SetSize( 	shadow1.Width + 10 * scale_xy , shadow1.Height + 10 * scale_xy);
			archer.SetSize(  	shadow1.Width + 10 * scale_xy , shadow1.Height + 10 * scale_xy);
			cavalry.SetSize( 	shadow1.Width + 10 * scale_xy , shadow1.Height + 10 * scale_xy);
			siege.SetSize(  	shadow1.Width + 10 * scale_xy , shadow1.Height + 10 * scale_xy);
			
			archer.Transform3D = shadow2.Transform3D;
			cavalry.Transform3D = shadow3.Transform3D;
			siege.Transform3D = shadow4.Transform3D;
			
			infantry.SetPosition(	shadow1.X-5*scale_xy, shadow1.Y-6*scale_xy);
			archer.SetPosition(	shadow2.X-5*scale_xy, shadow2.Y-6*scale_xy);
			cavalry.SetPosition(	shadow3.X-6*scale_xy, shadow3.Y-6*scale_xy);
			siege.SetPosition(	shadow4.X-5*scale_xy, shadow4.Y-7*scale_xy);
			
			// Modify TouchResponses to only respond if an army is touched not others
			title.TouchResponse=false;
			papers.TouchResponse=false;
			profile.TouchResponse=false;
			blocked.TouchResponse=false;
			infantry.TouchResponse=false;
			archer.TouchResponse=false;
			cavalry.TouchResponse=false;
			siege.TouchResponse=false;
			shadow1.TouchResponse=false;
			shadow2.TouchResponse=false;
			shadow3.TouchResponse=false;
			shadow4.TouchResponse=false;
			
			// 	This set up the first visible throbber army
			Army=0;
			// Runs after Army=0 so the name label already has text to measure.
			SetLabels();
			
			// We hide from first this shadows	
			shadow1.Visible=false;
			shadow2.Visible=false;
			shadow3.Visible=false;
			shadow4.Visible=false;
			blocked.Visible=false;
			
			// add childs
			AddChildLast(title);
			AddChildLast(papers);
			AddChildLast(profile);
			// Added after the portrait so the lock draws on top of it.
			AddChildLast(blocked);
			// Shadows are added before the unit icons, so they draw behind them.
			AddChildLast(shadow1);
			AddChildLast(shadow2);
			AddChildLast(shadow3);
			AddChildLast(shadow4);
			AddChildLast(infantry);
			AddChildLast(archer);
			AddChildLast(cavalry);
			AddChildLast(siege);
			
			// The labels are added last, so they draw above all the images.
			AddChildLast(armieName);
			AddChildLast(armieDesc);
		}
		private void SetLabels()
		{
			armieName.TouchResponse=false;
			armieDesc.TouchResponse=false;
			
			armieDesc.Font=Game.resource.font._14;
			// The description wraps by word inside a 200x130 box (scaled), anchored at its
			// top-left.
			armieDesc.SetSize(200*scale_xy,130*scale_xy);
			armieDesc.LineBreak=LineBreak.Word;
			armieDesc.SetPosition(180*scale_xy,40*scale_xy);
			armieDesc.HorizontalAlignment=HorizontalAlignment.Left;
			armieDesc.VerticalAlignment=VerticalAlignment.Top;
			
			armieName.Font=Game.resource.font._19;
			armieName.VerticalAlignment=VerticalAlignment.Middle;
			// Same centring formula as the Army setter, using the title's bounds.
			int width_t = armieName.Font.GetFont().GetTextWidth(armieName.Text);
			armieName.SetSize(title.Width, title.Height);
			armieName.SetPosition(title.X + title.Width/2 - width_t/2f, title.Y);
			
		}

		/// <summary>
		/// Each touch position is converted to screen coordinates before it is passed to the icons'
		/// HitTest.
		/// </summary>
		protected override void OnTouchEvent(TouchEventCollection touchEvents)
		{
			base.OnTouchEvent(touchEvents);

			foreach (TouchEvent touchEvent in touchEvents)
			{
				Sce.PlayStation.Core.Vector2 touchPosition =
					ConvertLocalToScreen(touchEvent.LocalPosition);

				// Called when the touch event begins
				if (touchEvent.Type == TouchEventType.Down)
				{
					last_touchPos=touchPosition;
					// Cleared on every Down, so a press outside the icons cancels an earlier
					// press. Where icons overlap, the first match in this chain wins.
					last_touched=null;
					if(infantry.HitTest(touchPosition) )
					{	//only if the touch is inside will be considered as the last touch, other will discard this one
						last_touched=infantry; 
					}
					else if(archer.HitTest(touchPosition) )
					{
						last_touched=archer;
					}
					else if(cavalry.HitTest(touchPosition) )
					{
						last_touched=cavalry;
					}
					else if(siege.HitTest(touchPosition) )
					{
						last_touched=siege;
					}
				}
				else if (touchEvent.Type == TouchEventType.Up)
				{	//maintaining async behaviour, both are hitting the same coordinates but only the ones with same last_touch will have the same hit test true
					// All shadows are hidden on every Up, so at most one stays visible and it
					// marks the unit just chosen.
					shadow1.Visible = false;
					shadow2.Visible = false;
					shadow3.Visible = false;
					shadow4.Visible = false;
					
					// The Up must land on the same icon as the Down; pressing infantry and
					// releasing on archer falls through to None.
					if(infantry.HitTest(touchPosition) && infantry == last_touched )
					{
						shadow1.Visible = true;
						if(OnArmyUnitSelected!=null)
							OnArmyUnitSelected(Game.OperaUnitType.Infantry);
					}
					else if(archer.HitTest(touchPosition) && archer==last_touched)
					{
						shadow2.Visible = true;
						if(OnArmyUnitSelected!=null)
							OnArmyUnitSelected(Game.OperaUnitType.Archer);
					}
					else if(cavalry.HitTest(touchPosition) && cavalry==last_touched)
					{
						shadow3.Visible = true;
						if(OnArmyUnitSelected!=null)
							OnArmyUnitSelected(Game.OperaUnitType.Cavalry);
					}
					else if(siege.HitTest(touchPosition) && siege==last_touched)
					{
						shadow4.Visible = true;
						if(OnArmyUnitSelected!=null)
							OnArmyUnitSelected(Game.OperaUnitType.Siege);
					}
					else
					{
						// An Up anywhere else, including a tap on the billboard away from the
						// icons, reports None.
						if(OnArmyUnitSelected!=null)
							OnArmyUnitSelected(Game.OperaUnitType.None);
					}
				}
			}
		}
	}
}
