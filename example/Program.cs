// The host's part, as Unity would play it: builds a level's objects in code as its scene would,
// then runs frames from typed commands, one a line, and prints the state after each.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Static state that persists between commands: Build sets Player and Cars, State reads them, and
/// the test class reaches them through Level.Player and Level.Cars.
/// </summary>
public static class Level
{
	public static PlayerController1 Player;
	public static GameObject[] Cars;
	/// <summary>
	/// Set by the last "level" or "fixed" command. Build reads it when it makes GameManager1 rather
	/// than GameManager.
	/// </summary>
	static bool fixedManager;

	/// <summary>
	/// The parent is set before the position, so the position given is a world position. The stub's
	/// position setter turns it into a local offset from the parent.
	/// </summary>
	static GameObject Make (string name, string tag, GameObject parent, Vector3 position)
	{
		GameObject made = new GameObject (name);
		made.tag = tag;
		made.transform.parent = parent == null ? null : parent.transform;
		made.transform.position = position;
		return made;
	}

	static GameObject Box (string name, string tag, GameObject parent, Vector3 position, Vector3 size)
	{
		GameObject made = Make (name, tag, parent, position);
		made.AddComponent<BoxCollider> ().size = size;
		return made;
	}

	// A HUD button, each at its own place before the HUD camera.
	static GameObject Button (string tag, GameObject parent, int place)
	{
		// Lays out buttons four to a row, three units apart, in front of the HUD camera at (0,
		// -5000, 0). Place 9 gives x = 9 % 4 * 3 - 4.5 = -1.5, y = 9 / 4 * 3 - 3 - 5000 = -4997
		// and z = 10.
		return Box (tag, tag, parent, new Vector3 (place % 4 * 3 - 4.5f, place / 4 * 3 - 3 - 5000, 10), new Vector3 (2, 2, 0.1f));
	}

	// An enemy: the root carries the scripts, its body the collider.
	static GameObject Soldier (GameObject parent, Vector3 position, GameObject laser)
	{
		// The root is tagged ParentEnemy and carries the Animation, the FixedJoint and the gun.
		// The FixedJoint lets the root be pinned to a train slot or a car.
		GameObject soldier = Make ("Marine_Troop_rifle", "ParentEnemy", parent, position);
		soldier.AddComponent<Animation> ();
		soldier.AddComponent<FixedJoint> ();
		soldier.AddComponent<EnemyShooting> ().Laser = laser;
		// The hit box sits one unit above the root. This is why "aim N" adds Vector3.up to aim at
		// its centre.
		Box ("Body", "enemy", soldier, position + Vector3.up, new Vector3 (1, 2, 1));
		return soldier;
	}

	static GameObject Hud (string name, bool shown)
	{
		// Each layer sits at the HUD camera's height. Buttons made as its children hide and show
		// with it, because the stub finds only objects whose whole parent chain is active.
		GameObject layer = Make (name, "Untagged", null, new Vector3 (0, -5000, 0));
		layer.SetActive (shown);
		return layer;
	}

	public static void Build ()
	{
		// Templates live under this inactive parent. They never get Start or Update and are not
		// found by tag or type, while copies made by Instantiate have no parent and so are live.
		GameObject prefabs = Make ("Prefabs", "Untagged", null, new Vector3 (0, 0, 0));
		prefabs.SetActive (false);
		GameObject laser = Make ("Laser", "Untagged", prefabs, new Vector3 (0, 0, 0));
		laser.AddComponent<LaserMovement> ();
		GameObject enemy = Soldier (prefabs, new Vector3 (0, 0, 0), laser);

		GameObject timer = Make ("TimerObject", "Untagged", null, new Vector3 (0, 0, 0));
		timer.AddComponent<canvashandler> ();
		GameObject train = Make ("Train", "Untagged", null, new Vector3 (0, 0, 50));
		// Twelve slots, four units apart, along z = 50. For example, i = 0 gives x = -22 and i =
		// 11 gives x = 22.
		GameObject[] slots = Enumerable.Range (0, 12).Select (i => Make ("Slot" + i, "Untagged", train, new Vector3 (i * 4 - 22, 0, 50))).ToArray ();
		foreach (GameObject slot in slots)
		{
			// FixedJoint.connectedBody takes a Rigidbody, so each slot needs one before an enemy
			// can be pinned there.
			slot.AddComponent<Rigidbody> ();
		}

		GameObject hud = Make ("HUDCamera", "Untagged", null, new Vector3 (0, -5000, 0));
		// The MainCamera tag is what Camera.main looks for. State treats a missing Camera.main as
		// an empty scene.
		GameObject camera = Make ("Player", "MainCamera", null, new Vector3 (0, 0, 0));
		camera.AddComponent<Camera> ();
		Player = camera.AddComponent<PlayerController1> ();
		camera.AddComponent<MouseLooking> ().enabled = false;
		// "tap" projects buttons through this camera to get a screen point for its touch.
		Player.HUDCamera = hud.AddComponent<Camera> ();
		Player.MissionBriefing = Hud ("MissionBriefing", true);
		Player.PauseLayer = Hud ("PauseLayer", false);
		Player.GameOverLayer = Hud ("GameOverLayer", false);
		Player.LevelCompleteLayer = Hud ("LevelCompleteLayer", false);
		Player.ZoomView = Hud ("ZoomView", false);
		Player.CrossHair = Hud ("CrossHair", true);
		Player.arrowBoard = Hud ("arrowBoard", false);
		Player.TrainHealthBar = Hud ("TrainHealthBar", true);
		Player.PlayerHealthBar = Hud ("PlayerHealthBar", true);
		// Both bars start at an x scale of 0.8. State and the tests read health from localScale.x.
		Player.TrainHealthBar.transform.localScale = Player.PlayerHealthBar.transform.localScale = new Vector3 (0.8f, 1, 1);
		// Trigger, PauseButton and ZoomButton have no parent and stay reachable. Each later button
		// hides with its layer. HomeButton is made twice, once under the pause layer and once
		// under the game-over layer, and "tap" takes whichever is active.
		Button ("Trigger", null, 0);
		Player.pauseButton = Button ("PauseButton", null, 1);
		Button ("ZoomButton", null, 2);
		Button ("ClearInstructionButton", Player.MissionBriefing, 3);
		Button ("ResumeButton", Player.PauseLayer, 4);
		Button ("HomeButton", Player.PauseLayer, 5);
		Button ("RetryButton", Player.GameOverLayer, 6);
		Button ("HomeButton", Player.GameOverLayer, 7);
		Button ("ContinueButton", Player.LevelCompleteLayer, 8);
		Button ("Zoom+", Player.ZoomView, 9);
		Button ("Zoom-", Player.ZoomView, 10);
		// The train's hit box is 6 by 4 by 6, centred at (30, 0, 50). "aim train" turns toward
		// this position.
		Player.TrainEngine = Box ("TrainEngine", "trainCollider", train, new Vector3 (30, 0, 50), new Vector3 (6, 4, 6));
		// The three detonators are templates under the inactive Prefabs object.
		Player.currentDetonator = Make ("Detonator", "Untagged", prefabs, new Vector3 (0, 0, 0));
		Player.EngineHitDetonator = Make ("EngineHitDetonator", "Untagged", prefabs, new Vector3 (0, 0, 0));
		Player.EnemyBloodDetonator = Make ("EnemyBloodDetonator", "Untagged", prefabs, new Vector3 (0, 0, 0));
		Player.TimerObject = timer;
		Player.Shot = new AudioClip ();
		Player.Blast = new AudioClip ();

		// Two cars on roads below the line of sight to the train, driving across it.
		Cars = new GameObject[2];
		// Car 1 starts at (-60, -10, 25) and car 2 at (-60, -20, 35). Both are turned so their
		// forward points along +x.
		for (int c = 0; c < 2; c++)
		{
			Cars[c] = Make ("Car" + (c + 1), "Untagged", null, new Vector3 (-60, -10 - 10 * c, 25 + 10 * c));
			Cars[c].transform.rotation = Quaternion.FromToRotation (Vector3.forward, new Vector3 (1, 0, 0));
			Cars[c].AddComponent<Rigidbody> ();
			// Three riders per car, at z offsets of -3, 0 and +3 from the car. They are made after
			// the slots and before any spawned enemy, so Enemies lists them first.
			GameObject[] riders = Enumerable.Range (0, 3).Select (i => Soldier (null, Cars[c].transform.position + new Vector3 (0, 0, i * 3 - 3), laser)).ToArray ();
			foreach (GameObject rider in riders)
			{
				// The joint records each rider's offset from the car at this moment and keeps it
				// every frame. The rider's gun starts disabled, and the tests expect it enabled
				// once its car drives.
				rider.GetComponent<FixedJoint> ().connectedBody = Cars[c].GetComponent<Rigidbody> ();
				rider.GetComponent<EnemyShooting> ().enabled = false;
			}
			if (c == 0)
			{
				Cars[c].AddComponent<Car1Movement> ().Enemies = riders;
			}
			else
			{
				Cars[c].AddComponent<Car2Movement> ().Enemies = riders;
			}
		}

		GameObject manager = Make ("GameManager", "Untagged", null, new Vector3 (0, 0, 0));
		string[] idles = { "Idle", "Idle_Aiming", "Idle_Looking", "Idle_Crouching" };
		// The "fixed" command selects GameManager1. Both managers get the same enemy template,
		// idle clip names, slots and timer.
		if (fixedManager)
		{
			GameManager1 fixedOne = manager.AddComponent<GameManager1> ();
			fixedOne.Enemy = enemy;
			fixedOne.Idle_Animations = idles;
			fixedOne.PostionOfEnemy = slots;
			fixedOne.TimerObject = timer;
		}
		else
		{
			GameManager one = manager.AddComponent<GameManager> ();
			one.Enemy = enemy;
			one.Idle_Animations = idles;
			one.PostionOfEnemy = slots;
			one.TimerObject = timer;
		}
	}

	/// <summary>
	/// Each active object with an EnemyShooting, including ones whose script is disabled, listed in
	/// creation order. For level 2 that is car 1's riders (0-2), car 2's riders (3-5), then spawned
	/// enemies from 6. The inactive template is never listed.
	/// </summary>
	public static GameObject[] Enemies ()
	{
		return UnityEngine.Object.FindObjectsOfType<EnemyShooting> ().Select (e => e.gameObject).ToArray ();
	}

	// Runs a frame; after a LoadLevel it builds the level asked for, where one exists here, and starts it.
	static bool Frame ()
	{
		// Host.Frame returns true only when a LoadLevel was handled, which empties the scene.
		// Level.Frame passes that result on, so "wait" can stop early.
		if (!Host.Frame ())
		{
			return false;
		}
		// A level loaded by number leaves loadedLevelName null, so only numbered levels are
		// rebuilt. Named scenes such as MainMenuScene stay empty.
		if (Application.loadedLevelName == null)
		{
			Build ();
			// This extra frame runs Start, then Update, on the scripts just built.
			Host.Frame ();
		}
		return true;
	}

	public static void Run (string line)
	{
		// An empty or blank line gives an empty command word, which falls through to the help
		// text.
		string[] words = line.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (words.Length == 0 ? "" : words[0])
		{
			case "level":
			case "fixed":
				// A missing or non-numeric level throws here. Main prints the message and then the
				// state.
				fixedManager = words[0] == "fixed";
				Application.LoadLevel (int.Parse (words[1]));
				Frame ();
				break;
			case "tap":
				// Only objects in active layers can be found, so a button whose layer is hidden is
				// reported as not shown.
				GameObject button = GameObject.FindGameObjectsWithTag (words[1]).FirstOrDefault ();
				if (button == null)
				{
					Console.WriteLine (words[1] + " is not shown");
					break;
				}
				// A single Began touch at the button's projected screen point. The stub clears
				// touches when the frame ends, so the press lasts one frame.
				Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = Player.HUDCamera.WorldToScreenPoint (button.transform.position) } };
				Frame ();
				break;
			case "key":
				// The name is parsed ignoring case, so "key escape" maps to KeyCode.Escape.
				Input.keys.Add ((KeyCode)Enum.Parse (typeof (KeyCode), words[1], true));
				Frame ();
				break;
			case "look":
				// The look values last one frame, then the stub clears the axes.
				Input.axes["Mouse X"] = float.Parse (words[1]);
				Input.axes["Mouse Y"] = float.Parse (words[2]);
				Frame ();
				break;
			case "aim":
				// This turns the player instantly and runs no frame. The index follows Enemies'
				// order, so it throws if N is not below the enemy count.
				Vector3 target = words[1] == "train" ? Player.TrainEngine.transform.position : Enemies ()[int.Parse (words[1])].transform.position + Vector3.up;
				Player.transform.rotation = Quaternion.FromToRotation (Vector3.forward, target - Player.transform.position);
				break;
			case "wait":
				// Runs whole frames until S less half a frame is reached, so "wait 0.1" runs two
				// 0.05 s frames. The count is of frames, not game time, so a paused game
				// (timeScale 0) gains no game time. The loop stops after a frame that loaded a
				// level.
				for (float t = 0; t < float.Parse (words[1]) - Host.frameLength / 2 && !Frame (); t += Host.frameLength)
				{
				}
				break;
			default:
				Console.WriteLine ("commands: level N, fixed N, tap TAG, key escape, look X Y, aim N|train, wait S");
				break;
		}
	}

	public static string State ()
	{
		// Camera.main is null before the first level and after a named scene is loaded, since
		// nothing is built then.
		if (Camera.main == null)
		{
			return "scene " + (Application.loadedLevelName ?? "none") + ": nothing here";
		}
		string state = string.Format ("scene {0} | state {1} | in progress {2} | timeScale {3} | kills {4}/{5} | fov {6} | sensitivity {7} | view {8}\n",
			Application.loadedLevel, Constants.State, Parameters.GameInProgress, Time.timeScale, Parameters.Constants.EnemiesKilled,
			Parameters.Constants.MaxEnemiesAllowedOnTrain, Camera.main.fieldOfView, Constants.Sensitivity, Player.transform.forward);
		GameObject[] layers = { Player.MissionBriefing, Player.PauseLayer, Player.GameOverLayer, Player.LevelCompleteLayer, Player.ZoomView, Player.CrossHair, Player.arrowBoard };
		// "shown" lists the names of the layers whose own active flag is set.
		state += string.Format ("health {0:0.00} | train {1:0.00} | shown: {2} | train shots {3} | stop train {4} | unlocked level {5}\n",
			Player.PlayerHealthBar.transform.localScale.x, Player.TrainHealthBar.transform.localScale.x, string.Join (", ", layers.Where (l => l.activeSelf).Select (l => l.name)),
			Parameters.Constants.TrainSHotAllowed, Parameters.Constants.StopTrain, PlayerPrefs.GetInt (Constants.PLAYER_PREF_LEVELS_UNLOCKED));
		GameObject[] enemies = Enemies ();
		for (int i = 0; i < enemies.Length; i++)
		{
			// The index printed is the one that "aim N" takes.
			state += string.Format ("enemy {0} {1} {2} {3}\n", i, enemies[i].tag, enemies[i].transform.position, enemies[i].GetComponent<Animation> ().playing);
		}
		return state + string.Format ("car 1 {0} | car 2 {1}", Cars[0].transform.position, Cars[1].transform.position);
	}

	static void Main ()
	{
		string line;
		// Reads commands until input ends. Any exception from a command is printed as its message,
		// and the state is printed after every line.
		while ((line = Console.ReadLine ()) != null)
		{
			try
			{
				Run (line);
			}
			catch (Exception e)
			{
				Console.WriteLine (e.Message);
			}
			Console.WriteLine (State ());
		}
	}
}
