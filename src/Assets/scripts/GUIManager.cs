/*
 * Displays game state in UI text: each player's cash and banked coins, the time left, the winner
 * banner and the countdown. GameManager and Player call these methods when values change, and the
 * scores and timer are read back through GameManager.Singleton. fadeGoText is the only state of
 * its own: the "Go!" text sets it, and from then on each physics step fades and enlarges the
 * countdown text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour
{
	// Score stuff
	public Text player1Coin;
	public Text player2Coin;
	public Text player3Coin;
	public Text player4Coin;
	public Text player1Bank;
	public Text player2Bank;
	public Text player3Bank;
	public Text player4Bank;
	public Text timeText;
	public Text winnerText;

	public Text countdownText;

	private bool fadeGoText = false;

	// Singleton stuff
	private static GUIManager gui;

    private void Start()
    {
    }

	// Update is called once per frame
	private void FixedUpdate ()
	{
		if (fadeGoText) {
			// Alpha falls 6 per second, so starting from Color.red's full alpha the fade takes
			// about a sixth of a second, while x and y scale grow 12 per second.
			if (countdownText.color.a > 0) {
				Color color = countdownText.color;
				color.a -= 6f * Time.deltaTime;
				countdownText.color = color;

				Vector3 vec = countdownText.transform.localScale;
				vec.x += 12f * Time.deltaTime;
				vec.y += 12f * Time.deltaTime;
				countdownText.transform.localScale = vec;
			}
		}
    }

	public static GUIManager Singleton ()
	{
		// Searches the scene only on the first call or after the cached instance is destroyed.
		if (!gui) {
			gui = FindObjectOfType<GUIManager> ();
		}
		return gui;
    }

	public void UpdateScores ()
	{
		// Looks up IDs 1 to 4, so all four players must be registered with GameManager before this
		// runs.
		player1Coin.text = "Cash: " + GameManager.Singleton ().GetPlayerByID (1).GetComponent<Player> ().GetCoins ();
		player2Coin.text = "Cash: " + GameManager.Singleton ().GetPlayerByID (2).GetComponent<Player> ().GetCoins ();
		player3Coin.text = "Cash: " + GameManager.Singleton ().GetPlayerByID (3).GetComponent<Player> ().GetCoins ();
		player4Coin.text = "Cash: " + GameManager.Singleton ().GetPlayerByID (4).GetComponent<Player> ().GetCoins ();
		player1Bank.text = "Bank: " + GameManager.Singleton ().GetPlayerByID (1).GetComponent<Player> ().GetCoinsInPot ();
		player2Bank.text = "Bank: " + GameManager.Singleton ().GetPlayerByID (2).GetComponent<Player> ().GetCoinsInPot ();
		player3Bank.text = "Bank: " + GameManager.Singleton ().GetPlayerByID (3).GetComponent<Player> ().GetCoinsInPot ();
		player4Bank.text = "Bank: " + GameManager.Singleton ().GetPlayerByID (4).GetComponent<Player> ().GetCoinsInPot ();
    }

	public void UpdateTimerText ()
	{
		float seconds = GameManager.Singleton ().GetTimeLeftSeconds ();
		// "F2" keeps two decimals, so 45.678 shows as "45.68"; at zero or below the text becomes
		// "Game over!" instead.
		timeText.text = seconds.ToString ("F2");
		if (seconds <= 0) {
			seconds = 0;
			timeText.text = "Game over!";
        }
	}

	public void SetWinnerText (string msg)
	{
		winnerText.text = msg;
	}

	public void ShowWinnerText (bool show)
	{
		winnerText.enabled = show;
	}

	public void SetCountdownText (string msg)
	{
		countdownText.text = msg;
		// Only the exact string "Go!" turns the text red and starts the fade.
		if (msg == "Go!") {
			countdownText.color = Color.red;
			fadeGoText = true;
		}
	}
}
