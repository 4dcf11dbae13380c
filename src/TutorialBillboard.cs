/*
 * Builds the card widgets used as tutorial pages and the tutorial backdrop. Both card types use
 * the same background image, scaled by scale_xy and centred in the viewport, and add their labels
 * and picture to it as children. Their Reset centres the card again after the base class resets
 * it. The backdrop image is stretched over the whole viewport.
 */
namespace MELTAZO {
    using Sce.PlayStation.HighLevel.UI;
    using Sce.PlayStation.Core;
    using Sce.PlayStation.Core.Graphics;
    using Sce.PlayStation.Core.Imaging;

    public class TutorialBillboard : SlidingBillboardBase {
        public TutorialBillboard(MenuBase container, string title, string text, string img, float scale_xy = 1.5f) : base(scale_xy) {
            TouchResponse = true;
            UIColor text_color = new UIColor(0.3f, 0.15f, 0f, 1.0f);
            base.Image = container.LoadImage(AppMain.menu_folder + "tutorial/fondo.png");
            // The card's size is the background image size times scale_xy, and every child offset
            // below is scaled the same way, so the layout keeps its proportions.
            this.SetSize(base.Image.Width * scale_xy, base.Image.Height * scale_xy);
            this.SetPosition(AppMain.viewport.Width / 2f - this.Width / 2, AppMain.viewport.Height / 2f - this.Height / 2);

            UIFont title_font = Game.resource.font._19;
            UIFont text_font = Game.resource.font._12;
            // Create the label with highlited color and bold text.
            Label title_tag = new Label();
            Label text_tag = new Label();

            ImageBox image = new ImageBox();
            image.TouchResponse = false;
            image.Image = container.LoadImage(img);
            image.SetSize(image.Image.Width * scale_xy, image.Image.Height * scale_xy);
            // The picture sits at the left edge, vertically centred and moved down by 25 ×
            // scale_xy to leave room for the title.
            image.SetPosition(10.0f * scale_xy , this.Height / 2  - image.Height / 2 + 25f * scale_xy );
            

            title_tag.TouchResponse = false;
            title_tag.TextColor = text_color;
            title_tag.Font = title_font;
            title_tag.Text = title;
            // The title width is its measured text width plus 100 × scale_xy of padding, and its
            // height is one text line plus 5 × scale_xy.
            title_tag.SetSize(
                title_font.GetFont().GetTextWidth(title) + 100.0f * scale_xy, 
                title_tag.TextHeight + 5.0f * scale_xy);
            title_tag.SetPosition(90.0f * scale_xy,15.0f * scale_xy);

            text_tag.TouchResponse = false;
            text_tag.TextColor = text_color;
            text_tag.Font = text_font;
            text_tag.Text = text;
            // The body fills just under half the card's width to the right of the picture, is tall
            // enough for 15 lines, and wraps at words from the top.
            text_tag.SetSize(
                this.Width / 2 - 25f * scale_xy,
                (text_tag.TextHeight + 5.0f * scale_xy) * 15);
            text_tag.SetPosition(image.Width + 10.0f * scale_xy, 50.0f * scale_xy);
            text_tag.LineBreak = LineBreak.Word;
            text_tag.VerticalAlignment = VerticalAlignment.Top;
            AddChildLast(title_tag);
            AddChildLast(text_tag);
            AddChildLast(image);
        }

        public override void Reset(bool visibility) {
            base.Reset(visibility);
            // Returns the card to the centred position set in the constructor after the base
            // reset.
            this.SetPosition(AppMain.viewport.Width / 2f - this.Width / 2, AppMain.viewport.Height / 2f - this.Height / 2);
        }
    }

    public class TutorialTittleBillboard : SlidingBillboardBase {
        public TutorialTittleBillboard(MenuBase container, float scale_xy = 1.5f) : base(scale_xy) {
            TouchResponse = true;
            UIColor text_color = new UIColor(0.3f, 0.15f, 0f, 1.0f);
            base.Image = container.LoadImage(AppMain.menu_folder + "tutorial/fondo.png");
            this.SetSize(base.Image.Width * scale_xy, base.Image.Height * scale_xy);
            this.SetPosition(AppMain.viewport.Width / 2f - this.Width / 2, AppMain.viewport.Height / 2f - this.Height / 2);

            UIFont title_font = Game.resource.font._22;
            // Create the label with highlited color and bold text.
            Label title_tag = new Label();

            ImageBox image = new ImageBox();
            image.TouchResponse = false;
            image.Image = container.LoadImage(AppMain.menu_folder + "tutorial/tutorial_nube.png");
            // The cloud picture keeps its native size, unlike the card, which is scaled by
            // scale_xy.
            image.SetSize(image.Image.Width, image.Image.Height);
            image.SetPosition(this.Width / 2 - image.Width / 2, this.Height / 2 - image.Height / 2);

            title_tag.TouchResponse = false;
            title_tag.TextColor = text_color;
            title_tag.Font = title_font;
            title_tag.Text = Game.localization.GetValue("TUTORIAL");
            title_tag.VerticalAlignment = VerticalAlignment.Middle;
            title_tag.HorizontalAlignment = HorizontalAlignment.Center;
            // The label covers the cloud exactly and centres its text both ways, so the title sits
            // in the middle of the cloud.
            title_tag.SetSize(image.Width, image.Height);
            title_tag.SetPosition(this.Width / 2 - title_tag.Width / 2, this.Height / 2 - title_tag.Height / 2 );
   
            AddChildLast(image);
            AddChildLast(title_tag);
        }

        public override void Reset(bool visibility) {
            base.Reset(visibility);
            this.SetPosition(AppMain.viewport.Width / 2f - this.Width / 2, AppMain.viewport.Height / 2f - this.Height / 2);
        }
    }

    public class TutorialBackground : ImageBox {
        public TutorialBackground(MenuBase container, float scale_xy = 1.5f) {
            Image = container.LoadImage(AppMain.menu_folder + "tutorial/background.png");
            // Stretched to the full viewport, whatever size the image has.
            this.SetSize(AppMain.viewport.Width, AppMain.viewport.Height);
            this.SetPosition(0, 0);
        }
    } 
}
