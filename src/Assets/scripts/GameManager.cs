/*
 * Runs a match as a state machine: Countdown, then Playing, then GameOver. Awake spawns coins and
 * enters Countdown, and each physics step aims the camera at the players' average position before
 * running the current state's update. SetState runs a one-time entry action for the new state,
 * which switches every Player's state and the music. Players register themselves through
 * AddPlayer, and other scripts reach this object through Singleton.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
	public GameObject scorePlumPrefab;
	public GameObject batPickupPrefab;
	public Transform batPickupSpawn;
	public GameObject coinPrefab;
	public Transform coinSpawnsParent;
	public List<GameObject> players;
	public Camera mainCamera;

	/// <summary>
	/// Filled once in Awake and used there to place one coin at each spawn point.
	/// </summary>
	private List<Transform> coinSpawns = new List<Transform> ();

	public enum eState
	{
		Countdown,
		Playing,
		GameOver
	}

	private eState state;
	private float gameSeconds = 90;
	private float countdownTimer = 3;
	private Vector3 playerCentroid = Vector3.zero;
	private Player winningPlayer;
	/// <summary>
	/// Counts toward the 3-second swaps of the game-over banner text.
	/// </summary>
	private float switchTimer;
	/// <summary>
	/// Counts Playing time toward the next bat pickup, which spawns every 5 seconds.
	/// </summary>
	private float batPickupTimer;

	// Singleton stuff
	private static GameManager gm;

    // Use this for initialization
    private void Awake()
    {
		// Stronger gravity than the physics default; it applies to every rigidbody in the scene.
		Physics.gravity = new Vector3 (0, -50, 0);
        GUIManager.Singleton().UpdateTimerText();

		SoundManager.Singleton ().SetupCamera ();

        // Collect all the coin spawn locations
        for (int i = 0; i < coinSpawnsParent.childCount; ++i) {
			Transform child = coinSpawnsParent.GetChild (i);
			if (child.parent != null) {
				coinSpawns.Add (child);
			}
        }

        // Spawn the initial coins
		foreach (Transform t in coinSpawns) {
			Instantiate (coinPrefab, t.position, Quaternion.identity);
		}

		// Coins are spawned before the countdown, so they are already on the field during it.
		SetState (eState.Countdown);
    }

    // Update is called once per frame
    private void FixedUpdate()
    {
		playerCentroid = Vector3.zero;
		foreach (var player in players) {
			playerCentroid += player.transform.position;
		}
		// Aims at the mean position, e.g. players at x = 0, 2, 4 and 6 give a centroid at x = 3.
		playerCentroid /= players.Count;
		mainCamera.transform.LookAt (playerCentroid);

		switch (state) {
        case eState.Playing:
			UpdateStatePlaying ();
			break;
		case eState.Countdown:
			UpdateStateCountdown ();
			break;
		case eState.GameOver:
			UpdateStateGameOver ();
            break;
        }
    }

	public static GameManager Singleton ()
	{
		if (!gm) {
			gm = FindObjectOfType<GameManager> ();
		}
		return gm;
	}

	public eState GetState ()
	{
		return state;
    }

	/// <summary>
	/// The entry action runs once per call. Per-step work belongs in the UpdateState methods that
	/// FixedUpdate selects.
	/// </summary>
	private void SetState (eState state)
	{
		this.state = state;
		switch (state) {
		case eState.Countdown:
			StateCountdown ();
			break;
		case eState.Playing:
			StatePlaying ();
			break;
		case eState.GameOver:
			StateGameOver ();
            break;
        }
    }

	private void StateCountdown ()
	{
        // Don't actually need to do anything, the countdown is already being done
	}

	private void StatePlaying ()
	{
		GUIManager.Singleton ().ShowWinnerText (false);

		SoundManager.Singleton ().PlaySound ("GameMusic");

		foreach (var player in players) {
			player.GetComponent<Player> ().SetState (Player.eState.Human);
		}
	}

	private void StateGameOver ()
	{
		SoundManager.Singleton ().PlaySound ("Clap");

		// Set all the players to waiting mode
		foreach (var player in players) {
			player.GetComponent<Player> ().SetState (Player.eState.Waiting);
		}

		// Show who the winner is
		if (winningPlayer != null) {
	        GUIManager.Singleton().SetWinnerText("Player " + winningPlayer.GetPlayerNumber() + " wins!");
		} else {
			GUIManager.Singleton ().SetWinnerText ("It's a tie!");
		}
		GUIManager.Singleton ().ShowWinnerText (true);

		// Moves the camera halfway toward the players, e.g. from (0, 20, -20) toward a centroid at
		// the origin gives (0, 10, -10).
		Vector3 zoomOutTo = (playerCentroid + mainCamera.transform.position) * 0.5f;
		Debug.DrawLine (mainCamera.transform.position, zoomOutTo);

		mainCamera.transform.position = zoomOutTo;
    }

	private void UpdateStateCountdown ()
	{
		// Each sound plays only on a step where the timer, rounded to two decimals, is exactly
		// "3.00", "2.00" or "1.00".
		string seconds = countdownTimer.ToString ("F2");

        switch (seconds)
        {
			case "3.00":
				SoundManager.Singleton ().PlaySound ("Countdown3");
                break;
			case "2.00":
				SoundManager.Singleton ().PlaySound ("Countdown2");
                break;
			case "1.00":
				SoundManager.Singleton ().PlaySound ("Countdown1");
                break;
        }

		countdownTimer -= Time.deltaTime;
        // Rounding up keeps the digit on screen until the next whole second is crossed, e.g. 2.4
        // seconds left shows "3".
        int secondsLeft = (int) Mathf.Ceil(countdownTimer); 
		GUIManager.Singleton ().SetCountdownText (secondsLeft.ToString ());
		if (countdownTimer <= 0) {
			countdownTimer = 0;
			GUIManager.Singleton ().SetCountdownText ("Go!");
			SoundManager.Singleton ().PlaySound ("Airhorn");
			// "Go!" is set first, which starts GUIManager's fade, and then the Playing entry
			// switches the players to Human.
			SetState (eState.Playing);
		}
	}

	private void UpdateStatePlaying ()
	{
		gameSeconds -= Time.deltaTime;
		GUIManager.Singleton ().UpdateTimerText ();

		batPickupTimer += Time.deltaTime;
		if (batPickupTimer >= 5f) {
			batPickupTimer = 0f;
			Instantiate (batPickupPrefab, batPickupSpawn.position, Quaternion.identity);
		}

        if (gameSeconds <= 0)
        {
			gameSeconds = 0;
            GUIManager.Singleton().UpdateTimerText();

			// Find the current winner
			float currMax = 0;
			foreach (var player in players) {
				Player scr = player.GetComponent<Player> ();
				if (scr.GetCoinsInPot () > currMax) {
					currMax = scr.GetCoinsInPot ();
					winningPlayer = scr;
				}
			}

			foreach (var player in players) {
				// If any players are still bats, make them humans
				if (player.GetComponent<Player> ().GetPlayerState () == Player.eState.Bat) {
					player.GetComponent<Player> ().Transform ();
				}

				// Play the Clap Defeat animation
				if (player != winningPlayer) {
					player.GetComponentInChildren<Animator> ().Play ("Clap Defeat");
				}
			}

			if (winningPlayer != null) {
				winningPlayer.GetComponentInChildren<Animator> ().Play ("Victory");
			}

			SetState (eState.GameOver);
        }
    }

	private void UpdateStateGameOver ()
	{
		switchTimer += Time.deltaTime;
		if (switchTimer >= 3) {
			switchTimer = 0;
			// Every 3 seconds the banner swaps between the restart prompt and the result message.
			if (!GUIManager.Singleton().winnerText.text.Contains ("Press any key to start again")) {
				GUIManager.Singleton ().SetWinnerText ("Press any key to start again");
			} else {
				if (winningPlayer != null) {
					GUIManager.Singleton ().SetWinnerText ("Player " + winningPlayer.GetPlayerNumber () + " wins!");
				} else {
					GUIManager.Singleton ().SetWinnerText ("It's a tie!");
				}
			}
		}

		// Look at the winner with the maximum amount of coins
		if (winningPlayer) {
			mainCamera.transform.LookAt (winningPlayer.transform.position);
		}
	}

	public void AddPlayer (GameObject player)
	{
		players.Add (player);

		// GUIManager.UpdateScores looks up IDs 1 to 4, so it is first called only once the fourth
		// player has registered.
		if (players.Count == 4) {
			GUIManager.Singleton ().UpdateScores ();
		}
    }

    public GameObject GetPlayerByID(int playerID)
    {
		// Returns the first player with that number, or null when none matches.
		foreach (var player in players) {
			var scr = player.GetComponent<Player>();
			if (scr.GetPlayerNumber() == playerID)
				return player;
        }
        return null;
    }

    public float GetTimeLeftSeconds()
    {
        return gameSeconds;
    }

    public void MakeScorePlum(Vector3 position, string msg)
    {
		GameObject go = (GameObject)Instantiate (scorePlumPrefab, position, Quaternion.identity);
		go.GetComponent<TextMesh>().text = msg;
    }
}
