using System.Text.RegularExpressions;
using MELTAZO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELTAZO.Tests
{
	/// <summary>Runs the game as a player does: a device script on standard input, a save folder of its own.</summary>
	static class Play
	{
		public static string NewDocuments()
		{
			string docs = Path.Combine(Path.GetTempPath(), "meltazo-" + Guid.NewGuid().ToString("N"), "Documents");
			Directory.CreateDirectory(docs);
			return docs;
		}

		/// <summary>Starts the game with the script and returns what it printed.</summary>
		public static string Run(string script, string documents = null)
		{
			Environment.SetEnvironmentVariable("PSM_DOCUMENTS", documents ?? NewDocuments());
			// A new start of the program: the language and fonts are read again.
			Game.localization = null;
			Game.resource = null;
			Music.PlayTheme(Music.ThemeSong.None);
			var output = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetIn(new StringReader(script));
			Console.SetOut(output);
			try { AppMain.Main(new string[0]); }
			finally { Console.SetOut(stdout); }
			return output.ToString();
		}

		/// <summary>What each `screen` command printed, in order.</summary>
		public static string[] Screens(string shown) { return shown.Split("scenes: ").Skip(1).ToArray(); }

		/// <summary>The label texts of a top-level widget in one screen.</summary>
		public static string[] Labels(string screen, string widget)
		{
			string block = Regex.Match(screen, "^" + widget + @" .*\n((?:  .*\n)*)", RegexOptions.Multiline).Groups[1].Value;
			return Regex.Matches(block, "\"(.*)\"").Select(m => m.Groups[1].Value).ToArray();
		}

		/// <summary>The units of an opera on the stage.</summary>
		public static UnitAI[] Units(Game.OperaType opera) { return UnitAI.SceneUnits.Where(u => u != null && u.OperaType == opera).ToArray(); }

		/// <summary>From the start to the title screen, its buttons in place.</summary>
		public const string ToTitle = "wait 12000\n";

		/// <summary>From the title of a new save: New, Easy, Madama Butterfly, the intro and the tutorial skipped, to the map.</summary>
		public const string NewCampaign = "tap 760 130\nwait 4000\ntap 800 60\nwait 4000\ntap 736 487\nwait 1100\ntap 480 272\nwait 4000\ntap 820 490\nwait 4000\n";

		/// <summary>From the map of a new Butterfly campaign: Honolulu, Play, to the battle's first moments.</summary>
		public const string ToBattle = "tap 495 412\nwait 2000\ntap 487 390\nwait 8000\n";
	}
}
