using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	/// <summary>
	/// About index
	/// </summary>
	public class IndexInfo : Widget
	{
		private int num_indices;
		
		/// <summary>
		/// Sprite group
		/// </summary>
		private UISprite sprite;
		/// <summary>
		/// Selection display
		/// </summary>
		private UISprite highlight;
		
        /// <summary>
        ///Get index
        /// </summary>
		public int Index {
			get {
				UISpriteUnit unit = highlight.GetUnit(0);
				// The slot width is Width / num_indices, so the highlight's X divided by it gives
				// the page; e.g. Width 96 with 4 pages gives slots of 24, and X 48 reads back as
				// page 2.
				return (int)(unit.X / (Width / num_indices));
			}
			set {
				UISpriteUnit unit = highlight.GetUnit(0);
				// Only X moves; the unit keeps its Y so the highlight stays on the dot row.
				unit.SetPosition(Width / num_indices * value, unit.Y);
			}
		}
		
        /// <summary>
        /// Get the next index
        /// Get 0 If the acquired index is out of range
        /// </summary>
		public int NextIndex {
			get {
				int idx = Index + 1;
				// Past the last page this wraps to the first, so paging never runs off the end.
				return idx < num_indices ? idx : 0;
			}
		}
		
        /// <summary>
        /// Get the previous index
        /// Get the last index If the acquired index is out of range
        /// </summary>
		public int PrevIndex {
			get {
				int idx = Index - 1;
				// Before the first page this wraps to the last one.
				return idx >= 0 ? idx : num_indices - 1;
			}
		}
		
		/// <summary>
		/// Get the number of indexes
		/// </summary>
		public int NumIndices
		{
			get {
				return num_indices;
			}
		}
		
        /// <summary>
        /// Create an index information
        /// </summary>
        /// <param name='container'>
        /// Display container
        /// </param>
        /// <param name='num_indices'>
        /// Number of indexes
        /// </param>
        /// <param name='iType'>
        /// Type wise
        /// </param>
		/// <param name='scale_xy'>
        /// Scale
        /// </param>
		public IndexInfo(MenuBase container, int num_indices, IndexType iType = IndexType.Opera, float scale_xy = 1.5f)
		{
			this.num_indices = num_indices;
			this.TouchResponse = false;
			
			highlight = new UISprite(1);
			highlight.ShaderType = ShaderType.Texture;
			sprite = new UISprite(num_indices);
			sprite.ShaderType = ShaderType.Texture;
			
			//Load the Texture
			
			if (iType == IndexType.Opera)
			{
				var lightEffectTexture = new ImageAsset("/Application/Assets/images/menu/common/pa1.png");
    			var originalTexture = new ImageAsset("/Application/Assets/images/menu/common/pd.png");
					
				highlight.Image = lightEffectTexture;
				sprite.Image = originalTexture;
			}
			else if (iType == IndexType.Tutorial)
			{
				var originalTexture = container.LoadImage("/Application/Assets/images/menu/common/pd1.png");
    			var lightEffectTexture = container.LoadImage("/Application/Assets/images/menu/common/pa.png");
					
				highlight.Image = lightEffectTexture;
				sprite.Image = originalTexture;
			}
			
			//Set the parameters
			
			SetSize(sprite.Image.Width  * num_indices * scale_xy, sprite.Image.Height * scale_xy);
			// Centres the row across the screen and keeps it 5 * scale_xy above the bottom edge.
			SetPosition((AppMain.viewport.Width / 2f) - (Width / 2),
					(AppMain.viewport.Height - Height) - 5 * scale_xy);
			
			this.Clip = false;
			sprite.SetPosition(0, Height / 2 - sprite.Image.Height);
			highlight.SetPosition(0, Height / 2 - sprite.Image.Height);
			
			for (int i = 0; i < num_indices; i++)
			{
				UISpriteUnit spriteUnit = sprite.GetUnit(i);
				spriteUnit.SetSize(sprite.Image.Width, sprite.Image.Height);
				// Each dot starts at the same slot width that Index divides by, so the two must
				// stay in step.
				spriteUnit.SetPosition(Width / num_indices * i, 0);
			}
		
			UISpriteUnit spot = highlight.GetUnit(0);
			spot.SetSize(sprite.Image.Width, sprite.Image.Height);
			spot.SetPosition(0, 0);
		
			// The highlight is added after the dots so it is drawn on top of them.
			RootUIElement.AddChildLast(sprite);
			RootUIElement.AddChildLast(highlight);
		}
	}
}
