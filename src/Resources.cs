/*
 * Builds the UI font set from the active language: Japanese uses one font file and every other
 * language uses another. Each font is created once, at AssetScale times its nominal size,
 * truncated to an int. With the default scale of 1.5, _20 becomes 30 and _13 becomes 19.
 */
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;

namespace MELTAZO
{
    public class Resources
    {
        public string FontFile = null;
        
        /// <summary>
        /// Field initializers run before the constructor body, so fonts are always built with this
        /// value. Changing it later does not rebuild fonts that already exist.
        /// </summary>
        public float AssetScale = 1.5f;
        
        /// <summary>
        /// Holds one font per nominal size, and each field name is the size it is built from. The
        /// exception is the Japanese _10, which is built from 16.
        /// </summary>
        public class Fonts
        {
            public UIFont _10 = null;
            public UIFont _12 = null;
            public UIFont _13 = null;
            public UIFont _14 = null;
            public UIFont _15 = null;
            public UIFont _18 = null;
            public UIFont _19 = null;
            public UIFont _20 = null;

            public UIFont _22 = null;

            public UIFont _28 = null;

        }

        public Fonts font = new Fonts();
        
        public Resources()
        {
            // Reads Game.localization directly, so localization must be set up before any
            // Resources object is constructed.
            Game.Language lang = Game.localization.lang;
            if(lang == Game.Language.Japanese)
            {
                				/*  Fonts  */
                FontFile = "/Application/Assets/fonts/Japanese.ttf";

                // Japanese _10 uses nominal size 16, giving (int)(1.5 * 16) = 24. The other branch
                // gives _10 a size of 15.
                this.font._10 = new UIFont(FontFile, (int)(AssetScale * 16f), FontStyle.Regular);
                this.font._12 = new UIFont(FontFile, (int)(AssetScale * 12f), FontStyle.Regular);
                this.font._13 = new UIFont(FontFile, (int)(AssetScale * 13f), FontStyle.Regular);
                this.font._14 = new UIFont(FontFile, (int)(AssetScale * 14f), FontStyle.Regular);
                this.font._15 = new UIFont(FontFile, (int)(AssetScale * 15f), FontStyle.Regular);
                this.font._18 = new UIFont(FontFile, (int)(AssetScale * 18f), FontStyle.Regular);
                this.font._19 = new UIFont(FontFile, (int)(AssetScale * 19f), FontStyle.Regular);
                this.font._20 = new UIFont(FontFile, (int)(AssetScale * 20f), FontStyle.Regular);
                this.font._22 = new UIFont(FontFile, (int)(AssetScale * 22f), FontStyle.Regular);
                this.font._28 = new UIFont(FontFile, (int)(AssetScale * 28f), FontStyle.Regular);
            }
            else
            {
                FontFile = "/Application/Assets/fonts/GoodDog.ttf";

                // The (int) cast truncates: 1.5 * 13 = 19.5 becomes 19, and 1.5 * 15 = 22.5
                // becomes 22.
                this.font._10 = new UIFont(FontFile, (int)(AssetScale * 10f), FontStyle.Regular);
                this.font._12 = new UIFont(FontFile, (int)(AssetScale * 12f), FontStyle.Regular);
                this.font._13 = new UIFont(FontFile, (int)(AssetScale * 13f), FontStyle.Regular);
                this.font._14 = new UIFont(FontFile, (int)(AssetScale * 14f), FontStyle.Regular);
                this.font._15 = new UIFont(FontFile, (int)(AssetScale * 15f), FontStyle.Regular);
                this.font._18 = new UIFont(FontFile, (int)(AssetScale * 18f), FontStyle.Regular);
                this.font._19 = new UIFont(FontFile, (int)(AssetScale * 19f), FontStyle.Regular);
                this.font._20 = new UIFont(FontFile, (int)(AssetScale * 20f), FontStyle.Regular);
                this.font._22 = new UIFont(FontFile, (int)(AssetScale * 22f), FontStyle.Regular);
                this.font._28 = new UIFont(FontFile, (int)(AssetScale * 28f), FontStyle.Regular);
            }
        }
        
        
    }
}
