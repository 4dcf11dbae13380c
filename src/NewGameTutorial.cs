/*
 * Builds the new-game tutorial scene: a full-screen background, a row of six tutorial pages with a
 * page index, and a button. On each update, the button shows map text on the last page and skip
 * text elsewhere. Pressing it moves to the city-choice scene with a click sound.
 */
namespace MELTAZO {
    using System;
    using Sce.PlayStation.HighLevel.UI;
    using Sce.PlayStation.Core;
    using Sce.PlayStation.Core.Graphics;
    using Sce.PlayStation.Core.Imaging;

    public class NewGameTutorial : MenuBase {
        private class IndexInfo6 : IndexInfo {
            /// <summary>
            /// Index widget for six pages, matching the six billboards built below.
            /// </summary>
            public IndexInfo6(MenuBase container) : base(container, 6, IndexType.Tutorial, 3) {
            }
        }

        private tutorial tut;
        private TutorialButton back;

        private class tutorial : TutorialSwitcher {
            public bool LastIndex {
                get {
                    // True when the index is on its last page, which is the condition Update uses
                    // to switch the button text.
                    return 
                        (index.Index == index.NumIndices - 1);
                }
            }

            public tutorial(MenuBase container, float scale_xy = 1.5f) {
                index = new IndexInfo6(container);
                billboard = new SlidingBillboardBase[]{
                    new TutorialTittleBillboard(container, scale_xy),
                    new TutorialBillboard(container, Game.localization.GetValue("OBJETIVO"), Game.localization.GetValue("OBJETIVO_text"), AppMain.menu_folder + "tutorial/objetivo.png", scale_xy),
                    new TutorialBillboard(container, Game.localization.GetValue("JUEGO"), Game.localization.GetValue("JUEGO_text"), AppMain.menu_folder + "tutorial/juego.png", scale_xy),
                    new TutorialBillboard(container, Game.localization.GetValue("GENERAL"), Game.localization.GetValue("GENERAL_text"), AppMain.menu_folder + "tutorial/general.png", scale_xy),
                    new TutorialBillboard(container, Game.localization.GetValue("GENERAL"), Game.localization.GetValue("GENERAL_text2"), AppMain.menu_folder + "tutorial/general.png", scale_xy),
                    new TutorialBillboard(container, Game.localization.GetValue("PROFESIONES"), Game.localization.GetValue("PROFESIONES_text"), AppMain.menu_folder + "tutorial/profesiones.png", scale_xy)
                };
                // The first page is centred and each following page sits one viewport width
                // further right. A viewport of 960 and a page width of 800 give x = 80, 1040, 2000
                // and so on.
                float px = AppMain.viewport.Width / 2f - billboard[0].Width / 2;
                for (int i = 0; i < billboard.Length; i++) {
                    AddChildLast(billboard[i]);
                    billboard[i].X = px;
                    px += AppMain.viewport.Width;
                }
                // The index is added after the pages, so it is drawn over them.
                AddChildLast(index);
            }
        }

        public NewGameTutorial() : base("Unnamed Scene") {
            TutorialBackground background = new TutorialBackground(this, 1.5f * AppMain.SCALE_MULTIPLIER);
            tut = new tutorial(this, 1.5f * AppMain.SCALE_MULTIPLIER);
            back = new TutorialButton(this, 1.5f * AppMain.SCALE_MULTIPLIER);
            AddUIChild(background);
            AddUIChild(tut);
            AddUIChild(back);
            back.TurnLabels();
            back.OnSkipPressed += () => {
                // Once the scene is exiting, further presses are ignored, so only one scene change
                // starts.
                if (exiting)
                    return;
                back.TurnLabels();
                ChangeScene(() => { return new ChooseCityScene();  }, true);
                Music.PlaySound(Music.SFXSong.Click);
            };
        }

        public override void OnEnter() {
            base.OnEnter();
            Music.PlayTheme(Music.ThemeSong.Menu, true, 1f);
        }

        public override void Update(float dt) {
            base.Update(dt);
            // The text is chosen every frame from the current page, so it follows the user sliding
            // back as well as forward.
            if (tut.LastIndex)
                back.MapText();
            else
                back.SkipText();
        }
    }
}
