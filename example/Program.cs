// The example that plays the engine's part: it registers the scenes, loads MainMenu, runs the
// frames and takes the commands typed on standard input, one a line.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// The scenes, as the game's build would hold them.
	/// </summary>
	public static void Scenes()
	{
		Host.Scene("MainMenu", typeof(MainMenu));
		Host.Scene("game", typeof(TouchHelper), typeof(GameGUI));
		Host.Scene("GameBrowser", typeof(GameBrowser));
	}

	static void Main(string[] args)
	{
		string data = "data";
		PromoBanner.XmlPath = "example/promo.xml";
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--data") {
				data = args[i + 1];
			} else if (args[i] == "--promo") {
				PromoBanner.XmlPath = args[i + 1];
			}
		}
		Host.Start(Path.GetFullPath(data));
		Scenes();
		Application.LoadLevel("MainMenu");
		Host.Frame(0);
		string line;
		while (!Host.Stopped && (line = Console.ReadLine()) != null) {
			Command(line);
		}
		Host.Quit();
	}

	/// <summary>
	/// Runs one command: wait S, screen, click X, key escape, touch X Y, release, pause, quit.
	/// </summary>
	public static void Command(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? words[1] : string.Empty;
		switch (words.Length > 0 ? words[0] : string.Empty) {
			case "wait":
				Stopwatch watch = Stopwatch.StartNew();
				double seconds = double.Parse(arg, CultureInfo.InvariantCulture);
				double last = 0;
				while (watch.Elapsed.TotalSeconds < seconds && !Host.Stopped) {
					Thread.Sleep(33);
					double now = watch.Elapsed.TotalSeconds;
					Host.Frame((float)(now - last));
					last = now;
				}
				break;
			case "screen":
				Console.Write(Host.Shown);
				break;
			case "click":
				int control;
				if (!int.TryParse(arg, out control)) {
					control = Host.Shown.Find(arg);
				}
				if (control < 0 || control >= Host.Shown.Controls.Count) {
					Console.WriteLine("no control " + arg);
					break;
				}
				Host.Click(control);
				Host.Frame(1f / 30);
				break;
			case "key":
				Host.Escape();
				Host.Frame(1f / 30);
				break;
			case "touch":
				string[] xy = arg.Split(' ');
				Host.Touch(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
				Host.Frame(1f / 30);
				break;
			case "release":
				Host.Release();
				Host.Frame(1f / 30);
				break;
			case "pause":
				Host.Pause();
				break;
			case "quit":
				Host.Quit();
				break;
			case "":
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}
}
