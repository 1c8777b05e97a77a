// The start, doing the host's part: it builds the two scenes (what a scene file would hold) and
// plays them from typed commands; see README.md.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Reads commands from standard input and plays the game one command at a time. 'keys' holds inputs
// for some seconds, 'click' calls a named method on an object's components, and 'show' prints
// objects with their state. Scenes.Register puts both scene builders into the build settings, and
// LoadScene then runs the menu's builder. After each command that succeeds, a status line gives
// the active scene, the game clock and every visible text. The loop ends when a script calls
// Application.Quit or input runs out, and the invariant culture keeps parsed and printed numbers
// on '.' decimals.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scenes.Register();
SceneManager.LoadScene("Main Menu");
string line;
// A lazy query: each use re-reads SceneManager.objects, so after a scene load it lists the new
// scene's active objects.
var active = SceneManager.objects.Where(o => o.activeInHierarchy);
while(!Application.quit && (line = Console.ReadLine()) != null)
{
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if(words.Length == 0)
		continue;
	try
	{
		switch(words[0])
		{
			case "keys":
				// 'keys 0.5 Vertical=1 j' holds Vertical and j at 1 for 0.5 s, which Time.Advance
				// rounds to 25 steps of 0.02 s; the keys are released afterwards so they do not
				// carry into the next command. A missing seconds word or a bad number throws and
				// is reported by the catch below.
				float seconds = float.Parse(words[1]);
				foreach(string[] key in words.Skip(2).Select(w => w.Split('=')))
					Input.held[key[0]] = key.Length > 1 ? float.Parse(key[1]) : 1;
				Time.Advance(seconds);
				Input.held.Clear();
				break;
			case "click":
				// Matches an active object by its name or by its slash-separated path from the
				// root.
				GameObject button = GameObject.Find(words[1]) ?? throw new ArgumentException("no such active object: " + words[1]);
				// Every component with a public method of that name gets the call with no
				// arguments; components without one are skipped.
				foreach(Component c in button.components)
					c.GetType().GetMethod(words[2])?.Invoke(c, null);
				// One step lets the call's effects run, such as Start on the scripts of a newly
				// loaded scene.
				Time.Advance(Time.deltaTime);
				break;
			case "show":
				foreach(GameObject o in active.Where(o => words.Length == 1 || o.name == words[1] || o.tag == words[1]))
				{
					Vector3 up = o.transform.up;
					// The angle is counterclockwise from straight up: up (0,1,0) gives 0°, and up
					// (-1,0,0) gives Atan2(1,0) = 90°. The third format section prints values that
					// round to zero, negative ones included, as 0.
					Console.WriteLine($"{o.name} {o.transform.position} {MathF.Atan2(-up.x, up.y) * 180 / MathF.PI:0.#;-0.#;0}°");
					// DeclaredOnly leaves out inherited members such as gameObject and enabled, so
					// each component lists only its own public fields and properties; dynamic lets
					// one GetValue call serve both FieldInfo and PropertyInfo.
					foreach(Component c in o.components)
						Console.WriteLine($"  {c.GetType().Name}: " + string.Join(" ", c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
							.Where(m => m is FieldInfo or PropertyInfo).Select(m => m.Name + "=" + Show(((dynamic)m).GetValue(c)))));
				}
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				// Like a failed command, an unknown one prints no status line.
				continue;
		}
	}
	catch(Exception e)
	{
		// Reflection wraps an exception thrown inside an invoked method in a
		// TargetInvocationException, so the inner message is the useful one.
		Console.WriteLine((e.InnerException ?? e).Message);
		continue;
	}
	// Joins the text of every Text component on an active object, in creation order.
	Console.WriteLine($"[{SceneManager.GetActiveScene().name} {Time.time:0.00}s] " + string.Join(" | ", active.SelectMany(o => o.components).OfType<Text>().Select(t => t.text)));
}

// Components print as their object's name, other engine objects by their own name, and anything
// else by ToString, with null giving an empty string.
static string Show(object v) => v is Component c ? c.gameObject.name : v is UnityEngine.Object o ? o.name : v + "";

public static class Scenes
{
	public static void Register()
	{
		// The menu scene is a single object carrying the MainMenu script and an AudioSource.
		SceneManager.buildSettings["Main Menu"] = () => Make("Menu").AddComponent<MainMenu>().gameObject.AddComponent<AudioSource>();
		SceneManager.buildSettings["Game"] = Game;
	}

	static GameObject Make(string name, GameObject parent = null, string tag = "Untagged", bool active = true)
	{
		var o = new GameObject(name) { tag = tag };
		// A null parent leaves the object at the root.
		o.transform.parent = parent?.transform;
		o.SetActive(active);
		return o;
	}

	static Text Label(string name, GameObject parent) => Make(name, parent).AddComponent<Text>();

	static void Body(GameObject o, float radius, bool isTrigger = false)
	{
		Collider c = o.AddComponent<Collider>();
		(c.radius, c.isTrigger) = (radius, isTrigger);
	}

	static GameObject Sound(string name, GameObject parent, string tag, float volume = 0.5f, bool active = true)
	{
		AudioSource s = Make(name, parent, tag, active).AddComponent<AudioSource>();
		s.volume = volume;
		// Play is called at once, so the sound counts as playing whenever its object is active;
		// the Speed sound, built inactive, plays only once something activates it.
		s.Play();
		return s.gameObject;
	}

	/// <summary>
	/// Three sprites named after the argument, e.g. healthy0, healthy1 and healthy2.
	/// </summary>
	static Sprite[] Art(string name) => Enumerable.Range(0, 3).Select(i => new Sprite { name = name + i }).ToArray();

	static void Game()
	{
		GameController game = Make("GameController").AddComponent<GameController>();
		GameObject player = Make("Player", null, "Player");
		PlayerController controls = player.AddComponent<PlayerController>();
		player.AddComponent<Rigidbody>();
		Body(player, 0.5f);
		player.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "player" };
		// The cough area is a child centred one unit along the player's local up, so it turns with
		// the player; its trigger radius is 1.
		controls.cough = Make("Cough", player, "sick");
		controls.cough.transform.localPosition = new Vector3(0, 1, 0);
		Body(controls.cough, 1, true);
		CameraController view = Make("Main Camera").AddComponent<CameraController>();
		(view.player, view.xRange, view.yRange) = (player, 4, 3);

		GameObject audio = Make("Audio");
		GameObject music = Make("Music", audio);
		MusicControler band = music.AddComponent<MusicControler>();
		// Ten music layers in creation order; only layer 0 starts audible, at volume 0.5.
		for(int i = 0; i < 10; i++)
			Sound("Layer " + i, music, "music", i == 0 ? 0.5f : 0);
		band.speed = Sound("Speed", audio, "Untagged", active: false);
		Make("Victory", audio, "Victory").AddComponent<AudioSource>();
		// One AudioSource object per word, tagged with that word, so two objects answer to cough
		// and to sneeze and three to reaction; none is played here.
		foreach(string tag in "cough cough sneeze sneeze vomit reaction reaction reaction".Split(' '))
			Make(tag, audio, tag).AddComponent<AudioSource>();

		GameObject canvas = Make("Canvas");
		game.LifeBar = Make("LifeBar", canvas).AddComponent<Image>();
		game.LifeBar.rectTransform.sizeDelta = new Vector2(20, 120);
		(game.LifeStatus, game.remain, game.goal, game.infected) = (Label("LifeStatus", canvas), Label("Remain", canvas), Label("Goal", canvas), Label("Infected", canvas));
		game.endMenu = Make("EndMenu", canvas, active: false);
		game.endMenu.AddComponent<Restart>();
		(game.resultTitle, game.resultText) = (Label("ResultTitle", game.endMenu), Label("ResultText", game.endMenu));

		// Templates live under an inactive root, so they get no Start, Update or contacts, and
		// GameObject.Find skips them; copies made by Instantiate have no parent and so are active.
		GameObject prefabs = Make("Prefabs", active: false);
		GameObject npc = Make("NPC", prefabs, "npc");
		NPCController person = npc.AddComponent<NPCController>();
		(person.suspiciousSprite, person.alarmSprite) = (Make("Suspicious", npc, active: false), Make("Alarm", npc, active: false));
		(person.healthySprites, person.sickSprites, person.sickMaterial) = (Art("healthy"), Art("sick"), new Material { name = "sick" });
		(person.speed, person.dirChange) = (2, 1.5f);
		npc.AddComponent<SpriteRenderer>();
		Body(npc, 0.5f);
		GameObject sneeze = Make("Sneeze", prefabs, "sick");
		sneeze.AddComponent<SneezeController>();
		sneeze.AddComponent<Rigidbody>();
		Body(sneeze, 0.3f, true);
		GameObject vomit = Make("Vomit", prefabs, "sick");
		vomit.AddComponent<VomitController>().vomitDuration = 5;
		Body(vomit, 1, true);

		(game.numNPCs, game.goalNum, game.time, game.npc) = (20, 5, 60, npc);
		(controls.gameController, controls.vomit, controls.sneeze) = (game.gameObject, vomit, sneeze);
		(controls.coughSuspicion, controls.coughCooldown, controls.coughDuration) = (4, 3, 1);
		(controls.sneezeSuspicion, controls.sneezeCooldown, controls.vomitSuspicion, controls.vomitCooldown) = (6, 2, 8, 5);
		(controls.speed, controls.rotateSpeed, controls.distanceDegrade) = (10, 3, 1);
	}
}
