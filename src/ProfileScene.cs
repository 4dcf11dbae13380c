/*
 * Shows one save profile as a scene with three parts: a name button that opens a text-input dialog
 * to rename the profile, a horizontally draggable strip of three statistics billboards, and a
 * bottom bar of option buttons. The constructor picks the profile (or reopens the last one viewed)
 * and points Game.active_profile at it, so a rename is written into that profile. Each bar event
 * then either restores the earlier active profile or keeps the viewed one, saves, and changes
 * scene. The bar does its own hit testing and raises an event only when a press and its release
 * land on the same button; deleting goes through a panel that slides in to ask for confirmation.
 * The slider moves its billboards every frame by a decaying speed set from drag gestures, plus a
 * small pull toward whichever billboard is nearest the centre.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class ProfileScene : MenuBase
	{
		private Buttons buttons;
		private ProfileButton profile;
		private BillboardSlider slider;

		/// <summary>
		/// Image button that shows the profile name. Its texture holds two frames side by side, the
		/// left one for the up state and the right one for the pressed state. Touching it opens a
		/// system text-input dialog, and OnUpdate polls that dialog each frame until it finishes.
		/// </summary>
		private class ProfileButton : ImageBox
		{
			/// <summary>
			/// Null means no dialog is open; Enable checks this so that repeated touches don't open
			/// a second dialog.
			/// </summary>
			private TextInputDialog dialog = null;
			private Label nameLabel = new Label ();
			/// <summary>
			/// The last committed name. It seeds each new dialog and is put back on the label when
			/// a dialog ends without OK.
			/// </summary>
			private string defaultText;
			private ImageRect stateUp, stateDown;

			public ProfileButton (int profile, float scale_xy = 1.5f)
			{
				Image = new ImageAsset ("/Application/Assets/images/menu/profiles/profile_2.png", false);
				// Width is half the image width because the texture holds two frames; for example,
				// a 400x100 image at scale 1.5 gives a 300x150 button.
				SetSize (Image.Width / 2.0f * scale_xy, Image.Height * scale_xy);
				SetPosition (0.0f, 0.0f);

				// Each crop rectangle picks one half of the texture, so swapping CropArea switches
				// between the up and pressed frames.
				stateUp = new ImageRect (0, 0,Image.Width / 2, Image.Height);
				stateDown = new ImageRect (Image.Width / 2, 0,Image.Width / 2, Image.Height);
				this.CropArea = stateUp;

				nameLabel.Font = Game.resource.font._19;
				nameLabel.Text = Game.profile [profile].name;
				defaultText = nameLabel.Text;
				nameLabel.TouchResponse = false;
				nameLabel.SetSize (Width, Height);
				// X centres the text width in the button and then moves it right by 10*scale (for
				// example 15 px at scale 1.5). Y works out to 0, because the label was just sized
				// to the button's height.
				nameLabel.SetPosition (Width / 2.0f - nameLabel.Font.GetFont ().GetTextWidth (nameLabel.Text) / 2.0f + (20.0f*scale_xy)/2.0f, Height / 2.0f - nameLabel.Height / 2.0f);

				this.AddChildLast (nameLabel);
			}

			/// <summary>
			/// Shows the pressed frame and opens a dialog prefilled with the current name. It
			/// returns at once while a dialog is already open.
			/// </summary>
			public void Enable ()
			{
				if (dialog != null)
					return;
				this.CropArea = stateDown;
				dialog = new TextInputDialog ();
				dialog.Text = defaultText;
				dialog.Open ();
			}

			/// <summary>
			/// Goes back to the up frame and releases the dialog. It dereferences dialog, so it is
			/// only called from OnUpdate while a dialog exists.
			/// </summary>
			public void Disable ()
			{
				this.CropArea = stateUp;
				dialog.Dispose ();
				dialog = null;
			}

			/// <summary>
			/// Checks the dialog each frame rather than waiting on Open. A finished dialog with OK
			/// commits the new text; any other finished result rolls the label back.
			/// </summary>
			protected override void OnUpdate (float elapsedTime)
			{
				if (dialog != null) {
					if (dialog.State == CommonDialogState.Finished && dialog.Result == CommonDialogResult.OK)
					{
						nameLabel.Text = dialog.Text;
						// Game.active_profile was set to the viewed profile by the scene
						// constructor, so the new name goes into the profile this button was built
						// for.
						Game.profile [Game.active_profile].name = nameLabel.Text;
						Disable ();
						// Updated after Disable so that the next dialog opens with the new name
						// and a later cancel restores this name.
						defaultText = nameLabel.Text;
					}
					else if (dialog.State == CommonDialogState.Finished ) 
					{
						nameLabel.Text = defaultText;
						Disable ();
					}
				}
			}

			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);

				// Both Down and Enter open the dialog; repeated events while it is open are
				// ignored by Enable.
				foreach (TouchEvent touch in touchEvents)
					if (touch.Type == TouchEventType.Down || touch.Type == TouchEventType.Enter)
					{
						Enable ();
					}
			}


		}
		/// <summary>
		/// Frame image scaled by scale_xy that the page billboards draw on. It ignores touch
		/// itself, which leaves drags to the slider that contains it.
		/// </summary>
		private class ProfileBillboard : ImageBox
		{
			protected float scale_xy;
			public ProfileBillboard (float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;
				TouchResponse = false;
				Image = new ImageAsset ("/Application/Assets/images/menu/profiles/profile_frame.png", false);
				SetSize (Image.Width * scale_xy, Image.Height * scale_xy);
			}
		}
		/// <summary>
		/// First page of the slider. It shows the profile's opera portrait with the difficulty
		/// under it, a title, the total score, the completion percentage and the six profession
		/// symbols.
		/// </summary>
		private class StatisticsBillboard : ProfileBillboard
		{
			/// <summary>
			/// Indexed by the profile's opera value cast to int, so the order of these six paths
			/// must match that value's ordering.
			/// </summary>
			static string[] profiles = {
				"/Application/Assets/images/menu/choose_armie/butterfly.png",
				"/Application/Assets/images/menu/choose_armie/carmen.png",
				"/Application/Assets/images/menu/choose_armie/aida.png", 
				"/Application/Assets/images/menu/choose_armie/valkiria.png",
				"/Application/Assets/images/menu/choose_armie/salome.png",
				"/Application/Assets/images/menu/choose_armie/no_cartel.png"
			};
			/// <summary>
			/// Localization keys indexed by the profile's difficulty cast to int.
			/// </summary>
			static string[] DifficultyKey = {
				"Easy",
				"Normal",
				"Difficult", 
				"Insane"
			};
			ImageBox opera = new ImageBox ();
			/// <summary>
			/// professions has one unit that draws the symbol background strip; simbols has six
			/// units, one for each row of the symbol sheet.
			/// </summary>
			UISprite professions = new UISprite (1);
			UISprite simbols = new UISprite (6);
			Label Title = new Label ();
			Label points = new Label ();
			Label pVal = new Label ();
			Label completedVal = new Label ();
			Label completed = new Label ();
			Label profession = new Label ();
			Label difficulty = new Label ();
			public StatisticsBillboard (int profile, float scale_xy = 1.5f) : base (scale_xy)
			{
				opera.Image = new ImageAsset (profiles [(int)Game.profile [profile].opera], false);
				professions.Image = new ImageAsset ("/Application/Assets/images/menu/profiles/simbols.png", false);

				professions.ShaderType = ShaderType.Texture;

				// The portrait is scaled by scale_xy - 0.5; the slider passes 1.5 * its own scale,
				// so at a multiplier of 1 the portrait is drawn at 1.0.
				opera.SetSize (opera.Image.Width * (scale_xy - 0.5f), opera.Image.Height * (scale_xy - 0.5f));
				professions.GetUnit (0).SetSize (
					professions.Image.Width * scale_xy,  
					professions.Image.Height * scale_xy
				);
					
				opera.SetPosition (65.0f * scale_xy, 40.0f * scale_xy);
				// Right-aligns the symbol strip inside the frame with a margin of 25*scale.
				professions.SetPosition (this.Width - (professions.GetUnit (0).Width) - 25.0f * scale_xy, 125.0f * scale_xy);

				opera.TouchResponse = false;

				// Must run after opera is sized and placed, because the label widths and positions
				// are taken from the portrait.
				SetLabels (profile);

				AddChildLast (opera);
				AddChildLast (Title);
				AddChildLast (points); AddChildLast (pVal);
				AddChildLast (completed); AddChildLast (completedVal);
				AddChildLast (profession);
				AddChildLast (difficulty);

				// The symbol sheet stacks six symbols vertically, so each unit covers a sixth of
				// its height.
				ImageAsset simb = new ImageAsset ("/Application/Assets/images/menu/hud/Profesiones/profesion_hud_simbolos.png", false);
				simbols.Image = simb;
				int width = simb.Width;
				int height = simb.Height / 6;
				// The symbols start at the strip's origin, so unit positions below are offsets
				// within the strip.
				simbols.SetPosition (professions.X, professions.Y);
				simbols.ShaderType = ShaderType.Texture;

				// Maps unit i to slot j; j chooses both the horizontal slot and the sheet row the
				// unit samples.
				int[] slotOrder = {0, 4, 2, 1, 3, 5};

				for (int i = 0; i < simbols.MaxUnitCount; i++) {
					
					int j = slotOrder [i];
					// The profile's value for profession i scales the symbol; for example, 0.5 at
					// scale 1.5 draws it at 0.75 of the sheet cell size.
					float scale_on_progress =  (float)Game.profile [profile].professions [i];
					UISpriteUnit unit = simbols.GetUnit (i);
					unit.SetSize (width * scale_xy * scale_on_progress, height * scale_xy * scale_on_progress);
					// X is the unit's own scaled width times its slot plus a 4.5*scale offset; for
					// example, a 20 px wide unit in slot 2 starts 40 px plus the offset into the
					// strip.
					unit.SetPosition (unit.Width * j + 4.5f*scale_xy, 3f*scale_xy);
					unit.U1 = 0.0f;
					// The V range selects sheet row j; for j = 4 it runs from 4/6 to 5/6, and U
					// covers the full width.
					unit.V1 = j * 1.0f / 6.0f;
					unit.U2 =  1.0f;
					unit.V2 = (j + 1) * 1.0f / 6.0f;
				}
				// The sprites are UIElements rather than widgets, so they are attached through
				// RootUIElement instead of AddChildLast.
				RootUIElement.AddChildLast (professions);
				RootUIElement.AddChildLast (simbols);
			}
			/// <summary>
			/// Uses the 19 font for the title and the 13 font for the rest. Captions are
			/// right-aligned and values left-aligned so that each pair meets at the caption's right
			/// edge.
			/// </summary>
			void SetLabels (int profile)
			{
				UIFont font = Game.resource.font._19;
				UIFont normFont = Game.resource.font._13;

				Title.TouchResponse = false;
				Title.Font = font;
				Title.Text = Game.localization.GetValue ("STATISTICS");
				// Sized to the text width plus 25*scale padding so that centred text has room on
				// both sides.
				Title.SetSize (font.GetFont ().GetTextWidth (Title.Text) + 25.0f * scale_xy, Title.TextHeight + 5.0f * scale_xy);
				Title.VerticalAlignment = VerticalAlignment.Middle;
				Title.HorizontalAlignment = HorizontalAlignment.Center;

				difficulty.TouchResponse = false;
				difficulty.Font = normFont;
				// Matches the portrait width so the centred difficulty text sits under the
				// portrait.
				difficulty.Text = Game.localization.GetValue (DifficultyKey [(int)Game.profile [profile].difficulty]);
				difficulty.SetSize (opera.Width, difficulty.TextHeight + 5.0f * scale_xy);
				difficulty.VerticalAlignment = VerticalAlignment.Middle;
				difficulty.HorizontalAlignment = HorizontalAlignment.Center;

				points.TouchResponse = false;
				points.Font = normFont;
				points.Text = Game.localization.GetValue ("TOTAL SCORE:");
				points.SetSize (115.0f * scale_xy, points.TextHeight + 5.0f * scale_xy);
				points.VerticalAlignment = VerticalAlignment.Middle;
				points.HorizontalAlignment = HorizontalAlignment.Right;

				pVal.TouchResponse = false;
				pVal.Font = normFont;
				pVal.Text = Game.profile [profile].TotalPoints.ToString ();
				// Keeps the label's current width and only sets its height.
				pVal.SetSize (pVal.Width, pVal.TextHeight + 5.0f * scale_xy);
				pVal.VerticalAlignment = VerticalAlignment.Middle;
				pVal.HorizontalAlignment = HorizontalAlignment.Left;

				completed.TouchResponse = false;
				completed.Font = normFont;
				completed.Text = Game.localization.GetValue ("COMPLETED:");
				completed.SetSize (115.0f * scale_xy, completed.TextHeight + 5.0f * scale_xy);
				completed.VerticalAlignment = VerticalAlignment.Middle;
				completed.HorizontalAlignment = HorizontalAlignment.Right;

				completedVal.TouchResponse = false;
				completedVal.Font = normFont;
				completedVal.Text = Game.profile [profile].TotalCompleted.ToString () + " %";
				completedVal.SetSize (completedVal.Width, completedVal.TextHeight + 5.0f * scale_xy);
				completedVal.VerticalAlignment = VerticalAlignment.Middle;
				completedVal.HorizontalAlignment = HorizontalAlignment.Left;

				profession.TouchResponse = false;
				profession.Font = normFont;
				profession.Text = Game.localization.GetValue ("PROFESSIONS:");
				profession.SetSize (115.0f * scale_xy, profession.TextHeight + 5.0f * scale_xy);
				profession.VerticalAlignment = VerticalAlignment.Middle;
				profession.HorizontalAlignment = HorizontalAlignment.Right;

				// Setting position
				Title.SetPosition (opera.X + opera.Width + 50.0f * scale_xy, 40.0f * scale_xy);
				difficulty.SetPosition (opera.X, opera.Y + opera.Height + 5.0f * scale_xy);
				// The three caption rows sit to the right of the portrait. Each row starts below
				// the heights of the rows above it plus a 5*scale gap (offsets of 40, 45 and 50
				// scaled).
				points.SetPosition (opera.X + opera.Width, opera.Y + 40.0f * scale_xy);
				completed.SetPosition (opera.X + opera.Width, opera.Y + points.Height + 45.0f * scale_xy);
				profession.SetPosition (opera.X + opera.Width, opera.Y + points.Height + completed.Height + 50.0f * scale_xy);
				// Each value is placed 5*scale to the right of its caption's right edge, on the
				// same row.
				pVal.SetPosition (points.X + points.Width + 5.0f * scale_xy, points.Y);
				completedVal.SetPosition (completed.X + completed.Width + 5.0f*scale_xy, completed.Y);
			}
		}
		/// <summary>
		/// Page 1/2 of the city scores: cities 0 to 11 in two columns of six. Each name is paired
		/// with the city_points entry at the same index.
		/// </summary>
		private class CityPointsBillboard1 : ProfileBillboard
		{
			static string[] cities = {
				"ANCHORAGE:", "LOS ANGELES:",  "PHOENIX:",  "SEATTLE:",  "HOUSTON:",  "CHARLESTON:",
				"SAN FRANCISCO:", "HONOLULU:",  "LAS VEGAS:",  "SANTAFE:",  "BISMARK:",  "DALLAS:",
				"DETROIT:",  "HELENA:",  "NEW ORLEANS:",  "CAMBRIDGE:",  "WASHINGTON:",  "CHEYENNE:",
				"DODGECITY:",  "NASHVILLE:",  "NEWYORK:",  "MIAMI:"
			};

			public CityPointsBillboard1 (int profile, float scale_xy = 1.5f) : base (scale_xy)
			{
				UIFont font = Game.resource.font._19;
				UIFont normFont = Game.resource.font._13;

				Label title = new Label ();
				title.TouchResponse = false;
				title.Font = font;
				title.Text = "1/2";
				title.SetSize (
					title.Font.GetFont ().GetTextWidth (title.Text) + 10.0f * scale_xy,
					title.TextHeight +  5.0f * scale_xy
				);
				// Puts the page indicator in the top-right corner, 15*scale in from the frame's
				// right edge.
				title.SetPosition (Width - title.Width - 15.0f * scale_xy, 35.0f * scale_xy);
				AddChildLast (title);

				int rowsPerColumn = 6;

				for (int j = 0; j < 2; j++)
					for (int i = 0; i < 6; i++) {
						Label cityName = new Label ();
						// i + j*6 runs over 0..5 in the first column and 6..11 in the second.
						cityName.Text = cities [i + j * rowsPerColumn];
						cityName.SetSize (80.0f * scale_xy, cityName.TextHeight + 5.0f * scale_xy);
						// The columns are 150*scale apart. Rows advance by the label height minus
						// its 5*scale padding, which is the TextHeight measured before the font is
						// changed.
						cityName.SetPosition (60.0f * scale_xy + 150.0f * scale_xy * j,
							48.0f * scale_xy + (cityName.Height - 5.0f * scale_xy) * i);
						cityName.Font = normFont;
						cityName.HorizontalAlignment = HorizontalAlignment.Right;

						Label cityPoints = new Label ();
						// Uses the same index as the name, so the points line up with the city
						// labels.
						cityPoints.Text = Game.profile [profile].city_points [i + j * rowsPerColumn].ToString ();
						cityPoints.SetSize (70.0f * scale_xy, cityName.TextHeight + 5.0f * scale_xy);
						cityPoints.SetPosition (cityName.X + cityName.Width + 10.0f * scale_xy, cityName.Y);
						cityPoints.Font = normFont;
						cityPoints.HorizontalAlignment = HorizontalAlignment.Left;
						cityPoints.VerticalAlignment = VerticalAlignment.Middle;

						cityName.TouchResponse = false;
						cityPoints.TouchResponse = false;

						AddChildLast (cityName);
						AddChildLast (cityPoints);
					}
			}
		}
		/// <summary>
		/// Page 2/2: the remaining ten cities, 12 to 21, in two columns of five, with slightly
		/// narrower labels and a lower starting row than page 1.
		/// </summary>
		private class CityPointsBillboard2 : ProfileBillboard
		{
			static string[] cities = {
				"ANCHORAGE:", "LOS ANGELES:",  "PHOENIX:",  "SEATTLE:",  "HOUSTON:",  "CHARLESTON:",
				"SAN FRANCISCO:", "HONOLULU:",  "LAS VEGAS:",  "SANTAFE:",  "BISMARK:",  "DALLAS:",
				"DETROIT:",  "HELENA:",  "NEW ORLEANS:",  "CAMBRIDGE:",  "WASHINGTON:",  "CHEYENNE:",
				"DODGECITY:",  "NASHVILLE:",  "NEWYORK:",  "MIAMI:"
			};

			public CityPointsBillboard2 (int profile, float scale_xy = 1.5f) : base (scale_xy)
			{
				UIFont font = Game.resource.font._19;
				UIFont normFont = Game.resource.font._13;

				Label title = new Label ();
				title.TouchResponse = false;
				title.Font = font;
				title.Text = "2/2";
				title.SetSize (
					title.Font.GetFont ().GetTextWidth (title.Text) + 10.0f * scale_xy,
					title.TextHeight +  5.0f * scale_xy
				);
				title.SetPosition (Width - title.Width - 15.0f * scale_xy, 35.0f * scale_xy);
				AddChildLast (title);

				// Starts at 12 because page 1 shows indices 0 to 11; the last label, j=1 and i=4,
				// reads index 12+5+4 = 21, the final table entry.
				int firstCity = 12, rowsPerColumn = 5;

				for (int j = 0; j < 2; j++)
					for (int i = 0; i < 5; i++) {
						Label cityName = new Label ();
						cityName.Text = cities [i + firstCity + j * rowsPerColumn];
						cityName.SetSize (70.0f * scale_xy, cityName.TextHeight + 5.0f * scale_xy);
						cityName.SetPosition (60.0f* scale_xy + 150.0f * scale_xy * j,
							55.0f * scale_xy + (cityName.Height - 5.0f * scale_xy) * i);
						cityName.Font = normFont;
						cityName.HorizontalAlignment = HorizontalAlignment.Right;

						Label cityPoints = new Label ();
						cityPoints.Text = Game.profile [profile].city_points [i + firstCity + j * rowsPerColumn].ToString ();
						cityPoints.SetSize (60.0f * scale_xy, cityName.TextHeight + 5.0f * scale_xy);
						cityPoints.SetPosition (cityName.X + cityName.Width + 10.0f * scale_xy, cityName.Y);
						cityPoints.Font = normFont;
						cityPoints.HorizontalAlignment = HorizontalAlignment.Left;
						cityPoints.VerticalAlignment = VerticalAlignment.Middle;

						cityName.TouchResponse = false;
						cityPoints.TouchResponse = false;

						AddChildLast (cityName);
						AddChildLast (cityPoints);
					}
			}

		}
		/// <summary>
		/// Horizontal strip of the three billboards, spaced one viewport width apart. A drag sets a
		/// speed, and OnUpdate decays it and pulls the strip toward the nearest billboard so that
		/// one page ends up centred.
		/// </summary>
		private class BillboardSlider : ContainerWidget
		{
			/// <summary>
			/// In page order: statistics, cities page 1, cities page 2.
			/// </summary>
			ProfileBillboard[] billboard;
			/// <summary>
			/// Set in OnUpdate to the index of the billboard nearest the centred position.
			/// </summary>
			private int index = 0;

			private float dragSpeed = 0.0f; // Фрикционная инерция
			private float dragFriction = 0.91f; // Фрикция...
			/// <summary>
			/// A drag's X distance is doubled into speed.
			/// </summary>
			private float dragMultiplier = 2.0f;
			/// <summary>
			/// The fraction of the distance to the nearest centred position that is added to the
			/// movement each frame.
			/// </summary>
			private float dragLockForce = 0.01f;
			private float scale_xy;

			public BillboardSlider (int iProfile, float scale_xy = 1.5f) : base ()
			{
				// Lets touches that land on the billboards reach this container's drag detector.
				HookChildTouchEvent = true;
				this.scale_xy = scale_xy;
				// The billboards are built at 1.5 times the slider's scale.
				billboard = new ProfileBillboard[] {
					new StatisticsBillboard (iProfile , 1.5f*scale_xy),
					new CityPointsBillboard1 (iProfile, 1.5f*scale_xy),
					new CityPointsBillboard2 (iProfile, 1.5f*scale_xy)
				};

				SetPosition (0.0f, 80.0f * scale_xy);

				ImageBox sting = new ImageBox ();
				sting.Image = new ImageAsset ("/Application/Assets/images/menu/profiles/profile_string.png", false);
				sting.SetSize (AppMain.viewport.Width * scale_xy, sting.Image.Height * scale_xy);
				sting.SetPosition (0.0f, 0.0f);
				sting.TouchResponse = false;
				AddChildLast (sting);

				var drag = new DragGestureDetector ();
				drag.Direction = DragDirection.Horizontal;
				drag.DragDetected += dragdetected;
				AddGestureDetector (drag);

				// The X that centres billboard 0 in the viewport. Each later billboard is placed
				// one viewport width further right; for example, with a 960 px viewport and 600 px
				// billboards they sit at 180, 1140 and 2100.
				float x_first_pos = AppMain.viewport.Width * 0.5f - billboard [0].Width * 0.5f;

				for (int i = 0; i < billboard.Length; ++i) {
					AddChildLast (billboard [i]);
					billboard [i].X = x_first_pos;
					x_first_pos += AppMain.viewport.Width;
				}

				// Width is the sum of the three billboard widths; height is billboard 0's height
				// less 50*scale.
				SetSize (
					billboard [0].Width + billboard [1].Width + billboard [2].Width,
					billboard [0].Height - 50.0f * scale_xy
				);
			}


			/// <summary>
			/// Replaces the speed rather than adding to it; for example, a 12 px drag step gives a
			/// speed of 24.
			/// </summary>
			private void dragdetected (object sender, DragEventArgs e)
			{
				dragSpeed = e.Distance.X * dragMultiplier;
			}

			protected override void OnUpdate (float elapsedTime)
			{
				base.OnUpdate (elapsedTime);

				float x_first_pos = AppMain.viewport.Width * 0.5f - billboard [0].Width * 0.5f;

				// Friction is applied once per frame, not per elapsed time; after 10 frames the
				// speed is about 0.39 of its start (0.91^10).
				dragSpeed *= dragFriction;

				// Moves the strip only while billboard 0 would stay left of the centred position
				// and the last billboard would stay right of it. At rest billboard 0 sits exactly
				// at that position, so only a leftward (negative) speed starts movement from
				// there.
				if (billboard [0].X + dragSpeed < x_first_pos &&  billboard [billboard.Length - 1].X + dragSpeed > x_first_pos) {

					float nearestLength = float.PositiveInfinity;
					int nearestIndex = 0;

					for (int i = 0; i < billboard.Length; ++i) {
						float xpos = ConvertLocalToScreen (new Vector2 (billboard [i].X, 0)).X;
						// nearestLength keeps its sign; it is positive when the nearest billboard
						// lies left of the centred position.
						if (FMath.Abs (x_first_pos - xpos) < FMath.Abs (nearestLength)) {
							nearestLength = x_first_pos - xpos;
							nearestIndex = i;
						}
					}

					index = nearestIndex;
					// Every billboard moves by the same amount, which keeps their spacing. With
					// speed 0 and an offset of 100 px the strip shifts 1 px toward centring that
					// frame.
					for (int i = 0; i < billboard.Length; ++i)billboard [i].X += dragSpeed + nearestLength * dragLockForce;
				}
			}
		}
		/// <summary>
		/// Bottom option bar. Pressed-state images stay hidden until touched, and a delete panel
		/// can be swapped by sliding for a confirm/cancel panel.
		/// </summary>
		private class Buttons : ContainerWidget
		{
			/// <summary>
			/// Each event is raised from OnTouchEvent on a release over the same button that was
			/// pressed.
			/// </summary>
			public event ActionEvent OnBackPressed;
			public event ActionEvent OnActivatePressed;
			public event ActionEvent OnDeletePressed;
			public event ActionEvent OnTutorialPressed;
			public event ActionEvent OnTrainProfessionsPressed;

			ImageBox _base = new ImageBox ();
			ImageBox back = new ImageBox ();
			ImageBox backIcon = new ImageBox ();
			ImageBox activate = new ImageBox ();
			ImageBox delete = new ImageBox ();
			ImageBox tutorial = new ImageBox ();
			ImageBox train = new ImageBox ();
			Label activ = new Label ();
			Label delet = new Label ();
			Label tut = new Label ();
			Label training = new Label ();

			ImageBox delBack = new ImageBox ();
			ImageBox delConfirm = new ImageBox ();
			ImageBox delCancel = new ImageBox ();
			ImageBox delConfirmBack = new ImageBox ();
			ImageBox delCancelBack = new ImageBox ();
			Label deletCancel = new Label ();
			Label deletOK = new Label ();

			Panel delOpt = new Panel ();
			Panel delConf = new Panel ();

			/// <summary>
			/// The button under the last Down touch; a release fires an action only if it matches.
			/// </summary>
			ImageBox last_pressed = null;

			/// <summary>
			/// The two slide pairs swap between the delete panel and the confirm panel.
			/// </summary>
			SlideOutEffect outDelete, outConfirm;
			SlideInEffect inDelete, inConfirm;

			float scale_xy;
			public Buttons (float scale_xy = 1.5f) 
			{
				// Both panels slide in from the left over Timings.DELETE_SLIDE and slide out over
				// the same duration.
				inDelete = new SlideInEffect (delOpt, Timings.DELETE_SLIDE, FourWayDirection.Left);
				inConfirm = new SlideInEffect (delConf, Timings.DELETE_SLIDE, FourWayDirection.Left);
				outDelete = new SlideOutEffect (delOpt, Timings.DELETE_SLIDE);
				outConfirm = new SlideOutEffect (delConf, Timings.DELETE_SLIDE);

				this.scale_xy = scale_xy;

				_base.Image = new ImageAsset ("/Application/Assets/images/menu/profiles/profile_options.png", false);
				ImageAsset icon = new ImageAsset ("/Application/Assets/images/menu/profiles/profile_icons.png", false);
				ImageAsset delIcon = new ImageAsset ("/Application/Assets/images/menu/profiles/profile_delete_option.png", false);

				// Every child has touch turned off, so touches reach this container, whose
				// OnTouchEvent hit-tests the buttons itself.
				_base.TouchResponse = false;
				backIcon.TouchResponse = false;
				back.TouchResponse = false;
				activate.TouchResponse = false;
				delete.TouchResponse = false;
				tutorial.TouchResponse = false;
				train.TouchResponse = false;
				delOpt.TouchResponse = false;
				delConf.TouchResponse = false;
				delBack.TouchResponse = false;
				delConfirm.TouchResponse = false;
				delCancel.TouchResponse = false;
				delConfirmBack.TouchResponse = false;
				delCancelBack.TouchResponse = false;

				backIcon.Image = new ImageAsset ("/Application/Assets/images/menu/profiles/profile_back_icon.png", false);
				back.Image = icon;
				activate.Image = icon;
				delete.Image = icon;
				tutorial.Image = icon;
				train.Image = icon;
				delBack.Image = delIcon;
				delConfirm.Image = delIcon;
				delCancel.Image = delIcon;
				delConfirmBack.Image = icon;
				delCancelBack.Image = icon;

				// The icon sheet is two columns by five rows. The pressed images use the right
				// column, in rows for back, activate, delete, tutorial and train.
				int width = icon.Width / 2;
				int height = icon.Height / 5;

				back.CropArea = new ImageRect (width, 0, width, height);
				activate.CropArea = new ImageRect (width, height, width, height);
				delete.CropArea = new ImageRect (width, height * 2, width, height);
				tutorial.CropArea = new ImageRect (width, height * 3, width, height);
				train.CropArea = new ImageRect (width, height * 4, width, height);
				// The confirm and cancel pressed images reuse the delete row's image.
				delConfirmBack.CropArea = delete.CropArea;
				delCancelBack.CropArea = delete.CropArea;

				_base.SetSize (_base.Image.Width * scale_xy, _base.Image.Height * scale_xy);
				// The container spans the viewport width and is 100 px taller than the base image.
				SetSize (AppMain.viewport.Width, _base.Height + 100.0f);

				delBack.SetSize (delBack.Image.Width*scale_xy, delBack.Image.Height*scale_xy);
				delConfirm.SetSize (delConfirm.Image.Width*scale_xy, delConfirm.Image.Height*scale_xy);
				delCancel.SetSize (delCancel.Image.Width*scale_xy, delCancel.Image.Height*scale_xy);

				backIcon.SetSize (backIcon.Image.Width * scale_xy, backIcon.Image.Height * scale_xy);
				back.SetSize (width*scale_xy, height*scale_xy);
				activate.SetSize (width*scale_xy, height*scale_xy);
				delete.SetSize (width*scale_xy, height*scale_xy);
				tutorial.SetSize (width*scale_xy, height*scale_xy);
				train.SetSize (width*scale_xy, height*scale_xy);

				delOpt.SetSize (delBack.Width, delBack.Height);
				delConf.SetSize (delBack.Width, _base.Height);
				delConfirmBack.SetSize (delete.Width, delete.Height);
				delCancelBack.SetSize (delete.Width, delete.Height);

				// The base is bottom-aligned and centred in the container, and the container is
				// bottom-aligned in the viewport.
				_base.SetPosition (this.Width / 2.0f - _base.Width / 2.0f,this.Height - _base.Height);
				this.SetPosition (0.0f, AppMain.viewport.Height - this.Height);

				back.SetPosition (_base.X - 9.0f * scale_xy, _base.Y + 13.0f * scale_xy);
				backIcon.SetPosition(back.X + back.Width / 2.0f - backIcon.Width / 2.0f, back.Y + back.Height / 2.0f - backIcon.Height / 2.0f);
				activate.SetPosition (_base.X + 75.0f * scale_xy, _base.Y + 0.0f*scale_xy);
				// This position is relative to delOpt, the panel delete is added to.
				delete.SetPosition (8.0f * scale_xy, 4.0f * scale_xy);
				tutorial.SetPosition (_base.X + 262.0f * scale_xy, _base.Y + 1.0f * scale_xy);
				train.SetPosition (_base.X + 371.0f * scale_xy, _base.Y + 13.0f * scale_xy);

				delOpt.SetPosition (_base.X + _base.Width / 2.0f - delOpt.Width + 20.0f * scale_xy, _base.Y + _base.Height - delOpt.Height);
				// The confirm panel sits two-thirds of a confirm image height above the delete
				// panel, and cancel sits that far below confirm, so the two images overlap by a
				// third.
				delConf.SetPosition (delOpt.X, delOpt.Y - delConfirm.Height / 3.0f * 2.0f);
				delConfirm.SetPosition (0.0f, 0.0f);
				delCancel.SetPosition (0.0f, delConfirm.Height / 3.0f * 2.0f);
				delConfirmBack.SetPosition (delConfirm.X + 8.0f * scale_xy, delConfirm.Y + 4.0f * scale_xy);
				delCancelBack.SetPosition (delCancel.X + 8.0f * scale_xy, delCancel.Y + 4.0f * scale_xy);

				// Pressed images start hidden; OnTouchEvent shows one on Down and hides them all
				// on Up.
				back.Visible = false;
				activate.Visible = false;
				delete.Visible = false;
				tutorial.Visible = false;
				train.Visible = false;
				delConfirmBack.Visible = false;
				delCancelBack.Visible = false;

				// The delete panel starts shown and the confirm panel hidden. The touch logic
				// checks these flags so that only the visible panel's buttons respond.
				delOpt.Visible = true;
				delConf.Visible = false;

				// Runs after the buttons are placed, because each label is centred on its button's
				// final position.
				SetLabels ();

				delOpt.AddChildLast (delBack);
				delOpt.AddChildLast (delete);
				delOpt.AddChildLast (delet);
				delConf.AddChildLast (delConfirm);
				delConf.AddChildLast (delCancel);
				delConf.AddChildLast (delConfirmBack);
				delConf.AddChildLast (delCancelBack);
				delConf.AddChildLast (deletCancel);
				delConf.AddChildLast (deletOK);
				AddChildLast (_base);
				AddChildLast (back);
				AddChildLast (activate);
				AddChildLast (tutorial);
				AddChildLast (train);
				AddChildLast (backIcon);
				AddChildLast (delOpt);
				AddChildLast (delConf);
				AddChildLast (activ);
				AddChildLast (training);
				AddChildLast (tut);
			}

			private void SetLabels ()
			{
				UIFont font = Game.resource.font._15;
				deletCancel.TouchResponse = false;
				deletOK.TouchResponse = false;
				activ.TouchResponse = false;
				delet.TouchResponse = false;
				training.TouchResponse = false;
				tut.TouchResponse = false;

				activ.Font = font;
				delet.Font = font;
				training.Font = font;
				tut.Font = font;
				deletCancel.Font = font;
				deletOK.Font = font;

				training.HorizontalAlignment = HorizontalAlignment.Center;
				training.VerticalAlignment = VerticalAlignment.Middle;
				training.LineBreak = LineBreak.Word;

				delet.HorizontalAlignment = HorizontalAlignment.Center;
				deletCancel.HorizontalAlignment = HorizontalAlignment.Center;
				deletOK.HorizontalAlignment = HorizontalAlignment.Center;
				activ.HorizontalAlignment = HorizontalAlignment.Center;
				tut.HorizontalAlignment = HorizontalAlignment.Center;

				// One orange colour is shared by every label.
				activ.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor (1.0f, 0.5f, 0.0f, 1.0f);
				delet.TextColor = activ.TextColor;
				training.TextColor = activ.TextColor;
				tut.TextColor = activ.TextColor;
				deletCancel.TextColor = activ.TextColor;
				deletOK.TextColor = activ.TextColor;

				// The rotations are in radians; -0.1 is about -5.7 degrees.
				activ.Transform3D = Matrix4.RotationZ(-0.1f);
				delet.Transform3D = Matrix4.RotationZ (-0.0f);
				training.Transform3D = Matrix4.RotationZ (-0.1f);
				tut.Transform3D = Matrix4.RotationZ (0.13f);
				deletCancel.Transform3D = delet.Transform3D;
				deletOK.Transform3D = delet.Transform3D;

				activ.Text = Game.localization.GetValue ("ACTIVATE");
				delet.Text = Game.localization.GetValue ("DELETE");
				training.Text = Game.localization.GetValue ("TRAIN") + " " + Game.localization.GetValue ("PROFESSIONS");
				tut.Text = Game.localization.GetValue ("TUTORIAL");
				deletCancel.Text = Game.localization.GetValue ("CANCEL");
				deletOK.Text = Game.localization.GetValue ("CONFIRM");

				activ.SetSize (90.0f*scale_xy, activ.TextHeight + 5.0f*scale_xy);
				delet.SetSize (90.0f*scale_xy, delet.TextHeight + 5.0f*scale_xy);
				// Two text lines tall with word wrapping, so "TRAIN" and "PROFESSIONS" can break
				// onto separate lines.
				training.SetSize (90.0f*scale_xy, training.TextHeight*2.0f + 5.0f*scale_xy);
				tut.SetSize (90.0f*scale_xy, tut.TextHeight + 5.0f*scale_xy);
				deletCancel.SetSize (90.0f*scale_xy, deletCancel.TextHeight + 5.0f*scale_xy);
				deletOK.SetSize (90.0f*scale_xy, deletOK.TextHeight + 5.0f*scale_xy);

				activ.SetPosition (activate.X + activate.Width / 2.0f - activ.Width / 2.0f, activate.Y + activate.Height / 2.0f - activ.Height / 2.0f + 5.0f*scale_xy);
				// Relative to delOpt, because delet is that panel's child.
				delet.SetPosition (delOpt.Width / 2.0f - delet.Width / 2.0f + 10.0f*scale_xy, 18.0f*scale_xy);
				training.SetPosition (train.X + train.Width / 2.0f - training.Width / 2.0f, train.Y + train.Height / 2.0f - training.Height / 2.0f + 5.0f*scale_xy);
				tut.SetPosition (tutorial.X + tutorial.Width / 2.0f - tut.Width / 2.0f + 3.0f*scale_xy, tutorial.Y + tutorial.Height / 2.0f - tut.Height / 2.0f - 5.0f*scale_xy);
				deletCancel.SetPosition (delCancelBack.X + delCancelBack.Width / 2.0f - deletCancel.Width / 2.0f, delCancelBack.Y + delCancelBack.Height / 2.0f - deletCancel.Height / 2.0f);
				deletOK.SetPosition (delConfirmBack.X + delConfirmBack.Width / 2.0f - deletOK.Width / 2.0f, delConfirmBack.Y + delConfirmBack.Height / 2.0f - deletOK.Height / 2.0f);
			}

			/// <summary>
			/// Starts both effects together, so the delete panel slides out while the confirm panel
			/// slides in.
			/// </summary>
			private void OutDeleteInConfirm() {
				outDelete.Start ();
				inConfirm.Start ();
			}
			/// <summary>
			/// The reverse swap, used by cancel.
			/// </summary>
			private void OutConfirmInDelete() {
				outConfirm.Start ();
				inDelete.Start ();
			}

			/// <summary>
			/// A Down touch records the button under the finger and shows its pressed image. An Up
			/// touch hides every pressed image and acts only if the release is over the recorded
			/// button. Delete needs delOpt visible, and confirm and cancel need delConf visible.
			/// Other touch types are skipped.
			/// </summary>
			protected override void OnTouchEvent (TouchEventCollection touchEvents)
			{
				base.OnTouchEvent (touchEvents);

				foreach (TouchEvent touch in touchEvents) {


					// HitTest is given screen coordinates here, so the local touch position is
					// converted first.
					var pos = ConvertLocalToScreen (touch.LocalPosition);

					if (touch.Type == TouchEventType.Down) {
						// Cleared first, so a press on empty space leaves nothing to fire on
						// release.
						last_pressed = null;
						if (back.HitTest (pos)) {back.Visible = true; last_pressed = back;}
						else if (activate.HitTest (pos)) {activate.Visible = true; last_pressed = activate;}
						else if (delete.HitTest (pos) &&  delOpt.Visible == true) {delete.Visible = true;last_pressed = delete;}
						else if (tutorial.HitTest (pos)) {tutorial.Visible = true;last_pressed = tutorial;}
						else if (train.HitTest (pos)) {train.Visible = true; last_pressed = train;}
						else if (delConfirmBack.HitTest (pos) &&  delConf.Visible == true) {delConfirmBack.Visible = true; last_pressed = delConfirmBack;}
						else if (delCancelBack.HitTest (pos) && delConf.Visible == true) {delCancelBack.Visible = true; last_pressed = delCancelBack;}
					} else if (touch.Type == TouchEventType.Up) {

						// Hidden before the hit tests, so no pressed image stays up after a
						// release anywhere.
						back.Visible = false;
						activate.Visible = false;
						delete.Visible = false;
						tutorial.Visible = false;
						train.Visible = false;
						delConfirmBack.Visible = false;
						delCancelBack.Visible = false;

						// Delete only swaps to the confirm panel and plays a click;
						// OnDeletePressed is raised only from confirm, and cancel slides the
						// delete panel back.
						if (back.HitTest (pos) && last_pressed == back) {if (OnBackPressed != null) OnBackPressed ();}
						else if (activate.HitTest (pos) && last_pressed == activate) {if (OnActivatePressed != null) OnActivatePressed ();}
						else if (delete.HitTest (pos) && last_pressed == delete &&  delOpt.Visible == true) {OutDeleteInConfirm (); Music.PlaySound (Music.SFXSong.Click);}
						else if (tutorial.HitTest (pos) && last_pressed == tutorial) {if (OnTutorialPressed != null) OnTutorialPressed ();}
						else if (train.HitTest (pos) && last_pressed == train) {if (OnTrainProfessionsPressed != null) OnTrainProfessionsPressed ();}

						//Confirmando Acciones
						else if (delConfirmBack.HitTest (pos) && last_pressed == delConfirmBack && delConf.Visible == true) {if (OnDeletePressed != null) OnDeletePressed ();}
						else if (delCancelBack.HitTest (pos) && last_pressed == delCancelBack && delConf.Visible == true) {OutConfirmInDelete (); Music.PlaySound (Music.SFXSong.ButtonNo1);}
					}
					else
						continue;
				}
			}
		}

		/// <summary>
		/// The profile that was active when the scene opened. Every exit except Activate restores
		/// it.
		/// </summary>
		private int current_active_profile = 0; 
		/// <summary>
		/// Static, so it keeps the last viewed profile across scene instances for the -1 case.
		/// </summary>
		private static int last_profile = 0;

		/// <summary>
		/// An iProfile of -1 reopens the last viewed profile; any other value is remembered for
		/// next time.
		/// </summary>
		public ProfileScene (int iProfile = -1) : base ("Unnamed Scene")
		{
			buttons = new Buttons (1.5f * AppMain.SCALE_MULTIPLIER);
			AnimatedBackground background = new AnimatedBackground (this);

			if (iProfile == -1)
				iProfile = last_profile;
			else last_profile = iProfile;

			current_active_profile = Game.active_profile;
			// Points the active profile at the viewed one so that the name button's rename writes
			// into it.
			Game.active_profile = iProfile;
			profile = new ProfileButton (iProfile, 1.5f * AppMain.SCALE_MULTIPLIER);
			// The slider is built at 1.0 times the multiplier; its billboards scale themselves by
			// a further 1.5.
			slider = new BillboardSlider (iProfile, 1.0f * AppMain.SCALE_MULTIPLIER);


			// Each handler returns early while exiting is set, so a second press doesn't start
			// another scene change.
			buttons.OnBackPressed += delegate {
				if( exiting)return;
				// Restores the previously active profile before saving, so viewing a profile
				// doesn't switch to it.
				Game.active_profile = current_active_profile;
				Game.Save ();
				ChangeScene (delegate {
					return new PSPTitleScene ();
				}, true);
				Music.PlaySound (Music.SFXSong.Click);
			};
			buttons.OnActivatePressed += delegate {
				if( exiting)return;
				// Keeps the viewed profile active and saves it, which is what makes it the current
				// profile.
				Game.active_profile = iProfile;
				Game.Save ();
				ChangeScene (delegate {
					return new PSPTitleScene ();
				}, true);
				Music.PlaySound (Music.SFXSong.ButtonYes3);
			};
			buttons.OnDeletePressed += delegate {
				if( exiting)return;
				// Reset clears the viewed profile's battle save and saves it; the previous profile
				// is then restored and saved, as on Back.
				Game.profile [iProfile].Reset ();
				Game.active_profile = current_active_profile;
				Game.Save ();
				ChangeScene (delegate {
					return new PSPTitleScene ();
				}, true);
				Music.PlaySound (Music.SFXSong.ButtonYes1);
			};
			buttons.OnTutorialPressed += delegate {
				if( exiting)return;
				Game.active_profile = current_active_profile;
				Game.Save ();
				ChangeScene (delegate {
					return new TutorialScene ();
				}, true);
				Music.PlaySound (Music.SFXSong.Click);
			};
			buttons.OnTrainProfessionsPressed += delegate {
				if( exiting)return;
				Game.active_profile = current_active_profile;
				Game.Save ();	
				ChangeScene (delegate {
					return new TrainProfessionsScene ();
				}, true);
				Music.PlaySound (Music.SFXSong.Click);
			};

			// The children are added only after the events are wired, in the order background,
			// name button, slider, bar.
			AddUIChild (background);
			AddUIChild (profile);
			AddUIChild (slider);
			AddUIChild (buttons);
		}
	}
}
