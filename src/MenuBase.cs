/*
 * Scene base class that shows a UI scene, keeps one decoded ImageAsset per image path, and fades
 * between scenes. OnEnter installs the UI scene, schedules updates and starts the fade-in. Update
 * then polls touch each frame and feeds it to UISystem. ChangeScene stores a constructor for the
 * next scene and starts the fade-out, and when that fade stops, _ChangeScene builds the next scene
 * and hands it to Director. Cleanup disposes the cached images only if the last ChangeScene asked
 * for it.
 */
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace MELTAZO
{
	public class MenuBase : Sce.PlayStation.HighLevel.GameEngine2D.Scene
	{
		private string SceneName;
		/// <summary>
		/// Filled by LoadImage and emptied by Cleanup, but only when delete_resources is set.
		/// </summary>
		Dictionary<string, ImageAsset> Images = new Dictionary<string, ImageAsset>();
		private Func<MenuBase> nextScene;
		protected bool delete_resources = false;
		protected Sce.PlayStation.HighLevel.UI.Scene ui = new Sce.PlayStation.HighLevel.UI.Scene();
		/// <summary>
		/// Static, so it holds the latest touch poll from whichever scene is updating.
		/// </summary>
		public static List<TouchData> touches;
		protected bool exiting { get { return _exiting; } set { _exiting = value; } }
		protected bool _exiting = false;
		FadeInEffect fadeIn;
		FadeOutEffect fadeOut;
		bool disabledTransition = false;

        protected void DisableFadeAnimation() {
            disabledTransition = true;
        }
		public MenuBase(string SceneName = "Unnamed Scene") : base()
		{
			this.SceneName = SceneName;
			fadeIn = new FadeInEffect(ui.RootWidget, Timings.SCENE_FADE_IN);
			fadeOut = new FadeOutEffect(ui.RootWidget, Timings.SCENE_FADE_OUT);
			fadeIn.EffectStopped += AfterFadeInEffects;
			// The end of the fade-out is what actually swaps scenes.
			fadeOut.EffectStopped += _ChangeScene;
		}
		public ImageAsset LoadImage(string imagePath)
		{
			// A path that is already loaded returns the same cached asset, so every caller of that
			// path shares one object.
			if (Images.ContainsKey(imagePath)) return Images[imagePath];
			else {
				Image image = new Image(imagePath);
				image.Decode();
				ImageAsset imagen = new ImageAsset(image);
				// The asset has been built from the decoded Image, so the Image itself is no
				// longer needed.
				image.Dispose();
	            Images.Add(imagePath, imagen);
	            return imagen;
			}

		}
		public override void OnEnter()
		{
			base.OnEnter();
			UISystem.SetScene(ui);
			ScheduleUpdate();
			// With the fade disabled, the fade-in does not start here, so AfterFadeInEffects is
			// not triggered from this point.
			if (!disabledTransition) fadeIn.Start();
		}
		public override void OnExit() 
		{
			base.OnExit();
			UnscheduleUpdate();
			// Clears the guard so ChangeScene works again if this instance is entered again.
			_exiting = false;
		}
		public override void Cleanup()
        {
            base.Cleanup();
            if (delete_resources) {
                foreach (var im in Images) {
                    im.Value.Dispose();
                    im.Value.UnloadFromCache();
                }
                Console.WriteLine("Dispose Scene['{0}']: {1}",SceneName, Images.Count);
                Images.Clear();
            }
        }
        public override void Update (float dt)
		{
			base.Update (dt);
            // Polls touch device 0 once per frame.
            touches = Touch.GetData(0);
            if (touches != null) UISystem.Update(touches);
		}
		
		public override void Draw ()
		{
			base.Draw ();
			UISystem.Render ();
		}
		
		public static Vector2 NormalizedToScreen (Vector2 coord)
		{
			// Maps the range -0.5..0.5 to pixels with Y flipped, so (-0.5, 0.5) maps to (0, 0) and
			// (0.5, -0.5) maps to (Width, Height).
			return new Vector2 ((coord.X + 0.5f) * AppMain.viewport.Width, (1.0f - (coord.Y + 0.5f)) * AppMain.viewport.Height);
		}

		protected void AddUIChild (Widget widget)
		{
			ui.RootWidget.AddChildLast (widget);
		}
		protected void RemoveUIChild (Widget widget)
		{
			ui.RootWidget.RemoveChild (widget);
		}

		protected virtual void AfterFadeInEffects(object sender, EventArgs e) {
		}
		protected virtual void ChangeScene(Func<MenuBase> scene_constructor, bool delete_resources = true) {
			// Ignores further calls while a transition is already under way.
			if (exiting) return;
			_exiting = true;
			this.delete_resources = delete_resources;
			nextScene = scene_constructor;
			if (!disabledTransition)
				fadeOut.Start();
			else _ChangeScene(null, null);
		}
		void _ChangeScene(object sender, EventArgs e) {
			if (nextScene == null) Console.WriteLine("Error: 'nextScene' not set");
			// The next scene's constructor runs only here, after the fade-out has finished.
			Director.Instance.ReplaceScene (nextScene());
			nextScene = null;
			System.GC.Collect();
		}
	}

}
