/*
 * An empty subclass of TitleScene that adds nothing. The boot sequence creates it to reach the
 * title screen.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;

using Sce.PlayStation.Core.Audio;

namespace MELTAZO
{
	public class PSPTitleScene : TitleScene
	{
		public PSPTitleScene () { }
	}
}
