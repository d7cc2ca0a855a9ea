using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start program: sets the save folder, loads the first scene, then reads one command a line from
/// standard input and steps frames so the game reacts. The game's Debug output goes to the console.
/// </summary>
public static class Program
{
	/// <summary>Frames stepped after each command that acts, so the game reacts.</summary>
	public static int FramesBetweenCommands = 3;

	public const string Usage = "commands: click NAME | left | right | drag ITEMS | choose DROPDOWN OPTION | key KEY | pause | resume | wait SECONDS | show | quit";

	/// <summary>Arguments: --save DIR; --offline (no network reachable); --sponsor (a sponsor campaign runs).</summary>
	public static void Main(string[] args)
	{
		Application.internetReachability = Array.IndexOf(args, "--offline") >= 0 ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		SponsorCampaigns.Active = Array.IndexOf(args, "--sponsor") >= 0;
		Start(SaveDir(args));
		Console.WriteLine(Usage);
		string line;
		while ((line = Console.ReadLine()) != null && Execute(line)) { }
	}

	/// <summary>The save folder: --save DIR, else $GAME_SAVE_DIR, else "save" beside the program.</summary>
	public static string SaveDir(string[] args)
	{
		int i = Array.IndexOf(args, "--save");
		if (i >= 0 && i + 1 < args.Length) return Path.GetFullPath(args[i + 1]);
		string env = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
		return Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "save") : env);
	}

	/// <summary>Sets persistentDataPath, installs the ad SDK stand-in, registers the scene builders and loads the first scene.</summary>
	public static void Start(string saveDir)
	{
		Directory.CreateDirectory(saveDir);
		Application.persistentDataPath = saveDir;
		FreeWheelNativeController.Install();
		Scenes.RegisterAll();
		SceneManager.LoadScene(Scenes.First);
		Engine.Step(FramesBetweenCommands);
	}

	/// <summary>Runs one command line; false once the game should end (quit, or the game called Application.Quit).</summary>
	public static bool Execute(string line)
	{
		string[] words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		try
		{
			switch (words[0].ToLowerInvariant())
			{
				case "click": Act(() => Click(arg)); break;
				case "left": Act(() => Click("Left")); break;
				case "right": Act(() => Click("Right")); break;
				case "drag": Act(() => Drag(int.Parse(arg))); break;
				case "choose": Act(() => Choose(arg)); break;
				case "key": Act(() => Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true))); break;
				case "pause": Act(() => Engine.SetPaused(true)); break;
				case "resume": Act(() => Engine.SetPaused(false)); break;
				case "wait": Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
				case "show": Console.WriteLine(Show()); break;
				case "quit": return false;
				default: Console.WriteLine(Usage); break;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("error: " + e);
		}
		if (Application.QuitCalled)
		{
			Console.WriteLine("the game quit");
			return false;
		}
		return true;
	}

	static void Act(Action a)
	{
		a();
		Engine.Step(FramesBetweenCommands);
	}

	/// <summary>Invokes onClick of the Button on the active object named <paramref name="name"/> (the newest if several).</summary>
	public static bool Click(string name)
	{
		var button = UnityEngine.Object.FindObjectsOfType<Button>().LastOrDefault(b => b.gameObject.name == name);
		if (button == null)
		{
			Console.WriteLine("no button " + name + " on screen");
			return false;
		}
		if (!button.enabled || !button.IsInteractable())
		{
			Console.WriteLine(name + " is not clickable now");
			return false;
		}
		if (Covered(button))
		{
			Console.WriteLine(name + " is covered");
			return false;
		}
		button.onClick.Invoke();
		return true;
	}

	/// <summary>
	/// True when a tap would not reach the button: the event system gives a tap to the top-most graphic, so an
	/// open overlay that covers the screen hides every button but its own and those drawn above it.
	/// </summary>
	static bool Covered(Button button)
	{
		var top = UnityEngine.Object.FindObjectsOfType<Canvas>()
			.LastOrDefault(c => c.transform.parent == null && c.name.EndsWith("OverlayCanvas(Clone)"));
		return top != null && button.transform.root != top.transform && !button.GetComponentInParent<Canvas>().overrideSorting;
	}

	/// <summary>A finger drag across the scroll rect on screen by <paramref name="items"/> items (negative: back), then the release.</summary>
	public static void Drag(int items)
	{
		var rect = UnityEngine.Object.FindObjectOfType<ScrollRect>();
		if (rect == null)
		{
			Console.WriteLine("nothing to drag on screen");
			return;
		}
		var handler = rect.GetComponent<BDragEventHandler>();
		handler.OnDrag(new UnityEngine.EventSystems.PointerEventData(null));
		rect.horizontalNormalizedPosition += items * 0.8f / (rect.content.childCount - 1);
		Engine.Step();
		handler.OnEndDrag(new UnityEngine.EventSystems.PointerEventData(null));
	}

	/// <summary>Picks the option named in <paramref name="arg"/> ("DROPDOWN OPTION") in the dropdown on screen.</summary>
	public static void Choose(string arg)
	{
		string[] words = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		var dropdown = UnityEngine.Object.FindObjectsOfType<Dropdown>().LastOrDefault(d => d.gameObject.name == words[0]);
		int option = dropdown == null || words.Length < 2 ? -1 : dropdown.options.FindIndex(o => o.text == words[1]);
		if (option < 0)
			Console.WriteLine("no such dropdown or option: " + arg);
		else
			dropdown.value = option;
	}

	/// <summary>Scene, game state, score, best, coins, keys, player cell and shield, trail, boost badge, open overlays and the buttons a tap reaches.</summary>
	public static string Show()
	{
		var p = Player.PlayerBlock;
		var b = Player.CurrentBoostBadge;
		var overlays = UnityEngine.Object.FindObjectsOfType<Canvas>()
			.Where(c => c.transform.parent == null && c.name.EndsWith("(Clone)")).Select(c => c.name);
		var buttons = UnityEngine.Object.FindObjectsOfType<Button>()
			.Where(b => b.enabled && b.IsInteractable() && !Covered(b)).Select(b => b.name).Distinct();
		return "scene " + SceneManager.GetActiveScene().name
			+ " | state " + BGameStateManager.CurrentGameState
			+ " | env " + EnvironmentManager.CurrentEnvironment
			+ " | score " + ScoreManager.CurrentScore + " best " + ScoreManager.BestScore
			+ " | coins " + Player.CoinCount + " keys " + Player.KeyCount
			+ " | player " + (p == null ? "-" : p.x + "," + p.y + (p.ShieldActive ? " shielded" : ""))
			+ " | trail " + Player.CurrentTrail
			+ " | badge " + (b == null ? "-" : b.Type + " uses " + b.RemainingUses + (b.IsFullyCharged ? " charged" : " charging"))
			+ "\noverlays: " + string.Join(", ", overlays)
			+ "\nbuttons: " + string.Join(", ", buttons);
	}
}
