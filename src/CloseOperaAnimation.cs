/*
 * Plays a curtain-closing animation as a full-screen sprite that steps through six frames of a 2×3
 * sprite sheet. The constructor loads the sheet, sizes the single sprite unit to the viewport and
 * shows the top-left frame. OnUpdate then advances time while the game is unpaused, moves the UV
 * window to the current frame, and raises AnimationStopped when the duration is reached.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;



namespace MELTAZO
{
    public class CloseOperaAnimation :
        Widget
    {
        public event ActionEvent AnimationStopped;

        UISprite curtain = new UISprite(1);

        private float TotalElapsedTime = 0;
        private float AnimationTime = Timings.CLOSE_OPERA_SCENE;

        private int FrameCount = 6;

        private int HFrames = 2;
        private int VFrames = 3;
        private float hStep = 0.5f;
        /// <summary>
        /// Each frame covers half the texture width and a third of its height, so UVs step in these
        /// amounts.
        /// </summary>
        private float vStep = 1f / 3f;

        public CloseOperaAnimation(MenuBase container)
        {

            curtain.Image = container.LoadImage("/Application/Assets/images/menu/common/curtain_close.png");
            curtain.ShaderType = ShaderType.Texture;
            curtain.SetPosition(0, 0);



            UISpriteUnit unit = curtain.GetUnit(0);
            unit.SetSize(AppMain.viewport.Width, AppMain.viewport.Height);
            unit.SetPosition(0, 0);
            unit.U1 = 0f;
            unit.V1 = 0f;
            unit.U2 = hStep;
            unit.V2 = vStep;

            this.RootUIElement.AddChildLast(curtain);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (!Game.options.paused && TotalElapsedTime < AnimationTime)
            {
                TotalElapsedTime += elapsedTime;
                if (TotalElapsedTime >= AnimationTime)
                {
                    // Clamping makes the outer condition false from now on, so the event fires
                    // only once and later updates leave the last frame in place.
                    TotalElapsedTime = AnimationTime;
                    if (AnimationStopped != null)
                        AnimationStopped();
                }

                // Example: at half of AnimationTime, frame = 3, giving xFrame 1, yFrame 1 and UVs
                // (0.5, 1/3)-(1, 2/3); at the end, frame 6 is clamped to 5.
                int frame = (int)(FrameCount * (TotalElapsedTime / AnimationTime));
                if (frame >= HFrames * VFrames)
                    frame = HFrames * VFrames - 1;
                int xFrame = frame % HFrames;
                int yFrame = frame / HFrames;

                UISpriteUnit unit = curtain.GetUnit(0);
                unit.U1 = hStep * xFrame;
                unit.V1 = vStep * yFrame;
                unit.U2 = hStep * (xFrame + 1);
                unit.V2 = vStep * (yFrame + 1);
            }
        }
    }
}
