// The host's part: builds the four levels that the Unity scenes would hold, from the real scripts, and runs them on typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
	private static readonly string[] sounds = { "GameMusic", "Clap", "Countdown3", "Countdown2", "Countdown1", "Airhorn", "Transform", "BatDash1", "BatDash2", "PickupCoin", "CashIn" };

	private static void Main ()
	{
		Start ();
		string line;
		// Reading stops at end of input or as soon as Run returns false, which it does once
		// Application.Quit has set Engine.quit.
		while ((line = Console.ReadLine ()) != null && Run (line)) {
		}
	}

	public static void Start ()
	{
		// Engine.Start clears the scene and loads index 0, so the order here is the build order
		// that LoadLevel indices refer to, and Splash comes first.
		Engine.Start (("Splash", SplashLevel), ("MainMenu", MenuLevel), ("Game", GameLevel), ("Credits", CreditsLevel));
		Screen ();
	}

	/// <summary>
	/// A number runs that many frames with the listed inputs held: "30 Left=-1 Fire" holds Left at
	/// -1 and Fire at 1 for 30 frames. A count of zero or less runs no frame but still prints the
	/// screen. Any other line prints the help and returns true without printing the screen.
	/// </summary>
	public static bool Run (string line)
	{
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length > 1 && words[0] == "click") {
			Click (words[1], words.ElementAtOrDefault (2));
		} else if (words.Length > 0 && int.TryParse (words[0], out int frames)) {
			// A word without '=' is held at 1; a repeated name or an unparsable number throws
			// here, and Run does not catch it.
			Dictionary<string, float> held = words.Skip (1).Select (word => word.Split ('=')).ToDictionary (input => input[0], input => input.Length > 1 ? float.Parse (input[1]) : 1);
			for (int i = 0; i < frames; i++) {
				// The same dictionary is passed every frame, so after the first frame of the batch
				// Input.before equals Input.held, and GetButtonDown is true only on that first
				// frame.
				Engine.Frame (held);
			}
		} else {
			Console.WriteLine ("commands: N [input ...] | click Type.Method [argument]");
			return true;
		}
		Screen ();
		return !Engine.quit;
	}

	private static void Click (string target, string argument)
	{
		// Only the text before the first dot names the type, looked up in the assembly that holds
		// Menu, so only types outside a namespace can be clicked.
		Type type = typeof (Menu).Assembly.GetType (target.Split ('.')[0]);
		MethodInfo method = type?.GetMethod (target.Split ('.').Last ());
		// FindObjectOfType looks through active objects only, so a component on an inactive object
		// counts as nothing to click.
		Object obj = type == null ? null : Object.FindObjectOfType (type);
		if (!obj || method == null) {
			Console.WriteLine ("nothing to click: " + target);
			return;
		}
		try {
			// Every parameter gets the same argument converted to its type, and an exception
			// thrown inside the method is logged instead of ending the host.
			method.Invoke (obj, method.GetParameters ().Select (parameter => Convert.ChangeType (argument, parameter.ParameterType)).ToArray ());
		} catch (TargetInvocationException e) {
			Debug.LogError (e.InnerException.GetType ().Name + ": " + e.InnerException.Message);
		}
		// One frame with no inputs follows so that destroys, level loads and the Start of new
		// behaviours happen before printing; it also releases every held input.
		Engine.Frame (new Dictionary<string, float> ());
	}

	private static void Screen ()
	{
		Console.WriteLine ($"[{Application.loadedLevelName} {Time.time:F2} s]");
		var texts = Object.FindObjectsOfType<Text> ().Where (t => t.enabled && t.color.a > 0).Select (t => (t.transform, t.text))
			.Concat (Object.FindObjectsOfType<TextMesh> ().Select (t => (t.transform, t.text)));
		foreach (var (at, text) in texts.Where (t => t.text != "")) {
			Console.WriteLine ($"  {at.name} {at.position}: {text}");
		}
		foreach (GUITexture texture in Object.FindObjectsOfType<GUITexture> ()) {
			Console.WriteLine ($"  {texture.name} alpha {texture.color.a:F2}");
		}
		foreach (Player player in Object.FindObjectsOfType<Player> ()) {
			Console.WriteLine ($"  {player.name} {player.transform.position} {(player.humanMesh.activeSelf ? "human" : player.batMesh.activeSelf ? "bat" : "hidden")}");
		}
	}

	private static GameObject Make (string name, float x = 0, float y = 0, float z = 0, Transform parent = null)
	{
		GameObject go = new GameObject (name);
		// The parent is set before localPosition, so x, y and z are relative to the parent, or are
		// world coordinates when there is no parent.
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3 (x, y, z);
		return go;
	}

	private static void Box (GameObject go, bool trigger, Vector3 size, float centerY)
	{
		// The box is centered centerY above the pivot: a player's 1, 2, 1 box with centerY 1 spans
		// y 0 to 2 and so rests on the floor at y 0.
		Collider box = go.AddComponent<Collider> ();
		(box.isTrigger, box.size, box.center) = (trigger, size, new Vector3 (0, centerY, 0));
	}

	private static GameObject Tagged (GameObject go, string tag)
	{
		go.tag = tag;
		return go;
	}

	private static Camera MainCamera ()
	{
		return Tagged (Make ("Main Camera", 0, 10, -12), "MainCamera").AddComponent<Camera> ();
	}

	private static void Sounds ()
	{
		GameObject manager = Make ("SoundManager");
		manager.AddComponent<SoundManager> ();
		foreach (string sound in sounds) {
			Make (sound, parent: manager.transform).AddComponent<AudioSource> ().clip = new AudioClip { name = sound };
		}
	}

	private static void SplashLevel ()
	{
		MainCamera ();
		GameObject splash = Make ("Splash");
		splash.AddComponent<GUITexture> ().color = new Color (1, 1, 1, 0);
		splash.AddComponent<SplashScreenTexture> ();
	}

	private static void MenuLevel ()
	{
		MainCamera ();
		Sounds ();
		Make ("Menu").AddComponent<Menu> ();
	}

	private static void CreditsLevel ()
	{
		MainCamera ();
		GameObject credits = Make ("Credits");
		GameObject text = Make ("CreditsText", parent: credits.transform);
		text.AddComponent<Text> ().text = "A game for four players on one screen. Thanks for playing!";
		GameObject image = Make ("FinalImage", 0, -800, 0, text.transform);
		image.AddComponent<GUITexture> ();
		credits.AddComponent<Credits> ().finalImage = image;
	}

	private static void GameLevel ()
	{
		Camera camera = MainCamera ();
		Sounds ();
		GameObject gui = Make ("GUIManager");
		GUIManager manager = gui.AddComponent<GUIManager> ();
		foreach (FieldInfo field in typeof (GUIManager).GetFields ().Where (field => field.FieldType == typeof (Text))) {
			// Every public Text field of GUIManager gets a new child named after the field, so
			// Screen lists each text by its field name.
			field.SetValue (manager, Make (field.Name, parent: gui.transform).AddComponent<Text> ());
		}
		GameObject sun = Make ("Sun");
		sun.AddComponent<Light> ();
		sun.AddComponent<Sun> ();

		GameObject plum = Make ("ScorePlum");
		plum.AddComponent<TextMesh> ();
		plum.AddComponent<Renderer> ();
		plum.AddComponent<ScorePlum> ();
		GameObject pickup = Tagged (Make ("BatPickup"), "BatPickup");
		pickup.AddComponent<BatPowerup> ();
		Box (pickup, true, new Vector3 (1, 1, 1), 0);
		GameObject coin = Tagged (Make ("Coin"), "Coin");
		coin.AddComponent<Coin> ();
		coin.AddComponent<Rigidbody> ();
		Box (coin, false, new Vector3 (0.5f, 0.5f, 0.5f), 0);
		// Engine.Step uses the first, solid box to keep the coin above the floor; the larger
		// trigger box sends the trigger messages.
		Box (coin, true, new Vector3 (1, 1, 1), 0);
		// Once removed from the scene list, these prefabs are never awoken, updated or found; only
		// their Instantiate copies join the scene.
		Engine.Prefab (plum, pickup, coin);

		GameManager game = Make ("GameManager").AddComponent<GameManager> ();
		(game.scorePlumPrefab, game.batPickupPrefab, game.coinPrefab) = (plum, pickup, coin);
		game.batPickupSpawn = Make ("BatPickupSpawn", 0, 1, 0).transform;
		game.coinSpawnsParent = Make ("CoinSpawns").transform;
		foreach (float z in new[] { 3f, 5f, 7f, 9f }) {
			Make ("CoinSpawn", -2, 1, z, game.coinSpawnsParent);
		}
		(game.players, game.mainCamera) = (new List<GameObject> (), camera);

		for (int n = 1; n <= 4; n++) {
			GameObject go = Tagged (Make ("Player" + n, 4 * n - 10, 0, 0), "Player");
			Player player = go.AddComponent<Player> ();
			go.AddComponent<Rigidbody> ();
			Box (go, false, new Vector3 (1, 2, 1), 1);
			go.AddComponent<Animator> ();
			(player.playerNumber, player.coinPrefab, player.scorePlumPrefab) = (n, coin, plum);
			(player.humanMesh, player.batMesh) = (Make ("Human", parent: go.transform), Make ("Bat", parent: go.transform));
			(player.playerWeapon, player.batWeapon) = (Weapon ("Weapon", go), Weapon ("BatWeapon", go));

			GameObject pot = Make ("Pot", 4 * n - 10, 0, -4);
			pot.AddComponent<Pot> ().potCounter = n;
			pot.AddComponent<Animator> ();
			Box (pot, true, new Vector3 (2, 2, 2), 1);
		}

		GameObject spitter = Make ("CoinSpitter", 0, 0, 20);
		spitter.AddComponent<Animator> ();
		spitter.AddComponent<CoinSpitter> ().coinPrefab = coin;
		Make ("SpawnPos", 0, 2, 1, spitter.transform);
		GameObject guard = Make ("Guard", 10, 0, 10);
		guard.AddComponent<IdleGuard> ();
		Make ("Model", parent: guard.transform).AddComponent<Animator> ();
		Make ("Menu").AddComponent<Menu> ();
	}

	private static GameObject Weapon (string name, GameObject player)
	{
		// As a child of the player, the weapon shares the player's root, so Engine.Step never
		// pairs it with that player's own box.
		GameObject weapon = Tagged (Make (name, 0, 1, 1, player.transform), "Weapon");
		Box (weapon, true, new Vector3 (1, 1, 1), 0);
		return weapon;
	}
}
