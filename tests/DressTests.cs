/*
 * Drives the Title and Gameplay scenes through button clicks and stepped time, then checks what is
 * heard and shown: music and ambience per scene and environment, mute settings, the parallax layer
 * and scaffolding tiles that follow the camera, the pooled break, crystal and crate effects,
 * game-over audio, the prize lights and the portal button. Title and Play write a save past the
 * agreement and the tutorial, so Title's Play opens Collection and Collection's Play starts a run.
 * Audio is found by its BAudioType and matched against clips loaded for the current environment.
 * Blocks are placed next to the player so that one move input reaches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Audio (J24) and scene dressing (J27) in the Title and Gameplay scenes.</summary>
public class DressTests : GameTest
{
	/// <summary>
	/// Assumes every AudioSource in the scene carries a BAudioType; a source without one makes the
	/// lookup fail on .Type.
	/// </summary>
	static AudioSource[] Sources(AudioType t) => Object.FindObjectsOfType<AudioSource>().Where(s => s.GetComponent<BAudioType>().Type == t).ToArray();
	/// <summary>
	/// Loads from Audio/&lt;current environment&gt;/&lt;name&gt;, so the same name gives a
	/// different clip once the environment changes; sources are matched to it with ==.
	/// </summary>
	static AudioClip EnvClip(string name) => Resources.Load<AudioClip>("Audio/" + EnvironmentManager.CurrentEnvironment + "/" + name);
	static PlayerBlock P => Player.PlayerBlock;

	/// <summary>A save past the agreement and the tutorial, then Title through its intro.</summary>
	static void Title()
	{
		Player.HasSeenAgreement = true;
		ChunkGenerator.GenerateTutorial = false;
		SaveLoadManager.Save();
		Load("Title", 3f);
	}

	/// <summary>Title's Play leads to Collection once the tutorial is done; its Play starts the game.</summary>
	static void Play()
	{
		Title();
		Click("PlayButton", 3f);
		Click("PlayButton");
		RunUntil(() => BGameStateManager.CurrentGameState == GameState.Gameplay);
	}

	/// <summary>Puts <paramref name="b"/> beside the player, on its row, with nothing above it.</summary>
	static T Beside<T>(T b) where T : Block
	{
		// Clears four cells in column b.x, from the player's row up to three rows above it. For
		// example, with P.y = 10, rows 10 to 13 are emptied before the block goes in, so nothing
		// stands above it.
		for (uint y = P.y; y <= P.y + 3; y++) World.Instance.RemoveBlock(World.Instance[b.x, y]);
		World.Instance.AddBlock(b);
		// The block is added to the world first and only then given a visual; the portal test
		// reads the object that CreateVisual returns.
		b.CreateVisual();
		return b;
	}

	[Fact]
	public void J24_MusicPerSceneAndEnvironment_IntroThenLoop_SfxAmbienceAndMute()
	{
		Title();
		var title = Sources(AudioType.Music).Single();
		Assert.Same(BAudioManager.Instance.TitleSong, title.clip);
		Assert.True(title.loop && title.isPlaying);
		Click("PlayButton", 3f);
		Assert.Same(BAudioManager.Instance.CollectionSong, Sources(AudioType.Music).Single().clip);
		Click("PlayButton");
		var seen = new List<GameEnvironment>();
		// Round 0 runs unmuted, breaks a block, mutes both channels from the pause menu and
		// restarts. Round 1 checks that the mutes carry into the new run and stops before pausing
		// again. The two environments seen must differ.
		for (int round = 0; round < 2; round++)
		{
			RunUntil(() => Sources(AudioType.Music).Any(s => s.clip == EnvClip("music_gameplay")));
			var env = EnvironmentManager.CurrentEnvironment;
			seen.Add(env);
			// While the intro plays, the intro source and the loop source exist side by side.
			Assert.Equal(2, Sources(AudioType.Music).Length);
			var intro = Sources(AudioType.Music).Single(s => s.clip == EnvClip("music_gameplay_intro"));
			var loop = Sources(AudioType.Music).Single(s => s.clip == EnvClip("music_gameplay"));
			Assert.True(intro.isPlaying && !intro.loop && loop.loop);
			Assert.Equal(round == 1, loop.mute && intro.mute);
			// The loop is due at this fraction of the intro's length. For example, a fraction of
			// 0.8 and a 10 s intro give 8 s, so the loop is still at time 0 after 7.9 s and has
			// advanced after 8.1 s. Time is counted from the moment RunUntil saw the loop clip.
			float loopStart = BAudioManager.GameplaySongIntroPercents[env] * intro.clip.length;
			Engine.Run(loopStart - 0.1f);
			Assert.Equal(0f, loop.time);
			Engine.Run(0.2f);
			Assert.True(loop.time > 0f);
			// Once the state reaches Gameplay, the intro source is gone and the loop source is the
			// only music left.
			RunUntil(() => BGameStateManager.CurrentGameState == GameState.Gameplay);
			Assert.Same(loop, Sources(AudioType.Music).Single());
			var ambience = Sources(AudioType.Sfx).Single(s => s.clip == EnvClip("ambience"));
			Assert.True(ambience.loop && ambience.isPlaying);
			Assert.Equal(round == 1, ambience.mute);
			if (round == 1) break;

			Beside(new BreakableBlock(P.x - 1, P.y));
			Click("Left", 0f);
			// The break sound is any Sfx source whose clip is one of BreakSoundsBlock; the lambda
			// is re-evaluated on each poll.
			Func<AudioSource> breakSound = () => Sources(AudioType.Sfx).SingleOrDefault(s => BAudioManager.Instance.BreakSoundsBlock.Contains(s.clip));
			RunUntil(() => breakSound() != null, 2f);
			var shot = breakSound();
			Assert.False(shot.loop || shot.mute);
			Engine.Run(shot.clip.length + 0.1f);
			// Unity's == reports a destroyed object as null, so this shows the one-shot source is
			// removed after its clip has played.
			Assert.True(shot == null);

			Click("PauseButton", 1f);
			Click("MuteMusic");
			Click("MuteSfx");
			// Muting silences the sources without stopping the loop.
			Assert.True(loop.mute && ambience.mute && loop.isPlaying);
			Click("Restart");
			RunUntil(() => BGameStateManager.CurrentGameState == GameState.Loading);
		}
		Assert.NotEqual(seen[0], seen[1]);
	}

	/// <summary>Every scaffolding tile stays within the reach that BRepositionWhenFarFromCam keeps it to.</summary>
	static void AssertTilesAroundCamera()
	{
		var cam = Camera.main.transform.position;
		foreach (var t in Object.FindObjectsOfType<BRepositionWhenFarFromCam>())
		{
			// The limits are 1.5 × 384 = 576 across and 1.5 × 683 = 1024.5 up and down. 3 × 384 =
			// 1152 and 3 × 683 = 2049 are the steps by which tiles are expected to jump in the
			// dressing test.
			Assert.InRange(t.transform.position.x - cam.x, -1.5f * 384, 1.5f * 384);
			Assert.InRange(t.transform.position.y - cam.y, -1.5f * 683, 1.5f * 683);
		}
	}

	[Fact]
	public void J27_GameplayDressingFollowsCamera_BreakEffectFromPoolShakesAndGoesBack()
	{
		Play();
		var cam = Camera.main.transform;
		var far = Object.FindObjectsOfType<BParallaxWithCamMovement>().Single();
		// The far parallax layer is a grandchild of the camera, so it rides with the camera and
		// only its local offset shows the parallax.
		Assert.Same(cam, far.transform.parent.parent);
		Assert.Equal(9, Object.FindObjectOfType<BParticlesTiler>().transform.childCount);
		var tiles = Object.FindObjectsOfType<BRepositionWhenFarFromCam>();
		Assert.Equal(9, tiles.Length);
		AssertTilesAroundCamera();
		Vector3 camAt = cam.position, farAt = far.transform.localPosition;
		var tilesAt = tiles.Select(t => t.transform.position).ToArray();
		var scaffolding = GameObject.FindGameObjectWithTag("Scaffolding");

		Beside(new BreakableBlock(P.x + 1, P.y));
		Click("Right", 0f);
		GameObject pfx = null;
		// The assignment inside the lambda keeps the found effect. Only an effect with no parent
		// counts, because an effect that is still pooled sits under the "Pool" object.
		RunUntil(() => (pfx = Object.FindObjectsOfType<BFadeOutOverAnim>().FirstOrDefault(f => f.transform.parent == null)?.gameObject) != null, 2f);
		// The break pool must start with 5, since taking one leaves 4 and returning it gives 5
		// again.
		Assert.Equal(4, PfxPoolManager.BreakPoolCount);
		// The scaffolding shake is an iTween component on the scaffolding object; after the second
		// has run, the scaffolding must be back at the origin.
		Assert.NotNull(scaffolding.GetComponent<iTween>());
		Engine.Run(1f);
		Assert.False(pfx.activeSelf);
		Assert.Equal("Pool", pfx.transform.parent.name);
		Assert.Equal(5, PfxPoolManager.BreakPoolCount);
		Assert.True(scaffolding.transform.position.magnitude < 0.01f);

		var moved = cam.position - camAt;
		Assert.True(moved.magnitude > 1f);
		// The far layer moves 0.05 of the camera's travel the other way. For example, a camera
		// move of +200 in x shifts its local x by -10. The 2 is the decimal precision of the
		// comparison.
		Assert.Equal(farAt.x - 0.05f * moved.x, far.transform.localPosition.x, 2);
		Assert.Equal(farAt.y - 0.05f * moved.y, far.transform.localPosition.y, 2);
		for (int i = 0; i < 9; i++)
		{
			var d = tiles[i].transform.position - tilesAt[i];
			// Tiles may only have jumped by whole multiples of the tile steps. A move of -2049 in
			// y gives a remainder of -0, which passes at 2 decimals.
			Assert.Equal(0f, d.x % 1152f, 2);
			Assert.Equal(0f, d.y % 2049f, 2);
		}
		AssertTilesAroundCamera();
	}

	[Fact]
	public void SecretRoom_MusicSwitchesOnOneSource_BackgroundReplaced_TilesFollowJump_CrateEffectFromItsPool()
	{
		Play();
		var loop = Sources(AudioType.Music).Single();
		var far = Object.FindObjectOfType<BParallaxWithCamMovement>();
		Click("DebugButton", 0.5f);
		Click("SecretRoom");
		// The secret-room music is expected on the same music source that was already playing, not
		// on a new one.
		RunUntil(() => loop.clip == Resources.Load<AudioClip>("Audio/Secret/music_gameplay"));
		Engine.Step(3);
		Assert.Same(loop, Sources(AudioType.Music).Single());
		Assert.True(loop.isPlaying && World.InSpecial);
		// The old far layer is destroyed (null by Unity's ==), and a new one is parented under the
		// camera.
		Assert.True(far == null);
		Assert.Same(Camera.main.transform, Object.FindObjectsOfType<BParallaxWithCamMovement>().Single().transform.parent.parent);
		AssertTilesAroundCamera();
		// PoolHandle is null once an effect has been returned (see the pooled-effects test). Here
		// it is read on a crate effect that was just taken, and its Count is checked.
		Assert.Equal(5, PfxPoolManager.GetCratePfx().GetComponent<BFadeOutOverAnim>().PoolHandle.Count);
	}

	[Fact]
	public void PooledEffectsComeBackAndAreReusedRetintedAndFadedAgain()
	{
		Play();
		var first = PfxPoolManager.GetBreakPfx();
		var sprite = first.GetComponent<tk2dSprite>();
		var fade = first.GetComponent<BFadeOutOverAnim>();
		// Taking one effect from a pool of 5 leaves 4.
		Assert.Equal(4, PfxPoolManager.BreakPoolCount);
		Engine.Run(1f);
		Assert.False(first.activeSelf);
		Assert.Equal(fade.FadeOutColor, sprite.color);
		// A returned effect keeps its faded tint and has no pool handle.
		Assert.Null(fade.PoolHandle);
		var all = Enumerable.Range(0, 5).Select(_ => PfxPoolManager.GetBreakPfx()).ToArray();
		Assert.Contains(first, all);
		// Taking all 5 empties the pool. The first effect is reused and re-tinted to the prefab's
		// colour, so the tint is reset on reuse rather than on return.
		Assert.Equal(0, PfxPoolManager.BreakPoolCount);
		Assert.Equal(PrefabCache.CurrentCache.BreakPfx.GetComponent<tk2dSprite>().color, sprite.color);
		// With the pool empty, a sixth effect is made new; after it and the five others return,
		// the pool holds 6.
		var sixth = PfxPoolManager.GetBreakPfx();
		Assert.DoesNotContain(sixth, all);
		Engine.Run(1f);
		Assert.Equal(6, PfxPoolManager.BreakPoolCount);
		Assert.Equal(fade.FadeOutColor, sprite.color);

		var crystal = PfxPoolManager.GetCrystalPfx();
		Assert.True(crystal.activeSelf);
		Engine.Run(1.5f);
		Assert.False(crystal.activeSelf);
		Assert.Equal("Pool", crystal.transform.parent.name);
	}

	[Fact]
	public void GameOver_PausesThenStopsMusicAndAmbience_ResultsSong_AdMutesAllThenRestores_PrizeLightsBlinkInARow()
	{
		Player.CoinCount = 200;
		Play();
		var loop = Sources(AudioType.Music).Single();
		var ambience = Sources(AudioType.Sfx).Single(s => s.clip == EnvClip("ambience"));
		// Pushes the camera's target row 30 block heights on. The test relies on this to end the
		// run and reach Purgatory.
		Camera.main.GetComponent<BCameraCreepAndFollow>().TargetRow += 30 * GameplayCameraSettings.BlockSize;
		RunUntil(() => BGameStateManager.CurrentGameState == GameState.Purgatory);
		// In Purgatory the music has stopped playing but the ambience has not.
		Assert.False(loop.isPlaying);
		Assert.True(ambience.isPlaying);
		RunUntil(() => Sources(AudioType.Music).Any(s => s.clip == BAudioManager.Instance.ResultsSong));
		Engine.Step();
		// One step after the results song appears, both old sources are destroyed.
		Assert.True(loop == null && ambience == null);
		var results = Sources(AudioType.Music).Single();
		Assert.True(results.isPlaying && results.loop);
		Assert.Equal(0.4f, results.volume);

		bool clicked = false;
		// Program.Click returns whether the click landed. The clicked || part stops further clicks
		// once one has succeeded, and the 5 s limit bounds the retries.
		RunUntil(() => clicked || (clicked = Program.Click("EarnAd")), 5f);
		// While the ad runs, every source is muted, including the results song.
		Assert.All(Object.FindObjectsOfType<AudioSource>(), s => Assert.True(s.mute));
		RunUntil(() => !results.mute, 10f);

		Click("WinAPrize", 2f);
		var lights = Object.FindObjectOfType<BLightsBlinker>().LightsToBlink;
		int changes = 0, lit = -1;
		// The step comes after each check, so 60 frames are checked and the first one before any
		// step.
		for (int f = 0; f < 60; f++, Engine.Step())
		{
			// Lights come in pairs (2i, 2i+1). In each pair exactly one is on, and on.Single()
			// requires exactly one pair to show its odd light.
			var on = Enumerable.Range(0, 2).Where(i => lights[2 * i + 1].activeSelf).ToArray();
			Assert.All(Enumerable.Range(0, 2), i => Assert.NotEqual(lights[2 * i].activeSelf, lights[2 * i + 1].activeSelf));
			// lit starts at -1, so the first frame counts as a change. Four to six changes in 60
			// frames means the lit pair alternates a few times.
			if (on.Single() != lit) changes++;
			lit = on[0];
		}
		Assert.InRange(changes, 4, 6);
	}

	[Fact]
	public void PortalButtonIsPressedDownWhenThePlayerJumpsUnderIt()
	{
		Play();
		var pad = Beside(new TraversableBlock(P.x + 1, P.y));
		var portal = new PortalBlock(pad.x, pad.y + 1);
		World.Instance.AddBlock(portal);
		// The button is the first child of the portal's visual; its height is recorded before the
		// jump.
		var button = portal.CreateVisual().transform.GetChild(0);
		float y = button.position.y;
		Click("Right", 0.5f);
		// Half a second after the move, the button's sprite is squashed to between 0.5 and 0.6 in
		// y and has moved down by 38 to 47 units. No BDepressButton is on the button at that
		// point.
		Assert.InRange(button.GetComponent<tk2dSprite>().scale.y, 0.5f, 0.6f);
		Assert.InRange(y - button.position.y, 38f, 47f);
		Assert.Null(button.GetComponent<BDepressButton>());
	}
}
