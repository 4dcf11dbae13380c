/*
 * Builds a full-screen layered menu background as a single widget. The constructor loads every
 * frame image through the given menu container, then adds three children in a fixed order: a
 * 14-frame background animation stretched to the viewport, a static title overlay of the same
 * size, and a smaller 9-frame rope animation. The order of the AddChildLast calls sets how the
 * layers stack.
 */
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace MELTAZO
{
	public class AnimatedBackground:Widget
	{

		/// <summary>  
		/// Constructor of the animated menu background  
		/// </summary>   
		public AnimatedBackground(MenuBase container):base()
		{
			//Load background animation

			ImageAsset[] animation_images = new ImageAsset[]{
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_0.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_1.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_2.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_3.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_4.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_5.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_6.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_7.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_8.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_9.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_10.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_11.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_12.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/background/animacion_fondo_13.png")
			};
			//Load rope animation
			ImageAsset[] animation_images_rope = new ImageAsset[]{
				container.LoadImage("/Application/Assets/images/psp/animations/rope/animacion_cuerda_0.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/rope/animacion_cuerda_1.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/rope/animacion_cuerda_2.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/rope/animacion_cuerda_3.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/rope/animacion_cuerda_4.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/rope/animacion_cuerda_5.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/rope/animacion_cuerda_6.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/rope/animacion_cuerda_7.png"),
				container.LoadImage("/Application/Assets/images/psp/animations/rope/animacion_cuerda_8.png")
			};

			// This single image sits between the two animations as a static overlay.
			ImageAsset title_sl = container.LoadImage("/Application/Assets/images/psp/title_secondarylayer.png");

			ImageAnimation animation_layer = new ImageAnimation();
			// The 14 background frames share 700 while the 9 rope frames get 1000, so the
			// background frames advance faster than the rope's.
			animation_layer.AnimTime = 700;
			animation_layer.Frames = animation_images;
			// Sizing to AppMain.viewport stretches each frame to the whole screen, whatever the
			// source image size.
			animation_layer.SetSize(AppMain.viewport.Width, AppMain.viewport.Height);
			animation_layer.SetPosition(0,0);
			AddChildLast(animation_layer);

			
			// This overlay matches the viewport size and origin, so it lines up exactly over the
			// background animation.
			ImageBox title_animation_layer = new ImageBox();
			title_animation_layer.Image = title_sl;
			title_animation_layer.SetSize(AppMain.viewport.Width, AppMain.viewport.Height);
			title_animation_layer.SetPosition(0,0);
			AddChildLast(title_animation_layer);
			
			ImageAnimation rope_animation_layer = new ImageAnimation();
			rope_animation_layer.AnimTime = 1000;
			rope_animation_layer.Frames = animation_images_rope;
			
			// The rope is scaled from frame 0 only, so a 100x200 frame gives a 150x300 widget.
			// This needs the array to be non-empty.
			rope_animation_layer.SetSize(animation_images_rope[0].Width*1.5f, animation_images_rope[0].Height*1.5f);
			// The offset is a fixed pixel value and is not scaled with the viewport.
			rope_animation_layer.SetPosition(150,0);
			AddChildLast(rope_animation_layer);


	
		}
	}
}
