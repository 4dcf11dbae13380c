// Stand-in for the handheld device itself: its clock, its touch screen, its file system roots, its
// system dialogs and language, and its speakers (silent). Device input comes from standard input,
// one command a line (see the README): wait, tap, drag, text, cancel, screen, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Audio;

namespace Sce.PlayStation
{
	internal static class Device
	{
		internal const int Width = 960, Height = 544;
		internal const double FrameTime = 1000.0 / 60;

		/// <summary>Device time in milliseconds since the Director started.</summary>
		internal static double Now;
		internal static List<TouchData> Touches = new List<TouchData>();
		internal static TextInputDialog OpenDialog;
		internal static BgmPlayer Music;
		internal static string PicturesFolder;
		static string mountedApp, mountedDocs;

		internal static void Reset()
		{
			// The runtime formats and reads numbers in the system language's culture.
			CultureInfo.CurrentCulture = new CultureInfo(SystemParameters.Language);
			Now = 0;
			Touches.Clear();
			OpenDialog = null;
			Music = null;
		}

		/// <summary>
		/// As on the device, /Application is the program's folder and /Documents its save folder
		/// (PSM_DOCUMENTS, else Documents/ in the program's folder): both roots become symbolic links.
		/// </summary>
		internal static void MountFolders()
		{
			string app = AppContext.BaseDirectory.TrimEnd('/');
			string docs = Environment.GetEnvironmentVariable("PSM_DOCUMENTS");
			docs = Path.GetFullPath(string.IsNullOrEmpty(docs) ? Path.Combine(app, "Documents") : docs).TrimEnd('/');
			if (app == mountedApp && docs == mountedDocs) return;
			Directory.CreateDirectory(docs);
			Link("/Application", app);
			Link("/Documents", docs);
			PicturesFolder = Path.Combine(Path.GetDirectoryName(docs), "Pictures");
			mountedApp = app;
			mountedDocs = docs;
		}

		/// <summary>The device's loaders throw FileNotFoundException for a file that isn't there.</summary>
		internal static void Require(string path)
		{
			MountFolders();
			if (!File.Exists(path)) throw new FileNotFoundException("File not found: " + path, path);
		}

		static void Link(string root, string target)
		{
			var info = new DirectoryInfo(root);
			if (info.LinkTarget == target) return;
			if (info.LinkTarget != null) File.Delete(root);
			else if (info.Exists) { Console.WriteLine("device: {0} is a folder, not a link; left as it is", root); return; }
			Directory.CreateSymbolicLink(root, target);
		}

		/// <summary>
		/// Reads the device input to its end (or quit). Each frame calls frame() with that frame's
		/// touches; screen() prints what is shown.
		/// </summary>
		internal static void Run(Action frame, Action screen)
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) {
				string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0 || w[0].StartsWith("#")) continue;
				if (w[0] == "quit") return;
				Action command;
				try { command = Read(w, line, frame, screen); }
				catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { command = null; }
				if (command == null) Console.WriteLine("device: cannot read: {0}", line);
				else command();
			}
		}

		/// <summary>What a command line does, or null when the line says nothing the device knows.</summary>
		static Action Read(string[] w, string line, Action frame, Action screen)
		{
			switch (w[0]) {
			case "wait":
				int frames = Frames(w[1]);
				return () => { for (int n = frames; n > 0; n--) Frame(frame); };
			case "tap":
				float x = Num(w[1]), y = Num(w[2]);
				if (w.Length != 3) return null;
				return () => { Frame(frame, Touch(TouchStatus.Down, x, y)); Frame(frame, Touch(TouchStatus.Up, x, y)); };
			case "drag":
				return Drag(frame, w);
			case "text":
			case "cancel":
				return () => {
					if (OpenDialog == null) { Console.WriteLine("device: no text dialog is open: {0}", line); return; }
					OpenDialog.Close(w[0] == "text", line.Trim().Substring(w[0].Length).Trim());
					OpenDialog = null;
				};
			case "screen":
				return () => {
					screen();
					Console.WriteLine(Music == null ? "music: none" : string.Format(CultureInfo.InvariantCulture,
						"music: {0} volume {1:0.00}", Music.Path, Music.Volume));
				};
			default:
				return null;
			}
		}

		static Action Drag(Action frame, string[] w)
		{
			if (w.Length < 6 || w.Length % 2 != 0) return null;
			int frames = Math.Max(1, Frames(w[1]));
			var px = new List<float>();
			var py = new List<float>();
			for (int i = 2; i < w.Length; i += 2) { px.Add(Num(w[i])); py.Add(Num(w[i + 1])); }
			// The finger moves at an even speed along the path.
			var at = new List<double> { 0 };
			for (int i = 1; i < px.Count; i++)
				at.Add(at[i - 1] + Math.Sqrt(Math.Pow(px[i] - px[i - 1], 2) + Math.Pow(py[i] - py[i - 1], 2)));
			double total = at[at.Count - 1];
			return () => {
				Frame(frame, Touch(TouchStatus.Down, px[0], py[0]));
				for (int f = 1; f <= frames; f++) {
					double d = total * f / frames;
					int s = 1;
					while (s < at.Count - 1 && at[s] < d) s++;
					double t = at[s] == at[s - 1] ? 1 : (d - at[s - 1]) / (at[s] - at[s - 1]);
					Frame(frame, Touch(TouchStatus.Move, (float)(px[s - 1] + (px[s] - px[s - 1]) * t), (float)(py[s - 1] + (py[s] - py[s - 1]) * t)));
				}
				Frame(frame, Touch(TouchStatus.Up, px[px.Count - 1], py[py.Count - 1]));
			};
		}

		static int Frames(string ms) { return (int)Math.Round(Num(ms) / FrameTime); }

		static float Num(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

		/// <summary>A finger at screen pixel (x, y), in the SDK's coordinates: -0.5..0.5 from the centre, Y down.</summary>
		static TouchData Touch(TouchStatus status, float x, float y)
		{
			return new TouchData { ID = 0, Status = status, X = x / Width - 0.5f, Y = y / Height - 0.5f };
		}

		static void Frame(Action frame, params TouchData[] touches)
		{
			Now += FrameTime;
			Touches = new List<TouchData>(touches);
			frame();
		}
	}
}

namespace Sce.PlayStation.Core.Input
{
	public enum TouchStatus { Down = 1, Up = 2, Move = 3 }

	public struct TouchData
	{
		public int ID;
		public TouchStatus Status;
		public float X;
		public float Y;
	}

	public static class Touch
	{
		public static List<TouchData> GetData(int deviceIndex) { return new List<TouchData>(Device.Touches); }
	}
}

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemParameters
	{
		/// <summary>From LANG: fr_FR.UTF-8 gives fr-FR; unset, C or POSIX give en-US.</summary>
		public static string Language {
			get {
				string lang = (System.Environment.GetEnvironmentVariable("LANG") ?? "").Split('.', '@')[0].Replace('_', '-');
				return lang.Length < 2 || lang == "C" || lang == "POSIX" ? "en-US" : lang;
			}
		}
	}

	public enum CommonDialogState { Running = 1, Finished = 2 }
	public enum CommonDialogResult { OK = 0, Canceled = 1 }

	/// <summary>The system's text entry: open until the device input answers it with text (OK) or cancel.</summary>
	public class TextInputDialog : IDisposable
	{
		public string Text { get; set; }
		public CommonDialogState State { get; private set; }
		public CommonDialogResult Result { get; private set; }

		public void Open()
		{
			State = CommonDialogState.Running;
			Device.OpenDialog = this;
		}

		internal void Close(bool ok, string text)
		{
			if (ok) Text = text;
			Result = ok ? CommonDialogResult.OK : CommonDialogResult.Canceled;
			State = CommonDialogState.Finished;
		}

		/// <summary>Releases the dialog; one still open is closed without an answer.</summary>
		public void Dispose()
		{
			if (Device.OpenDialog == this) Device.OpenDialog = null;
		}
	}
}

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus { Stopped = 0 }

	/// <summary>Music: the file must exist; nothing is heard. The device keeps the player that is playing.</summary>
	public class Bgm : IDisposable
	{
		internal readonly string Path;

		public Bgm(string filename)
		{
			Device.Require(filename);
			Path = filename;
		}

		public BgmPlayer CreatePlayer() { return new BgmPlayer(Path); }

		public void Dispose() { }
	}

	public class BgmPlayer : IDisposable
	{
		internal readonly string Path;

		internal BgmPlayer(string path) { Path = path; }

		public float Volume { get; set; }
		public bool Loop { get; set; }
		public float PlaybackRate { get; set; }

		public void Play() { Device.Music = this; }

		public void Stop() { if (Device.Music == this) Device.Music = null; }

		public void Dispose() { Stop(); }
	}

	/// <summary>A sound effect: the file must exist; nothing is heard.</summary>
	public class Sound : IDisposable
	{
		public Sound(string filename)
		{
			Device.Require(filename);
		}

		public SoundPlayer CreatePlayer() { return new SoundPlayer(); }

		public void Dispose() { }
	}

	public class SoundPlayer : IDisposable
	{
		public float Volume { get; set; }

		public void Play() { }

		/// <summary>Silent sounds have no length, so a player has always finished.</summary>
		public SoundStatus Status { get { return SoundStatus.Stopped; } }

		public void Dispose() { }
	}
}
