/*
 * Runs the opera-choosing menu. The player drags a row of five billboards sideways until one
 * settles in the middle, taps units on it to see their stats, then confirms or goes back.
 * OperaSwitcher raises OnArmyChanged when a different billboard becomes nearest the centre, and
 * forwards unit taps as OnArmyUnitSelected. The scene constructor wires these events to InfoPanel,
 * IndexInfoOpera and Buttons. InfoPanel.ChangeOpera has to run before ChangeSelectedUnit, because
 * it stores the opera that ChangeSelectedUnit uses as the first index into the stats table. Select
 * either saves the campaign choice and plays the intro, or in survival sets up the profile and
 * loads the target city.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;

namespace MELTAZO 
{
    public class ChooseOperaScene : MenuBase
    {
        /// <summary>
        /// Full-screen backdrop that shows only the top-left cell of a 2-by-3 grid in its image; a
        /// 1024x1536 image gives a 512x512 crop stretched to the viewport.
        /// </summary>
        private class Background : ImageBox
        {
            public Background(MenuBase container, float scale_xy = 1.5f)
            {
                TouchResponse = false;
                Image = container.LoadImage("/Application/Assets/images/menu/common/curtain_open.png");                
                SetSize(AppMain.viewport.Width, AppMain.viewport.Height );
                SetPosition(0, 0);
                CropArea = new ImageRect(0, 0, Image.Width / 2, Image.Height / 3);
            }
        }
        
        /// <summary>
        /// Half-height strip holding the billboards side by side, one viewport width apart. Drags
        /// set a speed that decays each frame, while a weak pull draws the nearest billboard toward
        /// the centre.
        /// </summary>
        private class OperaSwitcher : Panel 
        {
            /// <summary>
            /// The array index doubles as each billboard's Army number, which Opera casts straight
            /// to Game.OperaType.
            /// </summary>
            private OperaBillboard[] billboard = new OperaBillboard[5];
            /// <summary>
            /// Index of the billboard currently nearest the centre; starts at 0, matching the first
            /// billboard's starting position.
            /// </summary>
            private int active_army = 0;

            /// <summary>
            /// Pixels added to every billboard's X on each update; replaced by each drag and
            /// multiplied by dragFriction every frame, so 0.91^10 leaves about 39% after ten
            /// frames.
            /// </summary>
            private float dragSpeed = 0.0f;
            private float dragFriction = 0.91f;
            private float dragMultiplier = 2.0f;
            /// <summary>
            /// Fraction of the nearest billboard's offset from centre that is closed each frame: 50
            /// px off gives a 0.5 px nudge.
            /// </summary>
            private float dragLockForce = 0.01f;


            public OperaSwitcher( MenuBase container, float scale_xy = 1.5f, bool blocked_salome=false )
            {        
                SetSize(AppMain.viewport.Width, AppMain.viewport.Height * 0.5f);
                // Lets the panel's drag detector get touches that start on a billboard, so the
                // strip can be dragged from anywhere.
                HookChildTouchEvent = true;

                for (int i = 0; i < billboard.Length; i++)
                {
                    billboard[i] = new OperaBillboard(container, scale_xy);
                    billboard[i].Army = i;
                    billboard[i].BlockedSalome = blocked_salome;
                    billboard[i].Visible = true;
                    // Centres billboard i one viewport width to the right of the previous one;
                    // with a 960 px viewport and 400 px billboards, billboard 0 sits at 280 and
                    // billboard 1 at 1240.
                    billboard[i].SetPosition(AppMain.viewport.Width * 0.5f - billboard[i].Width * 0.5f + AppMain.viewport.Width * i, billboard[i].Y);
                    // Unit taps on any billboard bubble up through ArmyUnitSelected to this
                    // panel's own OnArmyUnitSelected.
                    billboard[i].OnArmyUnitSelected += new ChooseArmyUnitEvent(ArmyUnitSelected);
                    AddChildLast(billboard[i]);
                }

                DragGestureDetector dragged = new DragGestureDetector();
                dragged.DragDetected += new EventHandler<DragEventArgs>(OnDragDetected);
                // All directions are detected, but OnDragDetected reads only the horizontal
                // distance.
                dragged.Direction = DragDirection.All;
                AddGestureDetector(dragged);
            }

            public event ChooseOperaEvent OnArmyChanged;

            private void ArmyChanged(Game.OperaType selected_army ) 
            {
                if (OnArmyChanged != null) OnArmyChanged(selected_army);
            }

            public event ChooseArmyUnitEvent OnArmyUnitSelected;

            private void ArmyUnitSelected(Game.OperaUnitType selected_unit )
            {
                if (OnArmyUnitSelected != null) OnArmyUnitSelected(selected_unit);
            }


            public Game.OperaType Opera { get { return (Game.OperaType)active_army; } }

            /// <summary>
            /// The getter reads only billboard 0; the setter writes all five, which keeps them in
            /// agreement.
            /// </summary>
            public bool BlockedSalome
            {
                get { return billboard[0].BlockedSalome; }
                set { for (int a = 0; a < billboard.Length; a++) billboard[a].BlockedSalome = value; }
            }

            protected override void OnUpdate(float elapsedTime)
            {
                base.OnUpdate(elapsedTime);
                // Screen X at which a billboard counts as centred; it is the same value billboard
                // 0 gets in the constructor.
                float camera_x = AppMain.viewport.Width * 0.5f - billboard[0].Width * 0.5f;

                // Friction is applied before the bounds check, so speed keeps decaying even in
                // frames where nothing moves.
                dragSpeed *= dragFriction;

                
                // Stops the frame if the step would carry the first billboard to or right of
                // centre, or the last one to or left of it. At start billboard 0 sits exactly on
                // camera_x, so nothing moves, and no centring pull or army-change event happens,
                // until a leftward drag. In a frame that returns here the billboards do not move
                // at all.
                if (billboard[0].X + dragSpeed >= camera_x || billboard[4].X + dragSpeed <= camera_x) 
                {
                    return;
                }
                
                
                float min_dist = float.PositiveInfinity;
                int min_id = 0;

                // Every child is cast to OperaBillboard, so the panel must hold nothing but
                // billboards.
                foreach (OperaBillboard b in Children)
                {
                    float actual_x = ConvertLocalToScreen(new Vector2(b.X, 0)).X;

                    // Comparison uses absolute distances, but min_dist keeps its sign: positive
                    // when the billboard is left of centre. On a tie the earlier child wins.
                    if (FMath.Abs(camera_x - actual_x) < FMath.Abs(min_dist) )
                    {
                        min_dist = camera_x - actual_x;
                        min_id = b.Army;
                    }
                }

                // OnArmyChanged fires only when the nearest billboard changes, not on every frame.
                if (min_id != active_army)
                {
                    active_army = min_id;
                    ArmyChanged((Game.OperaType)active_army);
                }
                    
                    

                foreach (OperaBillboard b in Children) 
                {
                    // Each billboard moves by the drag speed plus the centring pull, so the row
                    // stays evenly spaced. At rest, 40 px right of centre gives min_dist -40 and a
                    // shift of -0.4 px.
                    b.X += dragSpeed + min_dist * dragLockForce;
                }
                
            }

            public void OnDragDetected(object sender, DragEventArgs e)
            {            
                // Assigns rather than adds, so the latest drag event sets the speed: a 15 px drag
                // gives 30.
                dragSpeed = e.Distance.X * dragMultiplier;
            }
        }


        /// <summary>
        /// Bottom bar with Back on the left and Select on the right. Each button shows one half of
        /// a two-state sprite: left half up, right half pressed.
        /// </summary>
        private class Buttons : Panel 
        {
            ImageRect buttonUp;
            ImageRect buttonDown;
            ImageBox backBackground = new ImageBox();
            ImageBox selectBackground = new ImageBox();
            ImageBox back = new ImageBox();
            ImageBox selec = new ImageBox();
            Label backLabel = new Label();
            Label selecLabel = new Label();


            public event ActionEvent OnBackPressed;

            public event ActionEvent OnSelectPressed;

            public Buttons(MenuBase container, float scale_xy = 1.5f)
            {
                backBackground.TouchResponse = false;
                selectBackground.TouchResponse = false;
                back.TouchResponse = false;
                selec.TouchResponse = false;

                backBackground.Image = container.LoadImage("/Application/Assets/images/menu/choose_armie/boton_fondo.png");
                selectBackground.Image = backBackground.Image;
                back.Image = container.LoadImage("/Application/Assets/images/menu/choose_armie/boton_estados.png");
                selec.Image = back.Image;

                // The bar's height is the scaled height of the button background, and the bar sits
                // flush with the bottom of the screen.
                SetSize(AppMain.viewport.Width, backBackground.Image.Height * scale_xy);
                SetPosition(0, AppMain.viewport.Height - Height);

                // The state sheet is split in two, so each state is half the image width at full
                // height.
                int wi = back.Image.Width / 2;
                int hi = back.Image.Height;

                buttonUp = new ImageRect(0, 0, wi, hi);
                buttonDown = new ImageRect(wi, 0, wi, hi);

                back.CropArea = buttonUp;
                selec.CropArea = buttonUp;

                backBackground.SetSize(backBackground.Image.Width * scale_xy, backBackground.Image.Height * scale_xy);
                backBackground.SetPosition(0f,0f);

                selectBackground.SetSize(selectBackground.Image.Width * scale_xy, selectBackground.Image.Height * scale_xy);
                // Right-aligns the select background inside the full-width bar.
                selectBackground.SetPosition(Width - selectBackground.Width, 0f);

                back.SetSize(wi * scale_xy, hi * scale_xy);
                back.SetPosition( 8f * scale_xy, 8f * scale_xy);

                selec.SetSize(wi * scale_xy, hi * scale_xy);
                selec.SetPosition(selectBackground.X + 8f * scale_xy, 8f * scale_xy);

                selecLabel.Font = Game.resource.font._13;
                selecLabel.Text = Game.localization.GetValue("Select");
                // Text width comes from the font so the label can be centred on the button: a
                // button at 20 with width 200 and text 60 wide puts the label at 90.
                int selecTextWidth = selecLabel.Font.GetFont().GetTextWidth(selecLabel.Text);

                selecLabel.SetSize(selecLabel.Width, selecLabel.TextHeight);
                selecLabel.SetPosition(selec.X + selec.Width / 2 - selecTextWidth / 2f, selec.Y + selec.Height / 2 - selecLabel.TextHeight / 2);

                backLabel.Font = selecLabel.Font;
                backLabel.Text = Game.localization.GetValue("Back2");
                int backTextWidth = backLabel.Font.GetFont().GetTextWidth(backLabel.Text);

                backLabel.SetSize(backLabel.Width, backLabel.TextHeight);
                backLabel.SetPosition(back.X + back.Width / 2 - backTextWidth / 2f, back.Y + back.Height / 2 - backLabel.TextHeight / 2);

                backLabel.TouchResponse = false;
                selecLabel.TouchResponse = false;

                AddChildLast(backBackground);
                AddChildLast(selectBackground);
                AddChildLast(back);
                AddChildLast(selec);
                AddChildLast(selecLabel);
                AddChildLast(backLabel);
            }

            /// <summary>
            /// A press changes only the look of the button. On release both buttons return to up,
            /// and the handler fires for whichever button contains the release point, even if the
            /// press began elsewhere. Back is tested first. A hidden Select is ignored.
            /// </summary>
            protected override void OnTouchEvent(TouchEventCollection touchEvents)
            {
                base.OnTouchEvent(touchEvents);
                foreach (TouchEvent tevent in touchEvents)
                {
                    // The touch point is converted to screen space because HitTest is given screen
                    // coordinates.
                    Vector2 v = ConvertLocalToScreen(tevent.LocalPosition);
                    if (tevent.Type == TouchEventType.Down)
                    {
                        if (back.HitTest(v))
                        {
                            back.CropArea = buttonDown;
                        }

                        else if (selec.HitTest(v) && selec.Visible)
                        {
                            selec.CropArea = buttonDown;
                        }

                    }
                    else if (tevent.Type == TouchEventType.Up)
                    {
                        back.CropArea = buttonUp;
                        selec.CropArea = buttonUp;

                        if (back.HitTest(v))
                        {
                            if (OnBackPressed != null) OnBackPressed();
                        }
                        else if (selec.HitTest(v) && selec.Visible)
                        {
                            if (OnSelectPressed != null) OnSelectPressed();
                        }
                        
                    }
                }
            }

            /// <summary>
            /// Hiding Select also disables it, since both touch branches check selec.Visible.
            /// </summary>
            public void BlockSelection()
            {
                selec.Visible = false;
                selectBackground.Visible = false;
                selecLabel.Visible = false;
            }

            public void UnblockSelection()
            {
                selec.Visible = true;
                selectBackground.Visible = true;
                selecLabel.Visible = true;
            }
        }

        /// <summary>
        /// Stats box under the billboards, showing a heart with the life value and an attack icon
        /// with the damage range.
        /// </summary>
        private class InfoPanel : ImageBox
        {
            private ImageBox lifeBox = new ImageBox();
            private Label lifeValue = new Label();
            private Label strenghValue = new Label();
            /// <summary>
            /// Indexed by (int)status.AttackType: only indexes 0 and 1 exist, and any other value
            /// throws IndexOutOfRangeException.
            /// </summary>
            private ImageAsset[] strenghtTypes;
            private ImageBox strenghtBox = new ImageBox();
            private Game.OperaType _opera = Game.OperaType.Butterfly;
            private float scale_xy;

            public InfoPanel(MenuBase container, float scale_xy = 1.5f)
            { 
                strenghtTypes = new ImageAsset[] { container.LoadImage("/Application/Assets/images/menu/hud/ataque.png"), 
                    container.LoadImage("/Application/Assets/images/menu/hud/arco.png") };
                
                this.scale_xy = scale_xy;

                Image = container.LoadImage("/Application/Assets/images/menu/hud/background_stats.png");
                lifeBox.Image = container.LoadImage("/Application/Assets/images/menu/hud/corazon.png");
                strenghtBox.Image = strenghtTypes[0];

                SetSize(Image.Width * scale_xy, Image.Height * scale_xy);
                // Centred horizontally but shifted 5 px (scaled) to the left, and lowered 5 px
                // (scaled) so it overhangs the bottom edge.
                SetPosition(AppMain.viewport.Width / 2f - Width / 2 - 5f * scale_xy, AppMain.viewport.Height - Height + 5f * scale_xy);
                lifeBox.SetSize(lifeBox.Image.Width * scale_xy, lifeBox.Image.Height * scale_xy);
                lifeBox.SetPosition(25f * scale_xy, Height / 2 - lifeBox.Height / 2);

                strenghtBox.SetSize(strenghtBox.Image.Width * scale_xy, strenghtBox.Image.Height * scale_xy);
                // The attack icon starts at the panel's middle, with its vertical position worked
                // out from the heart's height.
                strenghtBox.SetPosition(Width/2, Height / 2 - lifeBox.Height / 2 - 2.5f * scale_xy);

                TouchResponse = false;
                strenghtBox.TouchResponse = false;
                lifeBox.TouchResponse = false;

                lifeValue.Font = Game.resource.font._18;
                // Initial texts, shown until ChangeSelectedUnit overwrites them; the scene hides
                // the panel until then.
                lifeValue.Text = "30";

                strenghValue.Font = lifeValue.Font;
                strenghValue.Text = "00-00";

                lifeValue.SetSize(25f * scale_xy, lifeValue.TextHeight);
                strenghValue.SetSize(50f * scale_xy, strenghValue.TextHeight);

                lifeValue.SetPosition(lifeBox.X + lifeBox.Width + 15f * scale_xy - lifeValue.Width/2, lifeBox.Y + lifeBox.Height / 2 - lifeValue.TextHeight / 2);
                strenghValue.SetPosition(strenghtBox.X + strenghtBox.Width + 30f * scale_xy - strenghValue.Width/2, strenghtBox.Y + strenghtBox.Height / 2 - strenghValue.TextHeight / 2);
                lifeValue.HorizontalAlignment = HorizontalAlignment.Center;
                strenghValue.HorizontalAlignment = HorizontalAlignment.Center;

                AddChildLast(strenghtBox);
                AddChildLast(lifeBox);
                AddChildLast(lifeValue);
                AddChildLast(strenghValue);
            }

            /// <summary>
            /// Hides the panel because the stats on show belong to the previous opera; the stored
            /// opera picks the stats row for later unit taps.
            /// </summary>
            public void ChangeOpera(Game.OperaType opera)
            {
                Visible = false;
                _opera = opera;
            }

            /// <summary>
            /// OperaUnitType.None hides the panel; any other unit looks up unitStats[opera, unit]
            /// and fills the panel from that entry.
            /// </summary>
            public void ChangeSelectedUnit(Game.OperaUnitType unit)
            {
                if (unit == Game.OperaUnitType.None)
                {
                    this.Visible = false;
                }
                else
                {
                    Game.UnitStat status = Game.unitStats[(int)_opera, (int)unit];

                    this.Visible = true;
                    strenghtBox.Image = strenghtTypes[(int)status.AttackType];
                    lifeValue.Text = status.Life.ToString();
                    // Special units show "Sp."; others show the range, so 3 and 7 give "3-7".
                    if (status.Special) strenghValue.Text = "Sp."; else strenghValue.Text = status.MinAttack + "-" + status.MaxAttack;
                    // Labels are placed with different offsets than in the constructor once real
                    // values are in them.
                    lifeValue.SetPosition(lifeBox.X + lifeBox.Width + 5f * scale_xy, lifeBox.Y + lifeBox.Height / 2 - lifeValue.TextHeight / 2);
                    strenghValue.SetPosition(strenghtBox.X + strenghtBox.Width + 0f * scale_xy, strenghtBox.Y + strenghtBox.Height / 2 - strenghValue.TextHeight / 2);
                }
            }
        }

        /// <summary>
        /// Page indicator fixed at 5 entries to match the five billboards; ChangeOpera moves it to
        /// the opera's position.
        /// </summary>
        private class IndexInfoOpera : IndexInfo
        {
            public IndexInfoOpera(MenuBase container, float scale_xy = 1.5f)
                : base(container, 5, IndexType.Opera, scale_xy)
            {

            }

            public void ChangeOpera(Game.OperaType opera)
            {
                this.Index = (int)opera;
            }
        }

        /// <summary>
        /// target_city and survival are only used in the button handlers; target_city reaches
        /// LoadingScene only in survival.
        /// </summary>
        public ChooseOperaScene( City target_city = null, bool survival = false) : base("Choose Opera Scene")
        {            
            Background background = new Background(this, 1.7f * AppMain.SCALE_MULTIPLIER);
            OperaSwitcher opera_switcher = new OperaSwitcher(this, 1.9f * AppMain.SCALE_MULTIPLIER, false);
            Buttons buttons = new Buttons(this, 1.7f * AppMain.SCALE_MULTIPLIER);
            InfoPanel info_panel = new InfoPanel(this, 1.7f * AppMain.SCALE_MULTIPLIER);
            IndexInfoOpera index_info = new IndexInfoOpera(this, 3f * AppMain.SCALE_MULTIPLIER);


            // The army stays locked only while New York is not Won in any of profiles 0, 1 and 2.
            opera_switcher.BlockedSalome = Game.profile[0].city_types[(int)Game.CityName.newyork] != Game.CityType.Won &&
                Game.profile[1].city_types[(int)Game.CityName.newyork] != Game.CityType.Won &&
                Game.profile[2].city_types[(int)Game.CityName.newyork] != Game.CityType.Won;

            // Survival mode unlocks Salome whatever the profiles hold.
            if ( survival)  opera_switcher.BlockedSalome = false;

            // Stays hidden until a unit is tapped.
            info_panel.Visible = false;

            AddUIChild(background);
            AddUIChild(buttons);
            AddUIChild(opera_switcher);
            AddUIChild(index_info);
            AddUIChild(info_panel);

            
            // A unit tap updates the stats and plays a click.
            opera_switcher.OnArmyUnitSelected += info_panel.ChangeSelectedUnit;
            opera_switcher.OnArmyUnitSelected += delegate( Game.OperaUnitType unit) { Music.PlaySound(Music.SFXSong.Click); };

            // Subscription order matters: info_panel.ChangeOpera runs first, so later unit taps
            // look up the new opera.
            opera_switcher.OnArmyChanged += info_panel.ChangeOpera;
            opera_switcher.OnArmyChanged += index_info.ChangeOpera;
            // Select is hidden only while Salome is centred and still locked; moving to any other
            // opera brings it back.
            opera_switcher.OnArmyChanged += delegate(Game.OperaType opera) { if (opera == Game.OperaType.Salome && opera_switcher.BlockedSalome) buttons.BlockSelection(); else buttons.UnblockSelection(); };            

            // The click plays even while exiting; the exiting check only stops a second scene
            // change.
            buttons.OnBackPressed += delegate
            {
                Music.PlaySound(Music.SFXSong.Click);
                if (exiting) return;
                if(!survival)
                    ChangeScene(() => new DifficultyScene(), true);                
                else
                    ChangeScene(() => new PSPTitleScene(), true);
            };
            // Unlike Back, the sound plays only when the scene is not already exiting.
            buttons.OnSelectPressed += delegate
            {
                if (exiting) return;
                Music.PlaySound(Music.SFXSong.ButtonYes1);
                if (!survival)
                {
                    // A campaign records the army and the started flag, then saves before the
                    // intro opens.
                    Game.profile[Game.active_profile].opera = opera_switcher.Opera;
                    Game.profile[Game.active_profile].started = true;
                    Game.Save();

                    ChangeScene(() => new PlayVideoScene(), true);
                }
                else
                {
                    // Survival fixes difficulty at Easy, sets every profession entry to 1 and does
                    // not call Game.Save before loading.
                    Game.Profile profile = Game.profile[Game.active_profile];
                    profile.opera = opera_switcher.Opera;
                    profile.difficulty = Game.Difficulty.Easy;

                    for (int i = 0; i < profile.professions.Length; i++) profile.professions[i] = 1;
                    ChangeScene(() => new LoadingScene(target_city, survival), true);
                }
            };
        }
    }
}
