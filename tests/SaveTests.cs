/*
 * Checks the profiles in profiles.dat by running the game more than once on one Documents folder,
 * then reading both the printed screen dump and the static Game state the last run left behind.
 */
using Xunit;

namespace MELTAZO.Tests
{
	/// <summary>The profiles and options kept in /Documents across starts of the program.</summary>
	public class SaveTests
	{
		/// <summary>
		/// Taps into the first profile, types a new name over it, then confirms and goes back to
		/// the title.
		/// </summary>
		const string Rename = "tap 160 440\nwait 4000\ntap 100 37\nwait 500\ntext Ana Maria\nwait 500\ntap 280 460\nwait 4000\n";

		[Fact]
		public void RenamedProfileIsThereAfterARestart()
		{
			string docs = Play.NewDocuments();
			Play.Run(Play.ToTitle + Rename, docs);
			string shown = Play.Run(Play.ToTitle + "screen\n", docs);
			Assert.Contains("\"Ana Maria\"", shown);
			Assert.Equal("Ana Maria", Game.profile[0].name);
			Assert.Equal("Puppeteer 2", Game.profile[1].name);
		}

		[Fact]
		public void MissingOrDamagedSaveGivesNewProfiles()
		{
			string docs = Play.NewDocuments();
			// First no file, then a line that fails to parse, then a save with too little data;
			// each must give the default profiles.
			foreach (string damaged in new[] { null, "2\nnot,options\n", "1\n0.5,0.5,False,True,False\n1,1,0,True,23\nAna\n1,2\n1,1\n0,0,0,0,0,0\n" }) {
				if (damaged != null) File.WriteAllText(Path.Combine(docs, "profiles.dat"), damaged);
				string shown = Play.Run(Play.ToTitle + "screen\n", docs);
				Assert.Contains("scenes: PSPTitleScene\n", shown);
				Assert.Contains("\"Puppeteer 1\"", shown);
				Assert.Equal(0, Game.active_profile);
				Assert.Equal(new[] { "Puppeteer 1", "Puppeteer 2", "Puppeteer 3" }, Game.profile.Select(p => p.name));
				Assert.False(Game.profile[0].started);
				Assert.Equal(0.5f, Game.options.GameSound);
			}
		}
	}
}
