/*
 * First boot screen. It shows a full-screen background with a centred logo. When the fade-in ends,
 * it calls Game.Load, waits 3000 and then changes to NorviVoBootScene.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class BootScene : MenuBase
	{
		ImageBox imb = new ImageBox();
		ImageBox norvevel = new ImageBox();

		public BootScene () : base("BootScene")
		{
			imb.Image = LoadImage("/Application/Assets/images/menu/credits/credits_background.png");
			imb.ImageScaleType = ImageScaleType.AspectOutside;
			imb.SetSize(AppMain.viewport.Width, AppMain.viewport.Height);
			AddUIChild(imb);

			norvevel.Image = LoadImage("/Application/Assets/images/menu/credits/norvevel_logo_black_512.png");
			norvevel.SetSize(norvevel.Image.Width*AppMain.SCALE_MULTIPLIER, norvevel.Image.Height*AppMain.SCALE_MULTIPLIER);
			// Centres the logo by subtracting half its size from the viewport centre. SetSize must
			// run first so that Width and Height already include SCALE_MULTIPLIER.
			norvevel.SetPosition(AppMain.viewport.Width*0.5f-norvevel.Width*0.5f, AppMain.viewport.Height*0.5f-norvevel.Height*0.5f);
			AddUIChild(norvevel);
		}

		protected override void AfterFadeInEffects (object sender, EventArgs e)
		{
			base.AfterFadeInEffects (sender, e);

			Game.Load();

			// Game.Load runs first, at the end of the fade-in. The scene change is scheduled after
			// it, so the logo stays up for the whole delay.
			DelayedExecutor.CreateAndStart(3000, () =>{
				ChangeScene(()=>{
					return new NorviVoBootScene();
				} , true);
			});
		}
		
	}
}
