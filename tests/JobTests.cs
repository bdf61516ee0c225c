/*
 * Drives the game through Host with text commands and checks what it shows, plays and stores, with
 * one xUnit fact for each behaviour. xUnit makes a new instance for every fact, so the constructor
 * runs before each one: it points Console at a private StringWriter and restarts the host, and Run
 * then returns only the console text that its own commands wrote. Commands are strings such as a
 * leading number with held inputs ("30 Horizontal1=1") or a click on a named method with an
 * argument. Helpers start a game, look players up by number and count the coins near the players,
 * and the assertions read engine objects or search the captured text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, as Unity's is: these tests run one at a time, each from a fresh start at Splash.
public class JobTests
{
	/// <summary>
	/// Receives all console output for this test and only grows, so Run must note where each of its
	/// calls starts.
	/// </summary>
	private readonly StringWriter output = new StringWriter ();

	public JobTests ()
	{
		Console.SetOut (output);
		Host.Start ();
	}

	private string Run (params string[] commands)
	{
		// Taking the length before the commands leaves only their output in the slice: if 500
		// characters were already written, Substring(500) drops them.
		int from = output.GetStringBuilder ().Length;
		foreach (string command in commands) {
			Host.Run (command);
		}
		return output.ToString ().Substring (from);
	}

	private void Play ()
	{
		// MenuPlaysReloadsAndQuits checks that these three commands leave the game in the Playing
		// state.
		Run ("1 Jump1", "click Menu.LoadLevel Game", "151");
	}

	private static Player Player (int number)
	{
		// Goes through GameManager's id lookup, so number is the id that GameManager holds and not
		// an index into FindObjectsOfType.
		return GameManager.Singleton ().GetPlayerByID (number).GetComponent<Player> ();
	}

	private static int CoinsNearPlayers ()
	{
		// Only z is tested, so a coin counts whatever its x and y. After the opening run of
		// CoinsSpawnAreSpatLast15sAndArePickedUp, all 4 coins are under 15, and 110 steps later
		// there are 6 coins in all.
		return Object.FindObjectsOfType<Coin> ().Count (coin => coin.transform.position.z < 15);
	}

	[Fact]
	public void SplashFadesInAndOutThenOpensTheMenuOrAtOnceOnAnyKey ()
	{
		Run ("60");
		Assert.True (Object.FindObjectOfType<GUITexture> ().color.a >= 1);
		Run ("100");
		Assert.InRange (Object.FindObjectOfType<GUITexture> ().color.a, 0.01f, 0.99f);
		Run ("60");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
		// Restarts at Splash to check the other path, where one input step with Jump1 opens the
		// menu without waiting for the fades.
		Host.Start ();
		Run ("1 Jump1");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void MenuPlaysReloadsAndQuits ()
	{
		Play ();
		Assert.Equal (GameManager.eState.Playing, GameManager.Singleton ().GetState ());
		Run ("click Menu.ReloadCurrentLevel");
		Assert.Equal (("Game", GameManager.eState.Countdown), (Application.loadedLevelName, GameManager.Singleton ().GetState ()));
		// Host.Run is called directly because its bool result is what is checked: the Quit click
		// must make it return false.
		Assert.False (Host.Run ("click Menu.Quit"));
	}

	[Fact]
	public void VolumeIsKeptAndSetsTheVolumeOfTheSoundsThatFollow ()
	{
		Run ("1 Jump1", "1", "click SoundManager.SetNewVolume 50");
		// The slider value 50 is stored as 0.5 under the "volume" key.
		Assert.Equal (0.5f, PlayerPrefs.GetFloat ("volume"));
		Assert.Contains ("sound Countdown3, volume 0.5", Run ("click Menu.LoadLevel Game", "1"));
	}

	[Fact]
	public void CreditsScrollUpTheImageStaysThenTheMenuOpens ()
	{
		Run ("1 Jump1", "click Menu.LoadLevel Credits");
		Credits credits = Object.FindObjectOfType<Credits> ();
		Run ("100");
		// Precision 0 compares after rounding to whole units, so any y that rounds to 250 passes.
		Assert.Equal (250, credits.transform.GetChild (0).position.y, 0);
		Run ("500");
		Assert.Equal (("Credits", 500f), (Application.loadedLevelName, credits.finalImage.transform.position.y));
		Run ("100");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void CountdownThenGoAndThePlayersTurnHumanAndTheTimerRuns ()
	{
		Run ("1 Jump1", "click Menu.LoadLevel Game");
		GUIManager gui = GUIManager.Singleton ();
		Assert.Equal ("90.00", gui.timeText.text);
		string sounds = "";
		var shown = new List<string> ();
		foreach (string frames in new[] { "1", "50", "50", "50" }) {
			// The text is joined across the four runs because each Run returns only its own slice.
			// The pattern uses (.|\n)* so the sounds may fall on different lines, but they must
			// come in this order.
			sounds += Run (frames);
			shown.Add (gui.countdownText.text);
		}
		Assert.Equal (new[] { "3", "2", "1", "Go!" }, shown);
		Assert.Matches ("Countdown3(.|\n)*Countdown2(.|\n)*Countdown1(.|\n)*Airhorn(.|\n)*GameMusic", sounds);
		// global:: is needed because the helper method Player hides the Player type inside this
		// class.
		Assert.All (Object.FindObjectsOfType<Player> (), player => Assert.Equal (global::Player.eState.Human, player.GetPlayerState ()));
		Run ("50");
		Assert.StartsWith ("89.", gui.timeText.text);
	}

	[Fact]
	public void PlayersMoveTurnJumpAndAttackWithTheirInputs ()
	{
		Play ();
		Player player = Player (1);
		Run ("30 Horizontal1=1");
		Assert.Equal (-1.8f, player.transform.position.x, 2);
		Assert.Equal (1, (player.transform.rotation * Vector3.forward).x, 3);
		Run ("1 Jump1", "5");
		Assert.True (player.transform.position.y > 0.5f);
		Run ("1 Attack1");
		Assert.True (player.GetComponent<Animator> ().GetBool ("attack") && player.playerWeapon.GetComponent<Collider> ().enabled);
	}

	[Fact]
	public void CoinsSpawnAreSpatLast15sAndArePickedUp ()
	{
		Run ("1 Jump1", "click Menu.LoadLevel Game", "150");
		Assert.Equal ((4, 4), (CoinsNearPlayers (), Object.FindObjectsOfType<Coin> ().Length));
		Run ("110");
		Assert.Equal (6, Object.FindObjectsOfType<Coin> ().Length);
		// Holding Vertical2 for 20 steps walks player 2 onto one coin: cash becomes 1 and the
		// near-coin count falls from 4 to 3.
		string output = Run ("20 Vertical2=1");
		Assert.Equal (("Cash: 1", 3), (GUIManager.Singleton ().player2Coin.text, CoinsNearPlayers ()));
		Assert.Contains ("sound PickupCoin", output);
		Assert.Contains (": +1", output);
		Run ("450");
		Assert.Equal (3, CoinsNearPlayers ());
		Run ("20");
		Assert.Equal (0, CoinsNearPlayers ());
	}

	[Fact]
	public void OwnPotBanksTheCashOthersAreNotYours ()
	{
		Play ();
		Run ("20 Vertical2=1");
		string output = Run ("40 Vertical2=-1");
		// Walking back down moves the coin from cash into the pot, leaving 0 carried and 1 in the
		// pot.
		Assert.Equal ((0, 1, "Bank: 1"), (Player (2).GetCoins (), Player (2).GetCoinsInPot (), GUIManager.Singleton ().player2Bank.text));
		Assert.Contains ("sound CashIn", output);
		Assert.Contains (": +1", output);
		Assert.Contains (": Not your pot!", Run ("20 Horizontal2=1"));
		Assert.Contains (": This is your pot!", Run ("30 Horizontal2=-1"));
	}

	[Fact]
	public void AHitDropsHalfTheCashThenTheVictimFlickersAndIsSafeFor2s ()
	{
		Play ();
		Player victim = Player (2);
		Run ("50 Vertical2=1", "50 Vertical2=-1", "15 Horizontal1=1", "1 Attack1");
		Assert.Equal ((3, 1), (victim.GetCoins (), CoinsNearPlayers ()));
		Run ("1");
		Assert.Equal (("Cash: 2", 2, false), (GUIManager.Singleton ().player2Coin.text, CoinsNearPlayers (), victim.CanTakeDamage ()));
		Run ("7");
		Assert.False (victim.humanMesh.activeSelf);
		Run ("12", "1 Attack1", "1");
		Assert.Equal (2, victim.GetCoins ());
		Run ("70 Vertical2=1");
		Assert.Equal (2, victim.GetCoins ());
		Run ("30");
		Assert.True (victim.CanTakeDamage () && victim.humanMesh.activeSelf);
	}

	[Fact]
	public void ABatPickupMakesAHumanABatThatDashesForFiveSeconds ()
	{
		Play ();
		Player bat = Player (2);
		Run ("245");
		Assert.Empty (Object.FindObjectsOfType<BatPowerup> ());
		Run ("10");
		Transform pickup = Object.FindObjectOfType<BatPowerup> ().transform;
		(float y, Quaternion turn) = (pickup.position.y, pickup.rotation);
		Run ("5");
		Assert.True (pickup.position.y != y && pickup.rotation.y != turn.y);
		Assert.Contains ("sound Transform", Run ("10 Horizontal2=1"));
		// (bool)pickup is expected to be false, the way a destroyed Unity object converts, so the
		// pickup must be gone once it is taken.
		Assert.Equal ((global::Player.eState.Bat, true, false), (bat.GetPlayerState (), bat.batMesh.activeSelf, (bool)pickup));
		Run ("10 Jump2");
		Assert.Equal (0, bat.transform.position.y, 1);
		Assert.Matches ("sound BatDash[12]", Run ("1 Attack2", "40"));
		Assert.Equal (5, bat.transform.position.x, 0);
		Run ("40 Horizontal2=-1", "148");
		Assert.Equal ((global::Player.eState.Bat, 1), (bat.GetPlayerState (), Object.FindObjectsOfType<BatPowerup> ().Length));
		Run ("10");
		Assert.Equal ((global::Player.eState.Human, 1), (bat.GetPlayerState (), Object.FindObjectsOfType<BatPowerup> ().Length));
	}

	[Fact]
	public void AtZeroTheBestBankerWinsThenAnyKeyRestarts ()
	{
		Play ();
		Run ("20 Vertical2=1", "40 Vertical2=-1", "4250", "10 Horizontal3=-1");
		Assert.Equal (global::Player.eState.Bat, Player (3).GetPlayerState ());
		string output = Run ("200");
		GUIManager gui = GUIManager.Singleton ();
		Assert.Equal (("Game over!", "Player 2 wins!"), (gui.timeText.text, gui.winnerText.text));
		Assert.Contains ("sound Clap", output);
		// Only player 2 has banked, so only that animator is in Victory; the list runs over player
		// numbers 1 to 4.
		Assert.Equal (new[] { "Clap Defeat", "Victory", "Clap Defeat", "Clap Defeat" }, Enumerable.Range (1, 4).Select (n => Player (n).GetComponent<Animator> ().state));
		Assert.True (Player (3).humanMesh.activeSelf && !Player (3).batMesh.activeSelf);
		Assert.True (Object.FindObjectOfType<CoinSpitter> ().GetComponent<Animator> ().GetBool ("Finish"));
		Run ("1 Jump1", "150");
		Assert.Equal (("Press any key to start again", GameManager.eState.GameOver), (gui.winnerText.text, GameManager.Singleton ().GetState ()));
		Run ("150");
		Assert.Equal ("Player 2 wins!", gui.winnerText.text);
		Run ("1 Jump1");
		Assert.Equal (GameManager.eState.Countdown, GameManager.Singleton ().GetState ());
	}

	[Fact]
	public void PlumsRiseAndFadeTheSunMovesToEveningAndAnimationsStartAtRandomPoints ()
	{
		Play ();
		Run ("20 Vertical2=1");
		TextMesh plum = Object.FindObjectOfType<TextMesh> ();
		(float y, float alpha) = (plum.transform.position.y, plum.GetComponent<Renderer> ().material.color.a);
		Run ("5");
		Assert.True (plum.transform.position.y > y && plum.GetComponent<Renderer> ().material.color.a < alpha);
		Run ("30");
		// Relies on the bool conversion of the TextMesh being false once the floating text has
		// been destroyed.
		Assert.False (plum);
		Light light = Object.FindObjectOfType<Sun> ().GetComponent<Light> ();
		Assert.True (light.color.g < 192 / 255f && light.intensity > 1.4f);
		Animator[] pots = Object.FindObjectsOfType<Pot> ().Select (pot => pot.GetComponent<Animator> ()).ToArray ();
		Assert.All (pots, pot => Assert.Equal ("Shake", pot.state));
		// Four distinct normalizedTime values mean that no two pot animations started at the same
		// point.
		Assert.Equal (4, pots.Select (pot => pot.normalizedTime).Distinct ().Count ());
		Assert.Equal ("Idle", Object.FindObjectOfType<IdleGuard> ().GetComponentInChildren<Animator> ().state);
	}

	// The rules and error paths that the jobs rest on.

	[Fact]
	public void ASoundThatTheSoundManagerLacksLogsItsError ()
	{
		Assert.Contains ("error: You tried to play a non-existing sound", Run ("1 Jump1", "1", "click SoundManager.PlaySound Nope"));
	}

	[Fact]
	public void VolumeIsClampedAtBothEnds ()
	{
		Run ("1 Jump1", "1", "click SoundManager.SetNewVolume 150");
		// 150 is cut down to 1 and -20 raised to 0, so the stored volume stays within 0 to 1.
		Assert.Equal (1f, PlayerPrefs.GetFloat ("volume"));
		Run ("click SoundManager.SetNewVolume -20");
		Assert.Equal (0f, PlayerPrefs.GetFloat ("volume"));
	}

	[Fact]
	public void AHumanInTheAirDoesNotJumpAgain ()
	{
		Play ();
		Run ("10 Jump1");
		Assert.InRange (Player (1).transform.position.y, 0.5f, 1.1f);
	}

	[Fact]
	public void NobodyBankedIsATie ()
	{
		Play ();
		// No input is given, so nobody banks before the clock runs out.
		Run ("4510");
		Assert.Equal ("It's a tie!", GUIManager.Singleton ().winnerText.text);
	}

	[Fact]
	public void APlayerNumberOutside1To4LogsItsError ()
	{
		Run ("1 Jump1", "click Menu.LoadLevel Game");
		Player[] players = Object.FindObjectsOfType<Player> ();
		(players[2].playerNumber, players[3].playerNumber) = (0, 5);
		string output = Run ("1");
		Assert.Contains ("error: Player number to small", output);
		Assert.Contains ("error: Too many players or to high of a player number", output);
	}
}
