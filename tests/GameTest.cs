using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh launch of the game: engine state reset, the game's statics as they were at launch,
/// an empty save folder, the host's scene builders. Tests step frames and never sleep.
/// </summary>
public abstract class GameTest : IDisposable
{
	/// <summary>The game's static fields other than constants.</summary>
	static readonly FieldInfo[] gameStatics = typeof(Player).Assembly.GetTypes()
		.Where(t => !t.ContainsGenericParameters)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		.Where(f => !f.IsLiteral).ToArray();

	static readonly List<(FieldInfo field, object value)> launchStatics = gameStatics
		.Where(f => !f.IsInitOnly)
		.Select(f => (f, Copy(f.GetValue(null)))).ToList();

	/// <summary>Read-only collections that are empty at launch (the overlay stacks); a relaunch empties them again.</summary>
	static readonly List<ICollection> launchEmpty = gameStatics
		.Where(f => f.IsInitOnly).Select(f => f.GetValue(null) as ICollection)
		.Where(c => c != null && !(c is Array) && c.Count == 0).ToList();

	/// <summary>A copy of a static's value, so that lists filled during a test do not carry into the next.</summary>
	static object Copy(object value)
	{
		if (value is Array array) return array.Clone();
		if (!(value is IList list) || value.GetType().IsArray) return value;
		var copy = (IList)Activator.CreateInstance(value.GetType());
		foreach (object item in list) copy.Add(item);
		return copy;
	}

	protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(SaveDir);
		Relaunch();
		Scenes.RegisterAll();
	}

	/// <summary>Quits and starts the game again on the same save folder (load a scene next).</summary>
	protected void Relaunch()
	{
		Engine.Reset();
		foreach (var (field, value) in launchStatics) field.SetValue(null, Copy(value));
		foreach (var collection in launchEmpty) collection.GetType().GetMethod("Clear").Invoke(collection, null);
		Application.persistentDataPath = SaveDir;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		FreeWheelNativeController.Install();
	}

	/// <summary>Loads a scene through the host's builder and steps a few frames.</summary>
	protected static void Load(string scene, float seconds = 0.1f)
	{
		SceneManager.LoadScene(scene);
		Engine.Run(seconds);
	}

	/// <summary>Steps frames until <paramref name="done"/> holds; fails if it does not within <paramref name="maxSeconds"/>.</summary>
	protected static void RunUntil(Func<bool> done, float maxSeconds = 30f)
	{
		for (float t = 0; !done() && t < maxSeconds; t += Engine.FrameTime) Engine.Step();
		Assert.True(done(), "not reached in " + maxSeconds + " s");
	}

	/// <summary>A round after the tutorial: the Gameplay scene until the crane and countdown are over.</summary>
	protected static void StartRound()
	{
		ChunkGenerator.GenerateTutorial = false;
		Load("Gameplay");
		RunUntil(() => BGameStateManager.CurrentGameState == GameState.Gameplay, 20);
	}

	/// <summary>A click on the named on-screen button, as the host's `click`, then a few frames.</summary>
	protected static void Click(string name, float seconds = 0.1f)
	{
		Assert.True(Program.Click(name), "no clickable button " + name);
		Engine.Run(seconds);
	}

	/// <summary>
	/// Stops a spawner, raises the difficulty <paramref name="tiers"/> times once it has stopped (so no loop of
	/// the old tier begins a drop), and starts it again, as the portal does; its next drop or train comes 0.1 s later.
	/// </summary>
	protected static void Restart(BHazardSpawner spawner, int tiers)
	{
		spawner.StopHazardAndCleanUp();
		Engine.Step(2);
		for (int i = 0; i < tiers; i++) BDifficultyManager.Instance.IncreaseBaseDifficulty();
		spawner.RestartSpawning();
	}

	/// <summary>Runs <paramref name="act"/> and fails if the console shows an exception meanwhile.</summary>
	protected static void NoException(Action act)
	{
		var log = new StringWriter();
		var console = Console.Out;
		Console.SetOut(log);
		try { act(); }
		finally { Console.SetOut(console); }
		if (log.ToString().Contains("Exception")) Assert.Fail(log.ToString());
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(SaveDir, true); } catch (IOException) { }
	}
}
