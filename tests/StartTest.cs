/*
 * Starts the game on a fresh save folder and checks that the boot logos come before the title, and
 * that its widgets and menu music show in the output.
 */
using Xunit;

namespace MELTAZO.Tests
{
	public class StartTest
	{
		[Fact]
		public void LogosThenTitle()
		{
			string shown = Play.Run(Play.ToTitle + "screen\n");
			Assert.Matches("scene: BootScene\\n(.*\\n)*scene: NorviVoBootScene\\n(.*\\n)*scene: PSPTitleScene\\n", shown);
			Assert.Contains("scenes: PSPTitleScene\n", shown);
			Assert.Contains("TitleScene.Buttons", shown);
			Assert.Contains("TitleScene.ProfileSelector", shown);
			Assert.Contains("music: /Application/Assets/music/themes/BOPMENU.mp3", shown);
		}
	}
}
