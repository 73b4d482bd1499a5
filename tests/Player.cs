using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh player: the scripts' static singletons are set back to their first
/// values, the data folder is new, and the console is read.
/// </summary>
public abstract class Player : IDisposable
{
	static List<KeyValuePair<FieldInfo, object>> initial;
	protected readonly StringWriter output = new StringWriter();
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());

	protected Player()
	{
		if (initial == null) {
			initial = typeof(Engine).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(f => !f.IsInitOnly && !f.IsLiteral)
				.Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
		}
		initial.ForEach(p => p.Key.SetValue(null, p.Value));
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "example", "promo.xml"))) {
			root = Path.GetDirectoryName(root);
		}
		Directory.SetCurrentDirectory(root);
		Directory.CreateDirectory(data);
		PromoBanner.XmlPath = Path.Combine(data, "none.xml");
		File.WriteAllText(PromoBanner.XmlPath, "<root><games/></root>");
		Console.SetOut(output);
		// The game's 50 ms timer ticks on the thread pool, which a sleeping test must not starve.
		ThreadPool.SetMinThreads(8, 8);
		Host.Start(data);
		Program.Scenes();
	}

	public void Dispose()
	{
		Host.Quit();
		Thread.Sleep(60);
		Directory.Delete(data, true);
	}

	/// <summary>
	/// Loads the main menu, as the example does, and runs frames until the promo check is over.
	/// </summary>
	protected void Menu()
	{
		Application.LoadLevel("MainMenu");
		Host.Frame(0);
		for (int i = 0; i < 100 && (PromoBanner.IsLoading || i < 3); i++) {
			Thread.Sleep(10);
			Host.Frame(0.01f);
		}
	}

	/// <summary>
	/// Starts a new game from the menu and runs frames until it has loaded.
	/// </summary>
	protected void NewGame()
	{
		Menu();
		Open("New game");
	}

	/// <summary>
	/// Clicks the control and runs frames until the game has loaded and drawn its screen.
	/// </summary>
	protected void Open(string control)
	{
		Do("click " + control, "wait 0.2");
		for (int i = 0; i < 100 && Shown.Lines.Count == 0; i++) {
			Do("wait 0.05");
		}
	}

	/// <summary>
	/// Continues a run saved with the given keys and values.
	/// </summary>
	protected void Continue(params string[] saved)
	{
		for (int i = 0; i < saved.Length; i += 2) {
			PlayerPrefsFile.SetString(saved[i], saved[i + 1]);
		}
		PlayerPrefsFile.SetString("achive_new", PlayerPrefsFile.GetString("achive_new", "1:"));
		PlayerPrefsFile.Save();
		Menu();
		Open("Continue");
	}

	/// <summary>
	/// The number of the first control drawn after the given label.
	/// </summary>
	protected int After(string label)
	{
		Assert.Contains(label, Shown.Lines);
		List<string> lines = Shown.Lines.Skip(Shown.Lines.IndexOf(label)).ToList();
		string control = lines.First(l => l.StartsWith("["));
		return int.Parse(control.Substring(1, control.IndexOf(']') - 1));
	}

	protected void Do(params string[] commands)
	{
		foreach (string c in commands) {
			Program.Command(c);
		}
	}

	protected string Output { get { return output.ToString(); } }

	protected Frame Shown { get { return Host.Shown; } }

	protected Control Button(string textOrStyle)
	{
		return Shown.Controls[Shown.Find(textOrStyle)];
	}

	/// <summary>
	/// Drops the progress kept in memory, so the next read loads progress.dat afresh.
	/// </summary>
	protected void Reload()
	{
		typeof(PlayerPrefsFile).GetField("inst", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}
}
