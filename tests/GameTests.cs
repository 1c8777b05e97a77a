/*
 * Tests in xUnit that play the example scenes. Each test loads a scene with Load, holds keys with
 * Hold or moves objects directly, advances the clock, and asserts on texts, positions, sounds and
 * flags. All tests share static state: the scene's object list, timers, held keys and the quit
 * flag. That is why the assembly turns off parallel test runs and each test begins with a fresh
 * scene load.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.GameObject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	// Loads an example scene; its NPCs wait far off until a test places them.
	static void Load(string scene)
	{
		// Registering again only overwrites the same two builders. The 0.1 s is five steps, so
		// every script's Start and first updates have run before the NPCs are moved.
		Scenes.Register();
		SceneManager.LoadScene(scene);
		Time.Advance(0.1f);
		foreach(GameObject npc in FindGameObjectsWithTag("npc"))
			npc.transform.position = new Vector3(100, 100, 0);
	}

	static void Hold(string key, float seconds, float value = 1)
	{
		// The keys are released afterwards, so each Hold starts with nothing held.
		Input.held[key] = value;
		Time.Advance(seconds);
		Input.held.Clear();
	}

	static string Text(string path) => Find(path).GetComponent<Text>().text;
	static bool Playing(string tag) => FindGameObjectsWithTag(tag).Any(o => o.GetComponent<AudioSource>().isPlaying);

	/// <summary>
	/// The i-th active NPC in creation order; the template under the inactive Prefabs root is never
	/// counted.
	/// </summary>
	static NPCController Npc(int i) => FindGameObjectsWithTag("npc")[i].GetComponent<NPCController>();

	[Fact]
	public void MenuPlaysLoadsScenesAndQuits()
	{
		Load("Main Menu");
		MainMenu menu = Find("Menu").GetComponent<MainMenu>();
		menu.PlaySound();
		menu.Exit();
		Assert.True(Find("Menu").GetComponent<AudioSource>().isPlaying && Application.quit);
		// Reset because the flag is static and would otherwise stay set for later tests.
		Application.quit = false;
		menu.PlayGame();
		Assert.NotNull(Find("Player"));
		menu.Menu();
		Assert.NotNull(Find("Menu"));
	}

	[Fact]
	public void TimerRunsDownToALoss()
	{
		Load("Game");
		Time.Advance(30);
		Assert.Equal("Death in 30s", Text("LifeStatus"));
		// Halfway through the 60 s limit, the bar is half of the 120 height the scene gives it.
		Assert.Equal(60, Find("LifeBar").GetComponent<Image>().rectTransform.sizeDelta.y);
		Time.Advance(30);
		Assert.Equal("You Lost!", Text("ResultTitle"));
		Assert.StartsWith("Look, you died", Text("ResultText"));
		Assert.False(Find("Player").GetComponent<PlayerController>().enabled);
	}

	[Fact]
	public void InfectingTheGoalWinsBeforeAndAfterTheSpeedUp()
	{
		// The second pass acts after 40 s, past the point at 38.4 s where the music test sees the
		// speed-up.
		foreach(float wait in new[] { 0f, 40f })
		{
			Load("Game");
			Time.Advance(wait);
			// (0,1,0) is the cough area's centre while the player faces up, so a 0.1 s cough
			// reaches all five.
			for(int i = 0; i < 5; i++)
				Npc(i).transform.position = new Vector3(0, 1, 0);
			Hold("j", 0.1f);
			Time.Advance(40 - wait);
			Assert.Equal("You Won! None remain Infected: 5", Text("ResultTitle") + " " + Text("Remain") + " " + Text("Infected"));
			Assert.True(Playing("Victory"));
			Assert.Null(Find("Music") ?? Find("Speed"));
		}
	}

	[Fact]
	public void VerticalThrustsAlongTheFacingAndHorizontalTurnsClockwise()
	{
		Load("Game");
		Transform player = Find("Player").transform;
		// A half-held Vertical for a full second must leave the player where it was.
		Hold("Vertical", 1, 0.5f);
		Assert.Equal(Vector3.zero, player.position);
		// 0.3 s is 15 steps; the later check of x = y with x > 3 means the facing ended 45°
		// clockwise of up.
		Hold("Horizontal", 0.3f);
		Hold("Vertical", 1);
		Vector3 moved = player.position;
		Assert.True(moved.x > 3 && System.Math.Abs(moved.x - moved.y) < 0.01f);
		// With nothing held, the player must not drift.
		Time.Advance(0.1f);
		Assert.Equal(moved, player.position);
	}

	[Fact]
	public void CoughInfectsForItsDurationThenCoolsDown()
	{
		Load("Game");
		NPCController npc = Npc(0);
		// Distance 0.5 from the cough centre (0,1) is under the sum of the radii, 1 + 0.5.
		npc.transform.position = new Vector3(0, 1.5f, 0);
		Hold("j", 0.02f);
		Assert.True(Find("Cough") != null && Playing("cough") && Playing("reaction") && npc.infected);
		Assert.StartsWith("sick", npc.GetComponent<SpriteRenderer>().sprite.name);
		// After the 1 s cough time, the cough object is no longer active.
		Time.Advance(1);
		Assert.Null(Find("Cough"));
		// The 3 s cooldown counts from the cough. At 0.02 + 1 + 1.9 = 2.92 s, pressing j still
		// does nothing; 0.2 s later it coughs again.
		Hold("j", 1.9f);
		Assert.Null(Find("Cough"));
		Hold("j", 0.2f);
		Assert.NotNull(Find("Cough"));
	}

	[Fact]
	public void SneezeFliesAheadUntilItHitsOrTwoSecondsPass()
	{
		Load("Game");
		NPCController npc = Npc(0);
		Hold("l", 0.02f);
		Transform sneeze = Find("Sneeze(Clone)").transform;
		Assert.Equal(new Vector3(0, 1, 0), sneeze.position);
		Time.Advance(1.9f);
		// Over 19 units in 1.92 s, straight along the player's facing.
		Assert.True(sneeze.position.x == 0 && sneeze.position.y > 19);
		Time.Advance(0.2f);
		Assert.Null(Find("Sneeze(Clone)"));
		// Three units ahead of the player, in the sneeze's path.
		npc.transform.position = new Vector3(0, 4, 0);
		Hold("l", 0.5f);
		Assert.True(npc.infected && Find("Sneeze(Clone)") == null);
	}

	[Fact]
	public void VomitInfectsWhoComesInAndStaysForItsDuration()
	{
		Load("Game");
		NPCController npc = Npc(0);
		Hold("k", 0.02f);
		// z is 2 here, but contact only compares x and y.
		Assert.Equal(new Vector3(0, 1, 2), Find("Vomit(Clone)").transform.position);
		Time.Advance(1);
		npc.transform.position = new Vector3(1, 1, 0);
		// At 4.82 s the vomit is still there; by 5.12 s its 5 s duration has run out.
		Time.Advance(3.8f);
		Assert.True(npc.infected && Find("Vomit(Clone)") != null);
		Time.Advance(0.3f);
		Assert.Null(Find("Vomit(Clone)"));
	}

	[Fact]
	public void SuspicionGrowsWithActionsByDistanceAndDrivesNpcsAway()
	{
		Load("Game");
		NPCController npc = Npc(0);
		// Suspicion adds up across the rows: 2 after the vomit 4 units away, 14 after the sneeze
		// at 0.5, and 20 after the cough at 0.5. The suspicious sprite shows at 14 and gives way
		// to the alarm sprite at 20.
		foreach((string key, float x, float y, float suspicion, bool suspicious, bool alarm) in new[] { ("k", 4f, 0f, 2f, false, false), ("l", 0, -0.5f, 14, true, false), ("j", 0, -0.5f, 20, false, true) })
		{
			npc.transform.position = new Vector3(x, y, 0);
			Hold(key, 0.02f);
			Assert.Equal((suspicion, suspicious, alarm), (npc.suspicion, npc.suspiciousSprite.activeSelf, npc.alarmSprite.activeSelf));
		}
		// Once alarmed, the NPC is below y = -3 within 0.1 s.
		Time.Advance(0.1f);
		Assert.True(npc.transform.position.y < -3);
	}

	[Fact]
	public void CameraMovesOnlyByHowFarThePlayerIsOutsideItsBox()
	{
		Load("Game");
		Transform player = Find("Player").transform, camera = Find("Main Camera").transform;
		// (3,-2) is within 4 in x and 3 in y of the camera, so the camera stays put.
		player.position = new Vector3(3, -2, 0);
		Time.Advance(0.02f);
		Assert.Equal(new Vector3(0, 0, -20), camera.position);
		// (7,-5) is 3 past x = 4 and 2 past y = -3, so the camera moves by exactly (3,-2) and
		// keeps its z.
		player.position = new Vector3(7, -5, 0);
		Time.Advance(0.02f);
		Assert.Equal(new Vector3(3, -2, -20), camera.position);
	}

	[Fact]
	public void MusicBuildsUpLayerByLayerThenSpeedsUp()
	{
		Load("Game");
		AudioSource[] layers = FindGameObjectsWithTag("music").Select(o => o.GetComponent<AudioSource>()).ToArray();
		// By 2.4 s three layers are at 0.5; by 21.6 s all but layer 4 are; at 38.4 s Music is gone
		// and Speed plays.
		Time.Advance(2.4f);
		Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 0, 0, 0, 0, 0, 0, 0 }, layers.Select(l => l.volume));
		Time.Advance(19.2f);
		Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 0.5f, 0, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f }, layers.Select(l => l.volume));
		Time.Advance(16.8f);
		Assert.True(Find("Music") == null && Find("Speed").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void RestartButtonAndRestartLevelStartANewRound()
	{
		foreach(bool button in new[] { false, true })
		{
			Load("Game");
			// Kept so the test can check that the restart builds fresh NPCs instead of keeping
			// this one.
			GameObject npc = FindWithTag("npc");
			Time.Advance(10);
			if(button)
				Find("Canvas").transform.Find("EndMenu").GetComponent<Restart>().RestartGame();
			else
				Find("GameController").GetComponent<GameController>().restartLevel();
			Time.Advance(0.1f);
			Assert.Equal("Death in 60s", Text("LifeStatus"));
			Assert.DoesNotContain(npc, FindGameObjectsWithTag("npc"));
		}
	}
}
