using Xunit;

namespace MELTAZO.Tests
{
	public class SurvivalTests
	{
		[Fact]
		public void ContestButtonPlaysSurvivalWavesUntilLostThenTitleWithSavesUntouched()
		{
			// A started Aida campaign on Hard, with a battle saved in Seattle.
			string docs = Play.NewDocuments();
			string zeros = string.Join(",", Enumerable.Repeat("0", 22)), closed = string.Join(",", Enumerable.Repeat("1", 22));
			string profiles = "0\n0.5,0.5,False,True,False\n";
			for (int i = 1; i <= 3; i++)
				profiles += i + (i == 1 ? ",2,2,True,3\n" : ",1,5,False,23\n") + "Puppeteer " + i + "\n" + zeros + "\n" + closed + "\n0,0,0,0,0,0\n";
			File.WriteAllText(Path.Combine(docs, "profiles.dat"), profiles);
			File.WriteAllText(Path.Combine(docs, "ng_profile0.dat"), "saved battle");

			// Contest, Select, then six infantry from the castle that beat the first waves, and the
			// later waves take the castle; Map on the results. Options in the pause menu, and the
			// profile's Back on the title, save what they hold.
			string shown = Play.Run(Play.ToTitle + "tap 130 160\nwait 4000\ntap 736 487\nwait 8000\ntap 96 390\nwait 1000\n"
				+ string.Concat(Enumerable.Repeat("tap 243 50\nwait 300\n", 6)) + "tap 36 36\nwait 2000\ntap 455 307\nwait 3000\ntap 830 410\nwait 3000\ntap 455 75\nwait 3000\n"
				+ string.Concat(Enumerable.Repeat("wait 30000\nscreen\n", 20)) + "tap 770 488\nwait 4000\ntap 160 440\nwait 4000\ntap 180 473\nwait 4000\n", docs);

			Assert.Matches("(?s)scene: PSPTitleScene\n.*scene: ChooseOperaScene\n.*scene: GameBaseScene\n"
				+ ".*MoneyTime [^\n]*\n  Label \\([^)]*\\) \"[2-9]\".*scene: EndCityBillboardScene\n.*\"Defeat\".*scene: PSPTitleScene\n", shown);
			Assert.Equal(profiles, File.ReadAllText(Path.Combine(docs, "profiles.dat")));
			Assert.Equal("saved battle", File.ReadAllText(Path.Combine(docs, "ng_profile0.dat")));
			Assert.Equal(2, Directory.GetFiles(docs).Length);
		}
	}
}
