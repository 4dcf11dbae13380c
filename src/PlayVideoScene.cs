using System;
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.UI;


namespace MELTAZO
{
	/// <summary>
	/// Plays the intro by swapping one full-screen ImageBox through the image files in the frames
	/// folder, in name order. A tap or the last frame moves on to
	/// NewGameTutorial.
	/// </summary>
	public class PlayVideoScene : MenuBase
	{
		/// <summary>
		/// One frame every 1/17 s, about 0.0588 s.
		/// </summary>
		private const float FrameTime = 1 / 17f; // 17 FPS
		private const Int32 StreamFrames = 20;
		// Path where the animation data is stored
		private const String animation_pathName = "/Application/Assets/images/menu/intro/Frames/";
		
		private Int32 nextFile = 0;
		private String[] files;

		ImageBox vid = new ImageBox ();
		float elapsed = 0f;


		public PlayVideoScene () : base("Unnamed Scene")
		{
			//Apagamos por completo el gestor de animaciones entre pantallas
			DisableFadeAnimation();

			//Cargamos todos los ficheros
			files = Directory.GetFiles (animation_pathName);
			Array.Sort (files, StringComparer.Ordinal);

			//Cargamos el tamaño de la ventana
			vid.SetSize (AppMain.viewport.Width,AppMain.viewport.Height);

			//Cargamos el gestor del touch panel
			vid.TouchEventReceived += delegate(object sender, TouchEventArgs e) {

				// Only the first touch in the collection is checked, so any finger lifting skips
				// the intro.
				if(e.TouchEvents[0].Type == TouchEventType.Up)
					this.SkipVideo();
			};

			// The first frame is decoded here so something is on screen before the first Update.
			// nextFile then points at the second file.
			Image image = new Image(files[nextFile++]);
			image.Decode();
			vid.Image = new ImageAsset(image);
			image.Dispose();

			this.AddUIChild( vid );
		}

		/// <summary>
		/// Salta a la siguiente escena sin esperar al final del video
		/// </summary>
		private void SkipVideo()
		{

			// The tap and the end of the frames can both request a scene change. This guard keeps
			// only the first one.
			if(exiting)
				return;

			//La musica se para
			Music.PlayTheme(Music.ThemeSong.None);

			//Cambiamos la escena y pasamos al tutorial del juego
			ChangeScene( () => { return new NewGameTutorial();}, true);
		}
		
		private bool ReadFrame()
		{

			if( nextFile == files.Length)
			{
				return false;
			}

			Image image = new Image(files[nextFile++]);
			image.Decode();
			ImageAsset imageA = new ImageAsset(image);
			image.Dispose();

			// The previous frame is disposed and unloaded before it is replaced, so only one
			// decoded frame is held at a time.
			vid.Image.Dispose();
			vid.Image.UnloadFromCache();
			vid.Image = imageA;

			// A collection is forced after every frame so decoded images are freed promptly
			// instead of piling up.
			GC.Collect();

			return true;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
		}
		
		public override void OnExit()
		{
			base.OnExit();
			// Releases whichever frame was showing when the scene is left.
			if(vid.Image == null)
				return;
			vid.Image.Dispose ();
			vid.Image.UnloadFromCache ();
		}
		
		public override void Update (float dt)
		{
			base.Update(dt);
			elapsed+=dt;
			
			if(elapsed >= FrameTime)
			{
				if(!this.ReadFrame() && !exiting)
				{
					ChangeScene(() => { return new NewGameTutorial();}, true);
				}
				// The timer is reset to zero rather than reduced by FrameTime, so leftover time is
				// dropped and a slow frame step never makes frames catch up.
				elapsed = 0f;
			}
		}


	}
}
