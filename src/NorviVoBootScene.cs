/*
 * Second boot screen. It fills the viewport with a white panel and centres a logo drawn at 1.5
 * times its image size, also scaled by SCALE_MULTIPLIER. One delay after the fade-in completes, it
 * changes to PSPTitleScene.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;

using Sce.PlayStation.Core.Audio;

namespace MELTAZO
{
	public class NorviVoBootScene : MenuBase
	{
		ImageBox img = new ImageBox();
		
		public NorviVoBootScene () : base("Unnamed Scene")
		{
			Panel background = new Panel();
			background.SetSize(AppMain.viewport.Width,AppMain.viewport.Height);
			background.SetPosition(0, 0);
			background.BackgroundColor = new UIColor(1f, 1f, 1f, 1f);
			AddUIChild(background);
			
			img.Image = LoadImage("/Application/Assets/images/menu/credits/logo_norvivo.png");
			// Example: a 200-wide image with a multiplier of 1 becomes 300 wide. It is then placed
			// at half the viewport width minus 150.
			img.SetSize(img.Image.Width*1.5f*AppMain.SCALE_MULTIPLIER, img.Image.Height*1.5f*AppMain.SCALE_MULTIPLIER);
			img.SetPosition(AppMain.viewport.Width*0.5f-img.Width*0.5f, AppMain.viewport.Height*0.5f-img.Height*0.5f);
			AddUIChild(img);
		}

		protected override void AfterFadeInEffects (object sender, EventArgs e)
		{
			base.AfterFadeInEffects (sender, e);

			// The timer starts only after the fade-in handler runs. The logo therefore stays
			// visible for the full delay of 1000 before the next scene is built.
			DelayedExecutor.CreateAndStart(1000, () =>{
				ChangeScene(()=>{
					return new PSPTitleScene();
				} , true);
			});

		}
		
	}
}
