using System.Text.RegularExpressions;
using MELTAZO;
using Xunit;

namespace MELTAZO.Tests
{
	/// <summary>Fights, money, the profession dial, gestures, pause, resume and the end of a battle, played on the device.</summary>
	public class BattleTests
	{
		const string Continue = "tap 760 130\nwait 4000\n", Pause = "tap 36 36\nwait 2000\n", DoubleTap = "tap 480 250\ntap 480 250\nwait 300\n";
		const string Applause = "drag 800 480 140 425 155 385 195 370 250 385 305 425 345 480 360 535 345 575 305 590 250 575 195 535 155 480 140\nwait 200\n";

		/// <summary>A save folder whose profiles.dat holds profile 1: a started Butterfly campaign, last played <paramref name="last"/>.</summary>
		static string Docs(string professions = "0,0,0,0,0,0", int last = 7, int won = -1)
		{
			Func<string, string> row = v => string.Join(",", Enumerable.Range(0, 22).Select(i => i == won ? "2" : v));
			string docs = Play.NewDocuments(), fresh = "Puppeteer\n" + row("0") + "\n" + row("1") + "\n";
			File.WriteAllText(Path.Combine(docs, "profiles.dat"), "0\n0.5,0.5,False,True,False\n1,0,0,True," + last + "\n" + fresh + professions
				+ "\n2,1,5,False,23\n" + fresh + "0,0,0,0,0,0\n3,1,5,False,23\n" + fresh + "0,0,0,0,0,0\n");
			return docs;
		}

		/// <summary>Writes the battle save (ng_profile0.dat) that Continue resumes: units X,Y,opera,type,alt,life; buildings X,Y,life,level,opera,alt.</summary>
		static string Battle(string docs, string units, string buildings, string resources = "0,300,0,0,1/0,300,0,0,0/")
		{
			File.WriteAllText(Path.Combine(docs, "ng_profile0.dat"), "0:" + units + ":" + buildings + "::" + resources + ":-3.75/-3.75/:");
			return docs;
		}

		/// <summary>Honolulu, Butterfly against Aida: both castles, the neutral site, and <paramref name="units"/>.</summary>
		static string Honolulu(string units, int enemy = 1000)
		{
			return Battle(Docs(), units, "0,298,1000,0,0/6144,298," + enemy + ",0,2,0/3072,298,0,0,5,0/");
		}

		static int Hud(string screen, int line) { return int.Parse(Play.Labels(screen, "MoneyTime")[line - 1]); }

		[Fact]
		public void CombatEnemyAiSendsUnitsMeleeStrikesTheCastleArrowsKill()
		{
			// Our archer faces a weak Aida infantry; an Aida cavalry rides at our castle (from 440 its walk
			// cycle would end past the castle's reach). Units stand at Y 358.
			Play.Run(Play.ToTitle + Continue + "wait 10000\n", Honolulu("1000,358,0,1,0,70/1300,358,2,0,0,5/440,358,2,2,0,150/"));
			Assert.True(SaveSceneData.enemyResource.TotalUnits > 0);
			UnitAI cavalry = Assert.Single(Play.Units(Game.OperaType.Aida), u => u.UnitType == Game.OperaUnitType.Cavalry);
			Assert.InRange(cavalry.X, 0, 192);
			Assert.True(UnitAI.SceneBuildings[0].Life < 1000);
			Assert.DoesNotContain(Play.Units(Game.OperaType.Aida), u => u.UnitType == Game.OperaUnitType.Infantry && u.X < 2000);
			Assert.Equal(70, Assert.Single(Play.Units(Game.OperaType.Butterfly)).Life);
		}

		[Fact]
		public void MoneyAndPopularityGrowWithTheTowerAndAKillPays()
		{
			// We hold the site as a tower; our infantry meets an Aida archer of 5 life.
			string docs = Battle(Docs(), "1000,358,0,0,0,100/1150,358,2,1,0,5/", "0,298,1000,0,0/6144,298,1000,0,2,0/3072,298,0,0,0,0/");
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Continue + "wait 5000\nscreen\nwait 10000\nscreen\n", docs));
			// Four a second each with one tower; the tick drops what passes the second, so 9 or 10 ticks.
			Assert.Equal(Hud(s[1], 1) - Hud(s[0], 1), Hud(s[1], 2) - Hud(s[0], 2));
			Assert.InRange(Hud(s[1], 2) - Hud(s[0], 2), 36, 40);
			// The kill pays half the archer's cost of 50 in points and a tenth in money.
			MoneyTime ours = SaveSceneData.alliedResource;
			Assert.Equal((25, 5), (ours.Points, ours.Money - 300 - ours.Popularity));
		}

		[Fact]
		public void ProfessionDialChargesInThirtySecondsThenADoubleTapArmsIt()
		{
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Continue + Play.ToBattle + "wait 10000\n" + DoubleTap + "wait 1000\nscreen\nwait 24000\n" + DoubleTap + "screen\n", Docs("1,0,0,0,0,0")));
			Assert.DoesNotContain("FireAnimation", s[0]);
			Assert.Contains("\"Your profession is not ready yet.\"", s[0]);
			Assert.Contains("FireAnimation", s[1]);
		}

		[Fact]
		public void DrawnApplauseCheersTheTroopsOnScreenAndRestartsTheDial()
		{
			string train = "tap 100 400\nwait 1000\ntap 243 52\nwait 300\ntap 243 52\nwait 5000\n";
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Continue + Play.ToBattle + "wait 22000\n" + train + DoubleTap + Applause + DoubleTap + "screen\n", Docs("1,0,0,0,0,0")));
			Assert.Equal(2, Play.Units(Game.OperaType.Butterfly).Count(u => u.AlterationEffect == Game.ProfessionType.Applause));
			Assert.DoesNotContain(Play.Units(Game.OperaType.Aida), u => u.AlterationEffect != Game.ProfessionType.None);
			Assert.DoesNotContain("FireAnimation", s[0]);
		}

		[Fact]
		public void HintsShowAndTheOptionTurnsThemOff()
		{
			string options = Pause + "tap 455 307\nwait 3000\ntap 732 315\nwait 100\ntap 830 410\nwait 3000\ntap 455 75\nwait 1000\n";
			string far = "drag 300 800 280 200 280\ndrag 300 800 280 200 280\nwait 12000\nscreen\n";
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Continue + Play.ToBattle + "screen\n" + far + options + "wait 40000\nscreen\n", Docs()));
			Assert.Contains("\"Tap your castle to train troops!\"", s[0]);
			// A quarter of the screen from the left, at home and with the stage scrolled far right.
			Assert.Contains("  EventBillboard (240,", s[0]);
			Assert.Matches("Ground \\(-\\d{4},0 (.*\n)*  EventBillboard \\(240,", s[1]);
			Assert.False(Game.options.GameHints);
			Assert.DoesNotContain("EventBillboard", s[2]);
		}

		[Fact]
		public void PauseStopsTheBattleContinueResumesItLeaveGoesToTheMapAndDropsTheSave()
		{
			string docs = Honolulu(""), cont = "tap 455 75\nwait 5000\n", leave = "tap 465 170\nwait 4000\n";
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Continue + Pause + "screen\nwait 5000\nscreen\n" + cont + "screen\n" + Pause + leave + "screen\n", docs));
			Assert.Contains("GameBaseScene.PauseMenu", s[0]);
			Assert.Equal(Hud(s[0], 1), Hud(s[1], 1));
			Assert.InRange(Hud(s[2], 1) - Hud(s[1], 1), 8, 10);
			Assert.DoesNotContain("PauseMenu", s[2]);
			Assert.StartsWith("ChooseCityScene\n", s[3]);
			Assert.False(File.Exists(Path.Combine(docs, "ng_profile0.dat")));
		}

		[Theory]
		[InlineData(7, "5600,358,0,1,0,70/", "0,298,1000,0,0/6144,298,5,0,2,0/3072,298,0,0,5,0/", 0, "Victory!")]
		[InlineData(7, "250,358,2,0,0,100/", "0,298,5,0,0/6144,298,1000,0,2,0/3072,298,0,0,5,0/", 0, "Defeat")]
		[InlineData(4, "", "0,298,1000,0,0/6336,298,1000,0,1,0/2150,298,0,0,5,0/3993,298,0,0,5,0/", 359000, "Victory!")]
		[InlineData(11, "", "0,298,1000,0,0/6144,298,1000,0,1,0/2150,298,0,0,5,0/3993,298,0,0,5,0/", 899000, "Defeat")]
		public void CastleOrTimeEndsTheBattle(int city, string units, string buildings, int time, string title)
		{
			string docs = Battle(Docs(last: city), units, buildings, time + ",300,0,0,0/0,300,0,0,0/");
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Continue + "wait 15000\nscreen\n", docs));
			Assert.StartsWith("EndCityBillboardScene\n", s[0]);
			Assert.Contains("\"" + title + "\"", s[0]);
			Assert.Equal(title == "Defeat" ? Game.CityType.Lost : Game.CityType.Won, Game.profile[0].city_types[city]);
			Assert.False(File.Exists(Path.Combine(docs, "ng_profile0.dat")));
		}

		[Fact]
		public void ResultsRecordTheCityAnnounceItsProfessionOnceAndTheMapOpensTheNeighbours()
		{
			const string win = "wait 15000\nscreen\ntap 772 488\nwait 2000\nscreen\n", santafe = "2150,298,0,0,5,0/3993,298,0,0,5,0/";
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Continue + win, Honolulu("5600,358,0,1,0,70/", enemy: 5)));
			// The board lists popularity, time (Honolulu has no clock), money, units built here, the title and the points.
			MoneyTime ours = SaveSceneData.alliedResource;
			Assert.Contains($"\"{ours.Popularity}\"\n  \"0:00\"\n  \"{ours.Money}\"\n  \"0\"\n  \"Victory!\"\n  \"Total score: {ours.Points}\"\n", Regex.Replace(s[0], "Label \\S+ \\S+ ", ""));
			Assert.Equal((Game.CityType.Won, ours.Points), (Game.profile[0].city_types[7], Game.profile[0].city_points[7]));
			Assert.StartsWith("ChooseCityScene\n", s[1]);
			// Honolulu's roads lead to Houston (on screen) and Santa Fe (above it).
			Assert.Equal((1, 1), (Regex.Matches(s[1], "map/ganado.png").Count, Regex.Matches(s[1], "map/accesible.png").Count));
			Assert.Contains("caminos/houston_honolulu.png", s[1]);
			Assert.Contains("caminos/santafe_honolulu.png", s[1]);
			// Santa Fe gives Butterfly the Cabinetmaker: told on the first win, not on the next.
			string docs = Battle(Docs(last: 9, won: 7), "5600,358,0,1,0,70/", "0,298,1000,0,0/6144,298,5,0,2,0/" + santafe, "0,300,900,0,1/0,300,0,0,0/");
			s = Play.Screens(Play.Run(Play.ToTitle + Continue + win + "tap 772 488\nwait 3000\nscreen\n", docs));
			Assert.Contains("\"Congratulations!\"", s[1]);
			Assert.StartsWith("ChooseCityScene\n", s[2]);
			Assert.Equal((1, Game.CityType.Won), (Game.profile[0].professions[1], Game.profile[0].city_types[9]));
			int best = Game.profile[0].city_points[9];
			s = Play.Screens(Play.Run(Play.ToTitle + Continue + win, Battle(docs, "5600,358,0,1,0,70/", "0,298,1000,0,0/6144,298,5,0,2,0/" + santafe)));
			Assert.StartsWith("ChooseCityScene\n", s[1]);
			Assert.Equal(best, Game.profile[0].city_points[9]);
		}

		[Fact]
		public void WinningNewYorkShowsTheTrophySavesTheWallpaperThenCreditsAndUnlocksSalome()
		{
			string docs = Battle(Docs(last: 20), "5600,358,0,1,0,70/", "0,298,1000,0,0/6144,298,5,0,4,0/1536,298,0,0,5,0/3072,298,0,0,5,0/4608,298,0,0,5,0/");
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Continue + "wait 15000\ntap 772 488\nwait 2000\nscreen\ntap 811 297\nwait 500\ntap 772 488\nwait 3000\nscreen\n", docs));
			Assert.Contains("\"Quick Victory\"", s[0]);
			Assert.Contains("\"Save wallpaper\"", s[0]);
			Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(docs), "Pictures", "BattleOfPuppets", "Butterfly.png")));
			Assert.StartsWith("CreditsScene\n", s[1]);
			Assert.Contains("\n" + string.Join(",", Enumerable.Range(0, 22).Select(i => i == 20 ? "2" : "1")) + "\n", File.ReadAllText(Path.Combine(docs, "profiles.dat")));
		}

		[Fact]
		public void ResumedBattleKeepsEachBuildingsSavedLifeInSnow()
		{
			// Bismark is snowy: Butterfly takes 1.1 times the damage there, Valkyria 0.9.
			Play.Run(Play.ToTitle + Continue, Battle(Docs(last: 10), "", "0,298,500,0,0/6144,298,600,0,3,0/2150,298,300,1,0,0/3993,298,0,0,5,0/"));
			Assert.Equal(new[] { 500, 600, 300 }, UnitAI.SceneBuildings.Where(b => b != null && b.Life > 0).Select(b => b.Life));
		}
	}
}
