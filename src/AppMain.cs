/*
 * Declares the game's shared animation durations, which the comments give in milliseconds, plus
 * global debug and override flags, and the program entry point. Main initializes the GameEngine2D
 * Director with fixed sprite and draw-helper capacities on one shared GraphicsContext, and
 * initializes the UI system on the same context. It then reads the viewport to derive a scale
 * multiplier and starts the engine with a boot scene.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base; 

namespace MELTAZO
{
	public class Timings {

		public Timings() {
		}

		public static float CONSTRUCT_MENU_ANIMATION = 200.0f;
		public static float SCENE_FADE_OUT = 1000.0f;
		public static float SCENE_FADE_IN = 1000.0f;
		public static float UI_SLIDE_IN = 1000.0f;
		/// <summary>
		/// Half a second: 1000 / 2 = 500.
		/// </summary>
		public static float BILLBOARD_SLIDE = 1000.0f / 2;

		public static float AVATAR_SLIDE = 1000.0f;
		public static float SLIDE_CITY_INFO = 1000.0f;

		public static float DELETE_SLIDE = 500.0f;

		/// <summary>
		/// A quarter second: 1000 / 4 = 250.
		/// </summary>
		public static float PROFESSION_ZOOM = 1000f / 4.0f;
		public static float PROFESSION_UNDO_ZOOM_DELAY = 750.0f; // after this delay, start animation to un-zoom
		
		/* Regular animations */
		public static float ANIMATION = 600.0f; // 600ms
		/// <summary>
		/// Static initializers run in textual order, so ANIMATION must stay declared above this
		/// line. Here 600 * 2 = 1200; if the order were swapped, this would read ANIMATION as 0.
		/// </summary>
		public static float DEATH_ANIMATION = ANIMATION * 2.0f; // y kind of slow motion effect

		/* Whale animations */
		public static float WHALE_ANIMATION = 4.0f * 1000.0f; // the whale jumps inside and outside
		public static float WHALE_STOP_TIME = 4000.0f;

		/* Train animations */
		public static float TRAIN_ANIMATION = 30*1000.0f; // the train makes way around
		public static float TRAIN_STOP_TIME = 4000.0f;

		/* Animation2 */
		public static float ANIMATION2_TIME = 500.0f; // 500ms for weirder animations, like the ball and signs

		/* Rotation ball */
		public static float ROTATION_BALL_TIME = 1500.0f;
		/// <summary>
		/// This is the period between spins: 5 * 4 * 1000 = 20000. ROTATION_BALL_TIME gives the
		/// 1500 length of each spin.
		/// </summary>
		public static float ROTATION_BALL_ANIM_TIME = 5*4.0f * 1000.0f; // every 20 seconds rotate for 1.5 sec

		public static float BACKGROUND_ANIMATION = 400.0f * 1000.0f;
		public static float BACKGROUND_SWITCH_DAY_NIGHT = 1000.0f;
		/// <summary>
		/// 1000 * 60 = 60000.
		/// </summary>
		public static float BACKGROUND_DAY_NIGHT_DURATION = 1000.0f * 60; // One minute per day night alternation

		public static float DEATH_SMOKE_BUILDING_ANIMATION = 1500.0f;

		public static float END_GAME_DELAY = 2000.0f;

		public static float CLOSE_OPERA_SCENE = 700.0f;

		public static float PROFESSION_ACTIVATION_TIME = 3000.0f;
		public static float PROFESSION_EFFECT_ANIMATION_TIME = 500.0f;
		/// <summary>
		/// 1000 * 6 = 6000, six times PROFESSION_EFFECT_ANIMATION_TIME.
		/// </summary>
		public static float PROFESSION_EFFECT_TOTAL_TIME = 1000f * 6;

		public static float BILLBOARD_HINT_LIFETIME = 3000f;
		public static float SHOW_BACKGROUND_HINTS = 15000.0f;

		public static float CLOSE_GAME_ANIMATION_DELAY = 3000.0f;
	}

	public class AppMain
	{
		public static float		SCALE_MULTIPLIER = 1.0f;
		public static string menu_folder = "/Application/Assets/images/menu/";

		public static bool FORCE_SURVIVAL_TYPE = false;
		public static int ALL_PROFESSIONS = 0;
		public static bool HIDE_CITIES = false;
		public static bool FORCE_ALL_CITIES = false;
		public static Game.CityType ALL_CITIES_TYPE = Game.CityType.Won;

		public static bool DEBUG_TRACE = false;
		public static bool DEBUG_DRAW = false;

        public static bool FORCE_LANGUAGE = false;
        public static Game.Language forced_lang = Game.Language.Japanese;

		private static bool manual_loop = false;
		private static uint sprites_capacity = 500;
		private static uint draw_helpers_capacity = 400;
        public static GraphicsContext glCtx = new GraphicsContext();

        public static Sce.PlayStation.Core.Imaging.ImageRect viewport;

		private static Scene	mainScene;

		public static void Main (string[] args)
		{
			/* Configure the Director */
			Director.Initialize(sprites_capacity, draw_helpers_capacity, AppMain.glCtx);

			// Initialize UISystem
			Sce.PlayStation.HighLevel.UI.UISystem.Initialize(AppMain.glCtx);

			AppMain.viewport = AppMain.glCtx.GetViewport();
            // Scales against a 960-pixel-wide layout: a 960-wide viewport gives 1.0 and a 480-wide
            // one gives 0.5.
            AppMain.SCALE_MULTIPLIER = AppMain.viewport.Width / 960.0f;

			/* Create and set the starting scene */
			mainScene = new BootScene();

			/* Start loop */
			Director.Instance.RunWithScene(mainScene, AppMain.manual_loop);
		}
	}
}
