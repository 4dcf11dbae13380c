/*
 * Runs the game through device scripts and checks what it shows against its data: city icons on
 * the campaign map against cities.dat, drawn strokes against the profession icon each one zooms,
 * and the title's labels under a Spanish LANG. Each test reads the screen dumps that Play.Run
 * returns, split by Play.Screens where single screens are needed.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace MELTAZO.Tests
{
	/// <summary>The game's data files as the game reads them: cities.dat, gestures.dat and the language files.</summary>
	public class DataTests
	{
		/// <summary>
		/// Matches a dump's bounds "(x,y wxh)": groups 1 and 2 are the signed left and top, 3 and 4
		/// the width and height.
		/// </summary>
		static readonly Regex Rect = new Regex(@"\((-?\d+),(-?\d+) (\d+)x(\d+)\)");

		[Fact]
		public void MapCitiesStandAtTheirCitiesDatPositions()
		{
			string shown = Play.Run(Play.ToTitle + Play.NewCampaign + "screen\n");
			string[] lines = shown.Substring(shown.LastIndexOf("scenes: ChooseCityScene")).Split('\n');
			Match map = Rect.Match(lines.First(l => l.StartsWith("ChooseCityScene.Country")));
			// Centred on the start city, the map still covers the screen.
			Assert.True(int.Parse(map.Groups[2].Value) + int.Parse(map.Groups[4].Value) >= 544);
			// Each line before the ";" line gives a name and two map coordinates, which are scaled
			// by 1.5 and shifted by the map's left and top, so a city at (100, 40) on a map at
			// (-100, 0) is expected at (50, 60).
			var dat = File.ReadAllLines("/Application/Assets/cities.dat").TakeWhile(l => l != ";")
				.Select(l => l.Split(' ')).ToDictionary(w => w[0], w => (float.Parse(w[1]) * 1.5f + int.Parse(map.Groups[1].Value), float.Parse(w[2]) * 1.5f + int.Parse(map.Groups[2].Value)));
			var cities = lines.Where(l => l.TrimStart().StartsWith("City (")).Select(l => Rect.Match(l))
				.Select(m => (float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value))).ToList();
			Assert.NotEmpty(cities);
			Assert.All(cities, c => Assert.Contains(dat.Values, d => Math.Abs(d.Item1 - c.Item1) <= 1 && Math.Abs(d.Item2 - c.Item2) <= 1));
			Assert.Contains(cities, c => Math.Abs(dat["Honolulu"].Item1 - c.Item1) <= 1 && Math.Abs(dat["Honolulu"].Item2 - c.Item2) <= 1);
		}

		[Fact]
		public void EachDrawnShapeZoomsItsOwnProfessionInTraining()
		{
			// The straight stroke last has no profession, so no icon may zoom for it.
			var strokes = new (string, string)[] {
				("Atrezzista", "480 140 425 155 385 195 370 250 385 305 425 345 480 360 535 345 575 305 590 250 575 195 535 155 480 140"),
				("Publico", "560 160 520 135 460 132 400 150 385 195 420 235 480 250 545 270 580 315 560 358 500 372 430 365 390 340"),
				("Electricista", "514 130 473 189 429 249 389 310 456 276 521 245 589 210 551 267 510 330 470 388"),
				("Ebanista", "392 401 389 281 393 162 454 239 514 320 570 398 575 280 575 161"),
				("Productor", "392 139 478 140 570 135 510 223 452 310 388 394 478 394 568 397"),
				("Tramoyista", "548 121 550 200 551 268 551 313 543 346 523 369 498 380 477 369 458 349 448 314 453 295"),
				(null, "300 250 450 250 600 250 750 250")
			};
			string script = Play.ToTitle + "tap 160 440\nwait 4000\ntap 750 480\nwait 4000\n";
			foreach (var (_, points) in strokes)
				script += "tap 480 250\ntap 480 250\nwait 100\ndrag 800 " + points + "\nwait 300\nscreen\nwait 3000\n";
			string[] screens = Play.Screens(Play.Run(script));
			Assert.Equal(strokes.Length, screens.Length);
			for (int i = 0; i < strokes.Length; i++) {
				// A zoomed icon is known by its 45x45 bounds, and the file name after its last
				// slash must be the expected icon's.
				var zoomed = screens[i].Split('\n').Where(l => l.Contains("TrainProfessionsScene.Profession") && l.Contains(" 45x45)"));
				Assert.Equal(strokes[i].Item1 == null ? new string[0] : new[] { strokes[i].Item1 + ".png" }, zoomed.Select(l => l.Substring(l.LastIndexOf('/') + 1)));
			}
		}

		[Fact]
		public void TitleSpeaksTheDeviceLanguage()
		{
			// LANG is restored in finally so later runs in the same process keep the host
			// language.
			string lang = Environment.GetEnvironmentVariable("LANG");
			Environment.SetEnvironmentVariable("LANG", "es_ES.UTF-8");
			try {
				string shown = Play.Run(Play.ToTitle + "screen\n");
				Assert.Contains("\"Nueva partida\"", shown);
				Assert.Contains("\"Opciones\"", shown);
				Assert.DoesNotContain("Key not found", shown);
			} finally {
				Environment.SetEnvironmentVariable("LANG", lang);
			}
		}
	}
}
