/*
 * Drives the title, profile cards, tutorial, options, credits, army selection and Continue through
 * device scripts of tap, drag, text and wait commands. Each test then checks the screen dumps from
 * Play.Screens and the static Game and profile state that the run leaves. The shared constants
 * hold tap sequences that carry their own waits, so scripts can simply concatenate them. Docs
 * writes a three-profile profiles.dat for tests that need a won Honolulu or a given New York
 * state. Tests that switch LANG restore it in finally.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace MELTAZO.Tests
{
	/// <summary>The jobs outside battle, run from the title with device commands.</summary>
	public class MenuTests
	{
		const string Sign2 = "tap 300 440\nwait 3000\n", Back = "tap 180 473\nwait 4000\n", Activate = "tap 320 454\nwait 4000\n";
		const string Options = "tap 800 260\nwait 3000\n", OptionsBack = "tap 830 410\nwait 3000\n", Pause = "tap 36 36\nwait 2000\n";

		/// <summary>profiles.dat with profile 2 a started Carmen campaign that won Honolulu; <paramref name="ny"/> is its New York state.</summary>
		static string Docs(string ny = "1")
		{
			// Builds a 22-entry row in which every entry is all except index 7, which is honolulu,
			// and index 20, which is newyork; row("1", "2", ny) therefore opens every city, sets
			// Honolulu to 2 and New York to ny.
			Func<string, string, string, string> row = (all, honolulu, newyork) => string.Join(",", Enumerable.Range(0, 22).Select(i => i == 7 ? honolulu : i == 20 ? newyork : all));
			// fresh is the tail of an untouched profile after its name: a row of zeros, a row of
			// ones and six zeros; profiles 1 and 3 reuse it, while Carmen gets 700 at Honolulu in
			// its first row and 1,0,0,0,0,0 as its last line.
			string fresh = "\n" + row("0", "0", "0") + "\n" + row("1", "1", "1") + "\n0,0,0,0,0,0\n", docs = Play.NewDocuments();
			File.WriteAllText(Path.Combine(docs, "profiles.dat"), "0\n0.5,0.5,False,True,False\n1,1,5,False,23\nPuppeteer 1" + fresh
				+ "2,1,1,True,7\nCarmen\n" + row("0", "700", "0") + "\n" + row("1", "2", ny) + "\n1,0,0,0,0,0\n3,1,5,False,23\nPuppeteer 3" + fresh);
			return docs;
		}

		[Fact]
		public void IntroPlaysItsFramesAfterSelectAndATapSkipsToTheTutorial()
		{
			// Three dumps 50 and 100 ms apart must catch three consecutive intro frames; the tap
			// at 480 272 then skips the intro, so the fourth dump must already be NewGameTutorial.
			string[] s = Play.Screens(Play.Run(Play.ToTitle + "tap 760 130\nwait 4000\ntap 800 60\nwait 4000\ntap 736 487\nwait 1000\nscreen\nwait 50\nscreen\nwait 100\nscreen\ntap 480 272\nwait 50\nscreen\n"));
			// A dump that is not PlayVideoScene yields an empty string here, which fails the
			// comparison.
			string[] frames = s.Take(3).Select(f => Regex.Match(f, "^PlayVideoScene\n.*/intro/Frames/(frame_\\d+)").Groups[1].Value).ToArray();
			Assert.Equal(new[] { "frame_000", "frame_001", "frame_002" }, frames);
			Assert.StartsWith("NewGameTutorial\n", s[3]);
		}

		[Fact]
		public void ProfileCardsDragThenActivateKeepsItAndBackRestoresThePrevious()
		{
			string drag = "drag 300 800 200 300 200\nwait 2000\nscreen\n";
			// The two drags show the card counter at 1/2 and then 2/2; Activate and Back both then
			// show Puppeteer 2, and active_profile 1 is that second card's zero-based index.
			string shown = Play.Run(Play.ToTitle + Sign2 + drag + drag + Activate + "screen\ntap 420 455\nwait 3000\n" + Back + "screen\n");
			string[] s = Play.Screens(shown);
			Assert.Contains("\"1/2\"", s[0]);
			Assert.Contains("\"2/2\"", s[1]);
			Assert.Contains("\"Puppeteer 2\"", s[2]);
			Assert.Contains("\"Puppeteer 2\"", s[3]);
			Assert.Equal(1, Game.active_profile);
		}

		[Fact]
		public void RenameProfileByTextKeepsNameOnCancelAndSurvivesAnEmptyName()
		{
			string docs = Play.NewDocuments();
			string plate = "tap 100 30\nwait 100\n";
			// The second plate tap is cancelled, so the first typed name must remain; the later
			// bare "text" command sets an empty name.
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Sign2 + plate + "text Maria Callas\nwait 100\n" + plate + "cancel\nwait 100\nscreen\n"
				+ Activate + Sign2 + plate + "text\nwait 100\n" + Back + "screen\n", docs));
			Assert.Contains("\"Maria Callas\"", s[0]);
			Assert.StartsWith("PSPTitleScene\n", s[1]);
			Assert.Equal("", Game.profile[1].name);
			// A second run on the same folder reloads profiles.dat, so the empty name must have
			// been written to disk and must load without failing.
			Play.Run(Play.ToTitle, docs);
			Assert.Equal("", Game.profile[1].name);
		}

		[Fact]
		public void DeleteConfirmResetsTheProfileAndItsBattleSaveCancelKeepsIt()
		{
			string docs = Docs();
			// Battle saves for two profiles: deleting the second profile must remove only
			// ng_profile1.dat, whose number is the zero-based profile index.
			File.WriteAllText(Path.Combine(docs, "ng_profile0.dat"), "0");
			File.WriteAllText(Path.Combine(docs, "ng_profile1.dat"), "1");
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Sign2 + "tap 417 500\nwait 1000\ntap 417 530\nwait 1000\nscreen\ntap 417 500\nwait 1000\ntap 417 420\nwait 4000\n", docs));
			Assert.Contains("\"DELETE\"", s[0]);
			Assert.Contains("\"Carmen\"", s[0]);
			Game.Profile p = Game.profile[1];
			// The deleted profile returns to the default name for its position, with no army, not
			// started and no points.
			Assert.Equal(("Puppeteer 2", Game.OperaType.None, false, 0), (p.name, p.opera, p.started, p.TotalPoints));
			Assert.All(p.city_types, t => Assert.Equal(Game.CityType.Closed, t));
			Assert.False(File.Exists(Path.Combine(docs, "ng_profile1.dat")));
			Assert.True(File.Exists(Path.Combine(docs, "ng_profile0.dat")));
			Assert.Contains("\nPuppeteer 2\n", File.ReadAllText(Path.Combine(docs, "profiles.dat")));
			Assert.Equal(0, Game.active_profile);   // the profile that was active stays so
		}

		[Fact]
		public void TutorialOpensEachTopicTurnsPagesSkipsAndGoesBackToTitle()
		{
			string skip = "tap 820 490\nwait 1500\n", drag = "drag 300 800 250 300 250\nwait 2000\n", topics = "";
			// Each topic is opened by a tap further down the list, turned one page by a drag,
			// dumped and left with skip, giving one dump per topic.
			foreach (int y in new[] { 100, 200, 300, 400 }) topics += "tap 380 " + y + "\nwait 1500\n" + drag + "screen\n" + skip;
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Sign2 + "tap 588 455\nwait 4000\n" + topics + "screen\n" + skip + "wait 3000\nscreen\n"));
			// Localization keys of each topic's second page, in the order of the taps from y 100
			// to 400.
			string[] second = { "MODOS", "GENERAL", "CLIMA2", "TROPAS2" };
			for (int i = 0; i < 4; i++)
				Assert.Contains("\"" + Game.localization.GetValue(second[i]) + "\"", s[i]);
			Assert.Contains("TutorialScene.Buttons", s[4]);
			Assert.StartsWith("PSPTitleScene\n", s[5]);
		}

		[Fact]
		public void OptionsFromTitleMoveSlidersToggleLifeAndHintsAndReturn()
		{
			// The drag and the tap at 193 34 move the music slider, giving the two volumes checked
			// below; the next three taps set the values that the final assertion reads.
			string shown = Play.Run(Play.ToTitle + Options + "drag 500 181 209 181 109\nwait 100\nscreen\ntap 193 34\nwait 100\nscreen\n"
				+ "tap 360 420\nwait 100\ntap 672 216\nwait 100\ntap 732 315\nwait 100\n" + OptionsBack + "screen\n");
			string[] s = Play.Screens(shown);
			Assert.Contains("volume 0.86", s[0]);
			Assert.Contains("volume 0.97", s[1]);
			Assert.Contains("TitleScene.Buttons", s[2]);
			// Rounded to two places because slider positions give floats that are not exact.
			Assert.Equal((0.97f, 0.39f, true, false), ((float)Math.Round(Game.options.GameSound, 2), (float)Math.Round(Game.options.GameSFX, 2), Game.options.GameLife, Game.options.GameHints));
		}

		[Fact]
		public void OptionsFromPauseMenuSetTheMusicVolumeAndReturnToThePausedBattle()
		{
			// Two taps at 193 384 change the music from the options screen opened over a pause;
			// after OptionsBack, the battle must still be paused, with its music at the new
			// volume.
			string[] s = Play.Screens(Play.Run(Play.ToTitle + Play.NewCampaign + Play.ToBattle + Pause + "tap 455 307\nwait 3000\ntap 193 384\nwait 100\ntap 193 384\nwait 100\n" + OptionsBack + "screen\n"));
			Assert.StartsWith("GameBaseScene\n", s[0]);
			Assert.Contains("\"Main menu\"", s[0]);
			Assert.Contains("BOPGAME1.mp3 volume 0.28", s[0]);
		}

		[Fact]
		public void CreditsReturnToTitleOnATapOrAtTheEnd()
		{
			// On the second visit the credits are still showing after 66 s and back at the title 6
			// s later, so they end on their own between 66 and 72 s.
			string[] s = Play.Screens(Play.Run(Play.ToTitle + "tap 800 440\nwait 3000\nscreen\ntap 480 300\nwait 3000\nscreen\ntap 800 440\nwait 66000\nscreen\nwait 6000\nscreen\n"));
			Assert.Equal(new[] { "CreditsScene", "PSPTitleScene", "CreditsScene", "PSPTitleScene" }, s.Select(x => x.Split('\n')[0]));
		}

		[Fact]
		public void NewCampaignChoosesArmyPlaysIntroAndTutorialThenMapCityTableAndPlay()
		{
			// The reversed drag built by Replace undoes the first fling, so the later Select takes
			// the first army, which the final assertion expects to be Butterfly.
			string fling = "drag 200 800 150 400 150\nwait 3000\n";
			string shown = Play.Run(Play.ToTitle + "tap 760 130\nwait 4000\ntap 800 60\nwait 4000\ntap 288 309\nwait 300\nscreen\n" + fling + "screen\n"
				+ fling.Replace("800 150 400", "400 150 800") + "tap 736 487\nwait 1100\ntap 480 272\nwait 4000\ntap 820 490\nwait 4000\n"
				+ "drag 500 700 200 600 200\nwait 100\nscreen\ntap 395 410\nwait 2000\nscreen\ntap 880 200\nwait 2000\nscreen\ntap 395 410\nwait 2000\ntap 65 367\nwait 2000\ntap 487 390\nwait 8000\n");
			string[] s = Play.Screens(shown);
			Assert.Contains("\"100\"", s[0]);
			Assert.Contains("\"8-12\"", s[0]);
			Assert.Matches("/shadow.png\n +ImageBox .*/ejercitos.png", s[0]);   // the tapped unit's shadow drawn behind the icons
			Assert.Contains("\"Carmen\"", s[1]);
			Assert.Contains("ChooseCityScene.Country (-100,", s[2]);
			Assert.Contains("\"HONOLULU\"", s[3]);
			Assert.Contains("ChooseCityScene.MapTable", s[4]);
			// The whole log must pass through the intro, tutorial, map, loading and battle scenes
			// in that order.
			Assert.Matches("scene: PlayVideoScene\n(.*\n)*scene: NewGameTutorial\n(.*\n)*scene: ChooseCityScene\n(.*\n)*scene: LoadingScene\n(.*\n)*scene: GameBaseScene\n", shown);
			// Play after a tap on Closed Anchorage starts Honolulu, the city that the table shows.
			Assert.Contains("CityName'honolulu=>", shown);
			Assert.Equal((Game.OperaType.Butterfly, Game.Difficulty.Easy, true), (Game.profile[0].opera, Game.profile[0].difficulty, Game.profile[0].started));
		}

		[Fact]
		public void SalomeCanBeSelectedOnlyOnceAProfileHasWonNewYork()
		{
			// Four flings move the selection four cards along, to Salome's card, where one dump is
			// taken.
			string toSalome = Play.ToTitle + "tap 760 130\nwait 4000\ntap 800 60\nwait 4000\n" + string.Concat(Enumerable.Repeat("drag 200 800 150 400 150\nwait 3000\n", 4)) + "screen\n";
			// The two runs differ only in the New York entry of Carmen's second row: with 1 the
			// Select button stays hidden, with 2 it shows.
			string locked = Play.Screens(Play.Run(toSalome, Docs()))[0], open = Play.Screens(Play.Run(toSalome, Docs("2")))[0];
			Assert.Contains("salome.png", locked);
			Assert.DoesNotContain("\"Select\"", locked);
			Assert.Contains("\"Select\"", open);
		}

		[Fact]
		public void ContinueOpensTheMapAndResumesABattleSavedFromThePauseMenu()
		{
			// Played in French, whose decimal comma is also the save's field separator, and resumed after a restart.
			string lang = Environment.GetEnvironmentVariable("LANG");
			// The culture is saved as well, because the run can change CurrentCulture from LANG;
			// finally restores both for later tests.
			CultureInfo host = CultureInfo.CurrentCulture;
			Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
			string shown, docs = Play.NewDocuments(), toTitle = "tap 577 470\nwait 4000\n", cont = "tap 760 130\nwait 8000\nscreen\n";
			try {
				// The first run starts a campaign, goes back to the title, continues to the map,
				// trains two units, pauses and saves; the second run only continues, and its
				// output is appended so that its screens follow on.
				shown = Play.Run(Play.ToTitle + Play.NewCampaign + toTitle + cont + Play.ToBattle + "tap 96 400\nwait 300\ntap 243 52\ntap 188 129\nwait 20000\n"
					+ Pause + "screen\ntap 460 427\nwait 4000\n", docs) + Play.Run(Play.ToTitle + cont, docs);
			} finally {
				Environment.SetEnvironmentVariable("LANG", lang);
				CultureInfo.CurrentCulture = host;
			}
			string[] s = Play.Screens(shown);
			Assert.StartsWith("ChooseCityScene\n", s[0]);
			Assert.StartsWith("GameBaseScene\n", s[2]);
			// Money, popularity and units on the HUD: as paused, then as resumed.
			string[][] hud = s.Skip(1).Select(screen => Regex.Match(screen, "MoneyTime.*\n  Label \\S+ \\S+ \"(\\d+)\"\n  Label \\S+ \\S+ \"(\\d+)\"\n  Label \\S+ \\S+ \"(\\S+)\"")
				.Groups.Values.Skip(1).Select(g => g.Value).ToArray()).ToArray();
			// The save's fifth colon-separated field holds the allied resources, and its second
			// comma field is the money; the paused HUD must equal it, and the resumed HUD may
			// exceed it by up to 30.
			int saved = int.Parse(File.ReadAllText(Path.Combine(docs, "ng_profile0.dat")).Split(':')[4].Split(',')[1]);
			Assert.Equal(saved.ToString(), hud[0][0]);
			Assert.InRange(int.Parse(hud[1][0]), saved, saved + 30);
			Assert.InRange(int.Parse(hud[1][1]), int.Parse(hud[0][1]), int.Parse(hud[0][1]) + 5);
			Assert.Equal(("2/9", "2/9"), (hud[0][2], hud[1][2]));
		}

		[Fact]
		public void TrainingProfessionIconsOpenTheirOwnCards()
		{
			// The icons from left to right: Atrezzista, Productor, Electricista, Publico, Ebanista, Tramoyista.
			string script = Play.ToTitle + Sign2 + "tap 750 473\nwait 3000\n";
			// One dump follows the first of each icon's two taps, giving six screens in the icons'
			// left-to-right order.
			foreach (int x in new[] { 264, 351, 437, 523, 609, 696 }) script += "tap " + x + " 509\nwait 1500\nscreen\ntap " + x + " 509\nwait 1500\n";
			string[] s = Play.Screens(Play.Run(script));
			// Each card with the symbol whose gesture fires its profession (gestures.dat).
			string[] cards = { "Applause", "Producer", "Electrician", "Public", "Cabinetmaker", "Sceneshifter" };
			string[] symbols = { "circulo", "ceta", "rayo", "ese", "ene", "gancho" };
			for (int i = 0; i < 6; i++) {
				Assert.Contains("\"" + Game.localization.GetValue(cards[i]) + "\"\n", s[i]);
				Assert.Contains("/common/" + symbols[i] + ".png\n", s[i]);
			}
		}

		[Fact]
		public void OptionsLabelsShowEachOptionsOwnStateInTheGamesLanguage()
		{
			string lang = Environment.GetEnvironmentVariable("LANG"), options = Options + "screen\ntap 672 216\nwait 100\ntap 732 315\nwait 100\nscreen\n";
			Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
			string[] s;
			try { s = Play.Screens(Play.Run(Play.ToTitle + options)); }
			finally { Environment.SetEnvironmentVariable("LANG", lang); }
			// The taps at 672 216 and 732 315 turn life bars from off to on and hints from on to
			// off, each label showing its own option's state.
			Assert.Contains("\"Lebensbalken: AUS\"", s[0]);
			Assert.Contains("\"Tipps: AN\"", s[0]);
			Assert.Contains("\"Lebensbalken: AN\"", s[1]);
			Assert.Contains("\"Tipps: AUS\"", s[1]);
		}

		[Fact]
		public void DifficultyLabelsAreCentredOnTheirOwnButtons()
		{
			string shown = Play.Screens(Play.Run(Play.ToTitle + "tap 760 130\nwait 4000\nscreen\n"))[0];
			var font = Game.resource.font._19.GetFont();
			float panel = float.Parse(Regex.Match(shown, "DifficultyScene.Options \\((\\d+),").Groups[1].Value);
			string[] keys = { "Easy", "Normal", "Difficult", "Insane" };
			float[] centres = { 120, 135, 120, 97 };
			for (int i = 0; i < 4; i++)
			{
				string text = Game.localization.GetValue(keys[i]);
				float x = float.Parse(Regex.Match(shown, "Label \\((-?\\d+),\\S+ \\S+ \"" + text + "\"").Groups[1].Value);
				// The label's left edge plus half its width in font 19 gives its centre, which
				// must lie within a pixel of the panel's left plus the button's centre times 1.5;
				// with a panel at 100 and a centre of 120, the label must be centred at 280.
				Assert.InRange(x + font.GetTextWidth(text) / 2f - panel - centres[i] * 1.5f, -1f, 1f);
			}
		}

		[Fact]
		public void OptionChangedOnTheTitleIsStillSetAfterNew()
		{
			// Life bars are turned on from the title's options before New opens the difficulty
			// screen, and opening it must leave the option set.
			Play.Run(Play.ToTitle + Options + "tap 672 216\nwait 100\n" + OptionsBack + "tap 760 130\nwait 4000\n");
			Assert.True(Game.options.GameLife);
		}
	}
}
