/*
 * Builds every scene in code: RegisterAll maps each scene name to a builder method, and
 * Program.Start calls it before loading First. Each builder creates objects through Go, which
 * keeps root objects inactive in the shared roots list while the builder fills inspector fields,
 * adds listeners and loads prefabs and clips from Resources. The builder then calls Wake, which
 * activates those roots together so the scripts wake with their fields already set. Every builder
 * shown ends with Wake, so roots is empty between scene builds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes, written as code instead of scene assets: each builder makes the objects, tags, names and
/// inspector fields that its scripts look up or bind. Registered with the engine stand-in's SceneManager.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Program.Start loads this name, so it must stay equal to the name RegisterAll gives the
	/// Bootup builder.
	/// </summary>
	public const string First = "Bootup";
	/// <summary>Seconds the boot video and the story animation play before their end event.</summary>
	public static float BootVideoLength = 2f, StoryLength = 8f;

	/// <summary>
	/// Roots created by Go that are waiting for Wake; shared by all builders and emptied by each
	/// Wake.
	/// </summary>
	static readonly List<GameObject> roots = new List<GameObject>();

	public static void RegisterAll()
	{
		// These strings are the scene names scripts load by; Story's tap and clip end, for
		// example, pass "Title".
		SceneManager.Register(First, Bootup);
		SceneManager.Register("Story", Story);
		SceneManager.Register("Title", Title);
		SceneManager.Register("Collection", Collection);
		SceneManager.Register("Gameplay", Gameplay);
		SceneManager.Register("Credits", Credits);
	}

	/// <summary>Splashes, the boot video, the ad SDK controller and the save load (BGameStateManager.Start in Title state).</summary>
	public static void Bootup()
	{
		// No audio manager here: Manager(false) adds only the game state manager and its clips.
		Manager(false);
		Go("FreeWheelController").AddComponent<FreeWheelController>();
		var canvas = Canvas("BootupCanvas");
		var flow = canvas.AddComponent<BBootupFlowManager>();
		flow.CFSplash = Go("CFSplash", canvas, active: false, ui: true);
		flow.TMSSplash = Go("TMSSplash", canvas, active: false, ui: true);
		flow.AdDisclaimer = Go("AdDisclaimer", canvas, active: false, ui: true);
		flow.SponsorSplash = Go("SponsorSplash", canvas, active: false, ui: true);
		// Btn activates children at once, so the skip button is switched off right after being
		// wired to SkipToNext.
		flow.SkipButton = Btn("SkipButton", canvas, flow.SkipToNext).gameObject;
		flow.SkipButton.SetActive(false);
		// With a null argument ClipEnd calls SendMessage without a parameter; the canvas object
		// carries BBootupFlowManager, so its OnCnVidEnded receives the end of the boot video.
		ClipEnd(canvas, BootVideoLength, "OnCnVidEnded", null);
		Wake();
	}

	/// <summary>The story: fades in, a tap (or its end) goes to Title.</summary>
	public static void Story()
	{
		Manager(false);
		var story = Canvas("StoryCanvas");
		story.AddComponent<BStoryFadeIn>();
		var skip = story.AddComponent<BTapToSkipScene>();
		// The tap and the clip end both reach SkipToNextScene with "Title": the button calls it
		// directly, and ClipEnd sends it by message to the story canvas, where BTapToSkipScene
		// sits.
		Btn("SkipToNextScene", story, () => skip.SkipToNextScene("Title"));
		ClipEnd(story, StoryLength, "SkipToNextScene", "Title");
		Wake();
	}

	/// <summary>Title: intro, Play, options, more games, legal pages in the web view, quit prompt.</summary>
	public static void Title()
	{
		// Manager returns the GameManager root, so the game center manager shares that object with
		// the state and audio managers.
		Manager(true).AddComponent<BGameCenterManager>();
		Go("WebView");
		var canvas = Canvas("TitleCanvas");
		var ui = Go("Title", canvas, ui: true);
		ui.AddComponent<BWidgetLauncher>();
		var title = ui.AddComponent<BTitleCallback>();
		title.BlackBG = Go("BlackBG", canvas, active: false, ui: true);
		// the dimmer behind the web view is drawn above every overlay
		var dimmer = title.BlackBG.AddComponent<Canvas>();
		// Program.Covered skips any button whose parent Canvas has overrideSorting, so
		// DismissWebView stays clickable while an overlay is open.
		dimmer.overrideSorting = true;
		dimmer.sortingOrder = 10;
		Btn("DismissWebView", title.BlackBG, title.DismissWebView);
		title.LogoParent = Go("LogoParent", canvas, active: false, ui: true);
		title.SpotLightAsset = Go("SpotLight", canvas, ui: true);
		// Listeners run in the order given: the forward sound first, then PlayGame.
		title.PlayButton = Animated(Btn("PlayButton", canvas, title.PlayButtonFwdSound, title.PlayGame));
		title.PlayButton.SetActive(false);
		// These names end in OverlayCanvas, so their clones count as covering overlays in
		// Program.Covered; Resources.Load leaves a field null when the prefab is missing.
		title.AgreementPrefab = Prefab("AgreementOverlayCanvas");
		title.SponsorBadgeOverlayPrefab = Prefab("SponsorBadgeOverlayCanvas");
		title.InternetConnectionOverlayPrefab = Prefab("InternetErrorOverlayCanvas");
		title.QuitConfirm = Prefab("QuitConfirmOverlayCanvas");
		var options = Btn("OptionsButton", canvas, title.FireUpsightOptions);
		// The widget launcher's listener is added after FireUpsightOptions, so the options overlay
		// opens second on the same click.
		options.onClick.AddListener(Launcher(options.gameObject, "OptionsOverlayCanvas").LaunchWidget);
		Btn("MoreGames", canvas, title.OpenMoreGames);
		title.InputBlocker = Go("InputBlocker", canvas, ui: true);
		// Made after the title canvas, so its root follows it in the roots list and wakes after
		// it.
		LoadingScreen(true);
		Wake();
	}

	/// <summary>Collection: skins, trails and boost badges to browse, buy and equip; play and home.</summary>
	public static void Collection()
	{
		Manager(true);
		var canvas = Canvas("CollectionCanvas");
		var c = Go("Collection", canvas, ui: true).AddComponent<BCollectionsCallback>();
		var view = Go("ScrollView", c.gameObject, ui: true);
		view.AddComponent<BDragEventHandler>();
		// Program.Drag moves horizontalNormalizedPosition by items × 0.8 / (content children − 1);
		// with six entries, one item is 0.16.
		c.CollectionScrollRect = view.AddComponent<ScrollRect>();
		c.CharactersContent = Go("CharactersContent", view, ui: true);
		c.TrailsContent = Go("TrailsContent", view, ui: true);
		c.BoostsContent = Go("BoostsContent", view, ui: true);
		// The scroll starts on the characters list; the other two contents are only referenced.
		c.CollectionScrollRect.content = c.CharactersContent.GetComponent<RectTransform>();
		var info = Go("BoostInfo", c.gameObject, ui: true).AddComponent<BBoostInfoCallback>();
		info.Container = Go("Container", info.gameObject, ui: true);
		// Only this container gets an explicit size; the other UI objects keep the default
		// RectTransform size.
		info.Container.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 200);
		info.BadgeImage = Go("BadgeImage", info.Container, ui: true);
		info.BadgeImage.AddComponent<Image>();
		info.ReadyParent = Go("ReadyParent", info.Container, ui: true);
		info.UsesText = Txt("UsesText", info.ReadyParent);
		info.NotReadyParent = Go("NotReadyParent", info.Container, active: false, ui: true);
		info.TimerText = Txt("TimerText", info.NotReadyParent);
		info.DecrementUse = Clip("boost_decrement");
		c.BoostInfo = info;
		// The price text is on the button itself: checkCoinCount sets it while the button is hidden.
		var buy = Txt("PurchaseButton", c.gameObject).gameObject.AddComponent<Button>();
		buy.onClick.AddListener(c.PurchaseItem);
		c.PurchaseButton = Animated(buy);
		c.PurchaseButtonCoinImage = Go("CoinImage", c.PurchaseButton, ui: true);
		c.EquipButton = Animated(Btn("EquipButton", c.gameObject, c.EquipItem));
		c.ScrollSound = Clip("collection_scroll");
		c.PurchaseSound = Clip("collection_purchase");
		c.EquipSound = Clip("collection_equip");
		c.Name = Txt("Name", c.gameObject);
		c.Description = Txt("Description", c.gameObject);
		c.SponsorContainer = Go("SponsorContainer", c.gameObject, active: false, ui: true);
		c.SponsorImage = Go("SponsorImage", c.SponsorContainer, ui: true).AddComponent<Image>();
		// Declared first so each lambda captures its variable, which holds the button by the time
		// any click runs; each switch method receives its own tab's button.
		Button chars = null, trails = null, boosts = null;
		chars = Btn("SwitchToCharacters", c.gameObject, () => c.SwitchToCharacters(chars));
		trails = Btn("SwitchToTrails", c.gameObject, () => c.SwitchToTrails(trails));
		boosts = Btn("SwitchToBoosts", c.gameObject, () => c.SwitchToBoosts(boosts));
		// Tab order is characters, trails, boosts.
		c.TabButtons = new[] { Animated(chars), Animated(trails), Animated(boosts) };
		c.PlayButton = Animated(Btn("PlayButton", c.gameObject, c.RestartGame));
		c.HomeButton = Animated(Btn("HomeButton", c.gameObject, c.GoHome));
		c.RaysObject = Go("Rays", c.gameObject, ui: true);
		c.PurchasePfx = Go("PurchasePfx", c.gameObject).AddComponent<ParticleSystem>();
		c.LoadingScreen = LoadingScreen(true);
		Wake();
	}

	/// <summary>Gameplay: camera rig with crane and speed lines, world renderer, input, HUD, tutorial, loading curtains.</summary>
	public static void Gameplay()
	{
		// The MainCamera tag lets Camera.main find this object, which BCameraCreepAndFollow.Go and
		// WillPlayerBeOffScreen rely on.
		var cam = Go("Main Camera", tag: "MainCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		cam.AddComponent<tk2dCamera>();
		cam.AddComponent<BCameraCreepAndFollow>();
		cam.AddComponent<BBackgroundPicker>();
		// The crane and the speed lines start inactive under the camera; the input and loading
		// scripts receive the same objects.
		var crane = Go("Crane", cam, active: false);
		crane.AddComponent<Animator>();
		var lines = Go("SpeedLines", cam, active: false);
		lines.AddComponent<tk2dSprite>();
		Go("Scaffolding", tag: "Scaffolding").AddComponent<BScaffoldingTiler>();
		Go("UICamera", tag: "UICamera").AddComponent<Camera>();
		var curve = Go("Static Behaviours").AddComponent<BInspectorAnimationCurve>();
		curve.Context = "Elevator";
		// The curve runs from 0 to 1 over one unit of time, easing at both ends.
		curve.Curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		Go("FreeWheelController").AddComponent<FreeWheelController>();
		var hazards = Go("Hazards");
		hazards.AddComponent<BProjectileSpawner>();
		var falling = hazards.AddComponent<BIncomingBlockSpawner>();
		falling.ReticulePrefab = Resources.Load<GameObject>("Prefabs/Hazards/Reticule");
		falling.ReticuleAppearSound = Clip("reticule_appear");
		falling.ReticuleWarningSound = Clip("reticule_warning");
		falling.LandingSound = Clip("incoming_land");
		// Clips appends _1 and _2 to the name, so this loads two launch sounds.
		falling.LaunchSounds = Clips("incoming_launch", 2);

		// This GameManager is created after the camera, scaffolding and hazards, and Wake
		// activates roots in creation order.
		var gm = Manager(true);
		gm.AddComponent<BUIInputCallbackManager>();
		// A launcher with no button: only its prefab field is set here.
		Launcher(gm, "ReviveOverlayCanvas");
		gm.AddComponent<BDifficultyManager>();
		var input = gm.AddComponent<BInputManager>();
		input.DoorUnlock = Clip("door_unlock");
		input.DoorOpen = Clip("door_open");
		input.DoorClose = Clip("door_close");
		input.CraneButton = Clip("crane_button");
		input.CraneEnter = Clip("crane_enter");
		input.CraneClamp = Clip("crane_clamp");
		input.CraneRushStart = Clip("crane_rush_start");
		input.CraneRushLoop = Clip("crane_rush_loop");
		input.CraneRushEnd = Clip("crane_rush_end");
		input.CraneExit = Clip("crane_exit");
		input.CraneObject = crane;
		input.SpeedLinesObject = lines;
		input.SpinnerPrefab = Prefab("Spinner");
		var loading = gm.AddComponent<BGameplayLoading>();
		loading.CraneObject = crane;
		loading.CountdownPrefab = Prefab("CountdownCanvas");
		// after the loading script, whose Start picks the environment that these read in theirs
		Go("AmbientParticles", cam).AddComponent<BParticlesTiler>();
		Go("World").AddComponent<BWorldRenderer>();

		var hud = Canvas("HUDCanvas", "HUDCanvas");
		var score = Txt("Score", hud);
		score.text = "0";
		score.gameObject.AddComponent<BUpdateScoreUI>().ScoreText = score;
		var coins = Go("CoinHUD", hud, tag: "CoinHUD", ui: true);
		coins.AddComponent<BUpdateCoinUI>().CoinText = Txt("CoinText", coins);
		var keys = Go("KeyHUD", hud, ui: true);
		(keys.AddComponent<BUpdateKeyUI>().KeyText = Txt("KeyText", keys)).text = "0";
		var pause = Btn("PauseButton", hud);
		// The tag is set on the button's object after Btn has made it, because Btn takes no tag.
		pause.tag = "PauseButton";
		var pauseLauncher = Launcher(pause.gameObject, "PauseOverlayCanvas");
		var pauseCallback = pause.gameObject.AddComponent<BUICallback>();
		// The pause callback receives the launcher as an argument instead of the button calling
		// LaunchWidget itself.
		pause.onClick.AddListener(() => pauseCallback.OpenPauseMenu(pauseLauncher));
		pause.gameObject.AddComponent<BPauseHelper>();
		var debug = Btn("DebugButton", hud);
		var debugLauncher = Launcher(debug.gameObject, "DebugOverlayCanvas");
		// The debug button first opens the pause menu, then launches the debug overlay, so both
		// overlays are open after one click.
		debug.onClick.AddListener(() => { pauseCallback.OpenPauseMenu(pauseLauncher); debugLauncher.LaunchWidget(); });
		var sponsor = Go("Sponsor", hud, ui: true).AddComponent<BGameplaySponsorController>();
		sponsor.SponsorContainer = Go("SponsorContainer", sponsor.gameObject, active: false, ui: true);
		sponsor.SponsorImage = Go("SponsorImage", sponsor.SponsorContainer, ui: true).AddComponent<Image>();
		var tut = Go("Tutorial", hud, ui: true).AddComponent<BTutorialController>();
		tut.Host = Go("Host", tut.gameObject, active: false, ui: true);
		tut.SpeechBubble = Go("SpeechBubble", tut.gameObject, active: false, ui: true);
		tut.BubbleText = Txt("BubbleText", tut.SpeechBubble);
		tut.RefSide = Go("RefSide", tut.gameObject, active: false, ui: true);
		tut.RefBottomParent = Go("RefBottom", tut.gameObject, active: false, ui: true);
		tut.RefBottom1 = Go("RefBottom1", tut.RefBottomParent, ui: true);
		tut.RefBottom2 = Go("RefBottom2", tut.RefBottomParent, active: false, ui: true);
		tut.HandsOnDevice = Go("HandsOnDevice", tut.gameObject, active: false, ui: true);

		var inputCanvas = Canvas("GameplayInputCanvas", "InputCanvas");
		var taps = inputCanvas.AddComponent<BGameplayInputCallbackManager>();
		var blink = Go("TutorialBlink", inputCanvas, ui: true).AddComponent<BTutorialButtonBlink>();
		blink.LeftButton = Go("LeftBlink", blink.gameObject, ui: true).AddComponent<Image>();
		blink.RightButton = Go("RightBlink", blink.gameObject, ui: true).AddComponent<Image>();
		// The names Left and Right match Program's left and right commands; each tap goes to the
		// input handler first, then stops that side's tutorial blink.
		Btn("Left", inputCanvas, taps.OnLeftButtonClicked, blink.StopBlinkLeft);
		Btn("Right", inputCanvas, taps.OnRightButtonClicked, blink.StopBlinkRight);
		// Passing false means the gameplay curtains do not slide out at once; BGameplayLoading
		// holds the screen.
		loading.LoadingScreenImpl = LoadingScreen(false);
		Wake();
	}

	/// <summary>Credits: lines of the credits text scroll up; back goes to Title.</summary>
	public static void Credits()
	{
		Manager(true);
		var canvas = Canvas("CreditsCanvas");
		var scroll = canvas.AddComponent<BCreditTextScroll>();
		scroll.ScrollSpeed = 40f;
		canvas.AddComponent<BCreditsScene>();
		var line = Prefab("CreditLine");
		// One CreditLine prefab serves every kind of credits line and logo.
		scroll.Header1Prefab = scroll.Header2Prefab = scroll.NormalTextPrefab = line;
		scroll.GameLogoPrefab = scroll.DevLogosPrefab = scroll.CNLogoPrefab = line;
		Btn("GoToTitle", canvas, scroll.GoToTitle);
		scroll.LoadingScreen = LoadingScreen(true);
		Wake();
	}

	// ---- pieces shared by the scenes ----

	/// <summary>The GameManager object: game state (app pause, deaths) and, with sound, the audio manager and its clips.</summary>
	static GameObject Manager(bool sound)
	{
		// The GameManager tag is set on every scene's manager, including the silent ones.
		var gm = Go("GameManager", tag: "GameManager");
		var state = gm.AddComponent<BGameStateManager>();
		state.GameOverJingle = Clip("game_over_jingle");
		state.AnnouncerTakeHitVOClips = Clips("announcer_takehit", 3);
		// Bootup and Story pass false and stop here, with no BAudioManager.
		if (!sound) return gm;
		var a = gm.AddComponent<BAudioManager>();
		a.TitleSong = Clip("music_title");
		a.CollectionSong = Clip("music_collection");
		a.ResultsSong = Clip("music_results");
		// Clips numbers from 1, so this loads move_default_1 to move_default_3.
		a.MoveSoundsDefault = Clips("move_default", 3);
		a.MoveSoundsWhoosh = Clips("move_whoosh", 3);
		a.BreakSoundsBlock = Clips("break_block", 3);
		a.BreakSoundsCrystal = Clips("break_crystal", 3);
		a.BreakSoundCrate = Clip("break_crate");
		a.ElevatorBurstSound = Clip("elevator_burst");
		a.MenuWhooshIn = Clip("menu_whoosh_in");
		a.MenuWhooshOut = Clip("menu_whoosh_out");
		return gm;
	}

	/// <summary>Four-panel curtains with the loading text and the input blocker.</summary>
	static BLoadingScreen LoadingScreen(bool slideOutAtStart)
	{
		var canvas = Canvas("LoadingScreen");
		var l = canvas.AddComponent<BLoadingScreen>();
		l.SlideOutImmediately = slideOutAtStart;
		// Four 288-wide panels centred at ±144 and ±432 touch edge to edge and span x from -576 to
		// 576.
		l.CurtainR2 = Curtain("CurtainR2", canvas, 432);
		l.CurtainR1 = Curtain("CurtainR1", canvas, 144);
		l.CurtainL1 = Curtain("CurtainL1", canvas, -144);
		l.CurtainL2 = Curtain("CurtainL2", canvas, -432);
		// The script receives the CanvasGroup added to the text object rather than the Text
		// itself.
		l.LoadingTextCanvasGroup = Txt("LoadingText", canvas).gameObject.AddComponent<CanvasGroup>();
		l.Blocker = Go("Blocker", canvas, ui: true);
		return l;
	}

	static GameObject Curtain(string name, GameObject canvas, float x)
	{
		var c = Go(name, canvas, ui: true);
		var rt = c.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(288, 2048);
		rt.anchoredPosition = new Vector2(x, 0);
		c.AddComponent<Image>();
		return c;
	}

	/// <summary>An inspector prefab that is a Resources JSON prefab (Prefabs/UI/NAME).</summary>
	static GameObject Prefab(string name)
	{
		// Resources.Load returns null when no resource exists at the path.
		return Resources.Load<GameObject>("Prefabs/UI/" + name);
	}

	static BWidgetLauncher Launcher(GameObject on, string prefab)
	{
		// Added to the given object, so a button can carry its launcher next to other callbacks.
		var l = on.AddComponent<BWidgetLauncher>();
		l.WidgetPrefab = Prefab(prefab);
		return l;
	}

	static GameObject Animated(Button b)
	{
		// Returns the object because the fields that take these buttons are GameObjects.
		b.gameObject.AddComponent<Animator>();
		return b.gameObject;
	}

	/// <summary>Stand-in for the scene's clip player: after a fixed time it sends the clip's end event to its object.</summary>
	static void ClipEnd(GameObject on, float seconds, string message, string argument)
	{
		// The component destroys itself after sending its message once.
		var e = on.AddComponent<ClipEnd>();
		e.Length = seconds;
		e.Message = message;
		e.Argument = argument;
	}

	static AudioClip Clip(string name)
	{
		return Resources.Load<AudioClip>("Audio/" + name);
	}

	static AudioClip[] Clips(string name, int count)
	{
		var clips = new AudioClip[count];
		// For count 3 this loads NAME_1, NAME_2 and NAME_3.
		for (int i = 0; i < count; i++) clips[i] = Clip(name + "_" + (i + 1));
		return clips;
	}

	static GameObject Canvas(string name, string tag = null)
	{
		// The ui flag gives the canvas root a RectTransform from creation.
		var go = Go(name, tag: tag, ui: true);
		go.AddComponent<Canvas>();
		return go;
	}

	/// <summary>A button named after what it calls, so `click NAME` finds it.</summary>
	static Button Btn(string name, GameObject parent, params UnityAction[] onClick)
	{
		var go = Go(name, parent, ui: true);
		go.AddComponent<Image>();
		var b = go.AddComponent<Button>();
		// Listeners are added in argument order, which is the order a click invokes them.
		foreach (var call in onClick) b.onClick.AddListener(call);
		return b;
	}

	static Text Txt(string name, GameObject parent)
	{
		return Go(name, parent, ui: true).AddComponent<Text>();
	}

	/// <summary>
	/// A scene object. Roots are made inactive and woken together by <see cref="Wake"/> once every inspector
	/// field is filled, as a loaded scene wakes its objects; children get their own active flag at once.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null, string tag = null, bool active = true, bool ui = false)
	{
		// UI objects are created with a RectTransform, which layout code and Curtain read.
		var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		if (parent == null)
		{
			// A root with active false is left out of roots, so Wake never turns it on.
			go.SetActive(false);
			if (active) roots.Add(go);
		}
		else
		{
			// Passing false keeps the child's local position, rotation and scale instead of
			// keeping its world values.
			go.transform.SetParent(parent.transform, false);
			go.SetActive(active);
		}
		// The tag is applied after activation state, for roots and children alike.
		if (tag != null) go.tag = tag;
		return go;
	}

	static void Wake()
	{
		// Copying and clearing before activation means a root added while these wake goes into the
		// emptied list, not the one being looped over.
		var woken = roots.ToArray();
		roots.Clear();
		foreach (var go in woken) go.SetActive(true);
	}
}
