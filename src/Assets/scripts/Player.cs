/*
 * Controls one player as a state machine of Waiting, Human and Bat. Update runs the current
 * state's handler, and SetState swaps the active mesh, collider and animator. Input axes are
 * suffixed with playerNumber. Collected coins live in coins until the player touches the pot with
 * the matching name, which moves them into cashedCoins. A weapon hit drops half of the coins and
 * starts a two-second flicker, during which no further damage or coin pickup happens. GameManager
 * switches all players between Waiting and Human, and bat pickups or the 5-second bat timer toggle
 * Human and Bat.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	public enum eState
	{
		Waiting,
		Human,
		Bat
	}

	public const float MAX_HEALTH = 100;
	public const float MIN_HEALTH = 0;

	/// <summary>
	/// Length in seconds of the post-hit flicker and damage immunity.
	/// </summary>
	private const float defaultFlickerTimer = 2f;

	private Quaternion originalCameraRot;
	private eState state;
	private int flicker;
	private float attackDelay;
	private float defaultAttackDelay;
	private float health = MAX_HEALTH;
	private float deadTime = 3f;
	private float moveSpeed = 7f;
	private bool canTakeDamage = true;
	/// <summary>
	/// Starts at the full flicker length, so there is no flicker at spawn.
	/// </summary>
	private float lastDamageTimer = defaultFlickerTimer;
	private int coins;
	private int cashedCoins;

    // Prefab stuff
    public GameObject humanMesh;
	public GameObject batMesh;
	public GameObject coinPrefab;
    public GameObject scorePlumPrefab;
   
    // References for gameplay
    public GameObject playerWeapon;
	public GameObject batWeapon;

	private Collider playerWeaponCollider;
	private Collider batWeaponCollider;

    private Rigidbody rigidbody;
    private Collider collider;
	private Animator animator;
	private GameObject activeMesh;

	public int playerNumber;
	private float gameOverTimer;
	private float batTimer;

    // Use this for initialization
    private void Start()
    {
		// Numbers 1 to 4 are expected; they select input axes and the pot name, and GUIManager
		// looks players up by them.
		if (playerNumber >= 5) {
			Debug.LogError ("Too many players or to high of a player number");
		} else if (playerNumber <= 0) {
			Debug.LogError ("Player number to small");
		}

		batMesh.SetActive (false);
		rigidbody = GetComponent<Rigidbody>();
		// The bat collider starts disabled so that only the human collider is active at spawn.
		batMesh.GetComponentInParent<Collider>().enabled = false;
		collider = humanMesh.GetComponentInParent<Collider> ();
		animator = humanMesh.GetComponentInParent<Animator> ();
		
		// Waiting has no entry action, so the player stays idle until GameManager sets it to
		// Human.
		SetState (eState.Waiting);
		ResetAttackDelay ();

		GameManager.Singleton ().AddPlayer (gameObject);

		playerWeaponCollider = playerWeapon.gameObject.GetComponent<Collider> ();
		batWeaponCollider = batWeapon.gameObject.GetComponent<Collider> ();

		// Keeps the player's own weapon from colliding with its body.
		Physics.IgnoreCollision(collider, playerWeaponCollider, true);

		playerWeaponCollider.enabled = false;
		batWeaponCollider.enabled = false;
    }

	// Update is called once per frame
	private void Update ()
	{
        switch (state)
        {
	        case eState.Waiting:
				StateWaiting ();
				break;
			case eState.Human:
				StateHuman ();
				break;
	        case eState.Bat:
				StateBat ();
	            break;
        }
    }

	// Sets the states - logic for when transitions happen
	public void SetState (eState state)
	{
		// Waiting only stores the state and leaves the current mesh and collider as they were.
		this.state = state;

		// Enter new states
		switch (state) 
		{
			case eState.Human:
				humanMesh.SetActive (true);
				batMesh.SetActive (false);
				activeMesh = humanMesh;
				animator = humanMesh.GetComponentInParent<Animator> ();
				collider = humanMesh.GetComponentInParent<Collider> ();
				collider.enabled = true;
				ResetAttackDelay ();
				break;
			case eState.Bat:
				humanMesh.SetActive (false);
				batMesh.SetActive (true);
				activeMesh = batMesh;
				animator = batMesh.GetComponentInParent<Animator> ();
				collider = batMesh.GetComponentInParent<Collider> ();
				collider.enabled = true;
				ResetAttackDelay ();

				SoundManager.Singleton ().PlaySound ("Transform");
				break;
		}
	}

	public void StateWaiting ()
	{
		if (GameManager.Singleton ().GetState () == GameManager.eState.GameOver) {
			gameOverTimer += Time.deltaTime;

			// Any key to reopen game
			if (gameOverTimer >= 3f) {
				// Input is accepted only after 3 seconds of game over, and any key then reloads
				// the current scene.
				if (Input.anyKey) {
					Application.LoadLevel (Application.loadedLevelName);
				}
			}
		}
    }

	public void StateHuman ()
	{
		UpdateInput ();
        UpdateDamageFlicker ();
    }

	public void StateBat ()
	{
		UpdateInput ();
        UpdateDamageFlicker ();

		// Count down the time as a bat
		batTimer += Time.deltaTime;

		// If we are out of bat time, turn back into a human
		if (batTimer >= 5f) {
			// After 5 seconds as a bat the timer resets and the player turns back into a human.
			batTimer = 0f;
			Transform ();
		}
    }

	public void StateDead ()
	{
		deadTime -= Time.deltaTime;

        if (deadTime < 0)
        {
			deadTime = 3f;

			// Resets the dead timer for the next use and moves the player to (0, 1, 0) before
			// becoming Human.
			transform.position = new Vector3(0, 1, 0);

			SetState (eState.Human);
        }
    }

	private void UpdateInput ()
	{
		UpdateMovement ();
		UpdateJumping ();
		UpdateAttacking ();
    }

	private void UpdateMovement ()
	{
		float horiz = Input.GetAxisRaw ("Horizontal" + playerNumber);
		float vertical = Input.GetAxisRaw ("Vertical" + playerNumber);
		// Atan2 with horizontal first gives a heading measured from +z toward +x, e.g. horizontal
		// 1 and vertical 0 give 90 degrees.
		float angle = Mathf.Atan2 (horiz, vertical) * Mathf.Rad2Deg;

		float useMoveSpeed = 0;
		// Vertical input is ignored while a bat dash is running, and horizontal input always
		// moves.
		if (horiz != 0 || ((vertical != 0) && (batDashLength >= batDashDefaultLength))) {
			useMoveSpeed = moveSpeed;

			if (state == eState.Bat) {
				// Not rotating the bat while attacking
				if (attackDelay >= defaultAttackDelay) {
					transform.rotation = Quaternion.Euler (new Vector3 (0, angle, 0));
                }
			} else {
				transform.rotation = Quaternion.Euler (new Vector3 (0, angle, 0));
			}

			// Moves along the new facing at moveSpeed; useMoveSpeed only feeds the animator, which
			// gets 0 when there is no input.
			transform.Translate (Vector3.forward * moveSpeed * Time.deltaTime);
		}
		animator.SetFloat ("speed", useMoveSpeed);
		
	}

    private void UpdateJumping()
    {
		if (!CanJump ()) {
			print ("Stop jumping");
			animator.SetBool("jump", false);
		}

		if (Input.GetButton ("Jump" + playerNumber)) {
			print ("Keys being pressed");
			if (CanJump ()) {
				print ("Start jump");
				print (state.ToString ());
                Vector3 vel = rigidbody.velocity;
                rigidbody.velocity = new Vector3(vel.x, 10, vel.z);
				animator.SetBool("jump", true);
            }
        }
    }

	private void UpdateAttacking()
	{
		// See if the player is ready to attack
		if (attackDelay >= defaultAttackDelay) {
			if (Input.GetButtonDown ("Attack" + playerNumber)) {
                Attack();
			} else {
				playerWeaponCollider.enabled = false;
				batWeaponCollider.enabled = false;
			}
		} else {
			attackDelay += Time.deltaTime;
            if (state == eState.Human)
            {
                animator.SetBool("attack", false);
            }
		}

		// Check the bat timer
		CheckBatDashAttackTimer ();
	}

    private bool CanJump()
    {
		// Raycast downwards from the center to the end pivot of the player
		bool canJump = Physics.Raycast (collider.bounds.center, Vector3.down, collider.bounds.extents.y + 0.1f);

		// Only humans can jump
		bool isHuman = state == eState.Human;

		return (canJump && isHuman);
    }

	private void Attack ()
	{
		animator.SetBool ("attack", true);
        attackDelay = 0f;

		if (state == eState.Human) {
			playerWeaponCollider.enabled = true;
		} else {
			batWeaponCollider.enabled = true;
			// The integer Random.Range excludes its maximum, so this picks BatDash1 or BatDash2.
			SoundManager.Singleton ().PlaySound ("BatDash" + Random.Range (1, 3));
			// Zero starts a dash that CheckBatDashAttackTimer advances.
			batDashLength = 0f;
        }
	}

	private static float batDashDefaultLength = 0.8f;
	/// <summary>
	/// A dash lasts 0.8 seconds at 7 units per second, covering about 5.6 units.
	/// </summary>
	private float batDashLength = batDashDefaultLength;

	private void CheckBatDashAttackTimer ()
	{
		if (state == eState.Bat) {
			if (batDashLength < batDashDefaultLength) {
				batDashLength += Time.deltaTime;
				transform.Translate (new Vector3 (0, 0, 7 * Time.deltaTime));
			}
			// The bat's attack flag is cleared 0.5 seconds into the dash.
			if (animator.GetBool ("attack") && (batDashLength >= 0.5f)) {
				animator.SetBool ("attack", false);
			}
		}
	}

	public void Transform ()
	{
		// Turns off the outgoing form's collider; SetState then turns on the collider of the new
		// form.
		collider.enabled = false;
		SetState (state == eState.Human ? eState.Bat : eState.Human);
    }

    // Handle collisions with other objects
    private void OnCollisionEnter(Collision collision)
	{
		switch (collision.gameObject.tag)
        {
			case "Coin":
				Physics.IgnoreCollision (collider, collision.collider);
				break;
        }
    }

	private void OnTriggerEnter (Collider collider)
	{
		switch (collider.gameObject.tag) {
			case "Coin":
				// Coins cannot be picked up while the post-hit flicker runs.
				if (canTakeDamage) {
                    Destroy(collider.gameObject);
					AddCoin ();

					// Instantiate a plum slightly above the player
					Vector3 coinPlumPos = transform.position;
					++coinPlumPos.y;
					GameObject go = (GameObject)Instantiate (scorePlumPrefab, coinPlumPos, Quaternion.identity);
					go.GetComponent<TextMesh>().text = "+1";

					SoundManager.Singleton ().PlaySound ("PickupCoin");
                }
            break;

			case "Weapon":
				print("Hit by a weapon");
				TakeDamage(30, 50);
				// Ignores the weapon after the hit so that it deals damage once; OnTriggerExit
				// turns collision back on.
				Physics.IgnoreCollision(this.collider, collider, true);
				break;
		
			case "Pot":
				Vector3 potPlumPos = collider.gameObject.transform.position;
				++potPlumPos.y;
				// Pot objects are matched by name, e.g. player 2 banks only at "Pot2".
				if (collider.gameObject.name == "Pot" + this.playerNumber)
				{
					if (coins > 0) {
						GameManager.Singleton().MakeScorePlum(potPlumPos, "+" + coins);
						cashedCoins += coins;
						coins = 0;
						GUIManager.Singleton().UpdateScores();

						SoundManager.Singleton().PlaySound("CashIn");
					} else {
						GameManager.Singleton().MakeScorePlum(potPlumPos, "This is your pot!");
					}
				} else {
					GameManager.Singleton().MakeScorePlum(potPlumPos, "Not your pot!");
				}
				break;

			case "BatPickup":
				// Only a human can take the pickup, which then turns the player into a bat.
				if (state == eState.Human) {
					Destroy (collider.gameObject);
					Transform ();
				}
				break;
			}
    }

	private void OnTriggerExit(Collider collider)
	{
		switch (collider.gameObject.tag)
		{
			case "Weapon":
				Physics.IgnoreCollision(this.collider, collider, false);
				break;
		}
	}

	private void TakeDamage(int deltaHealth, int coinLossPercentage)
    {
		if (canTakeDamage) {
			health -= deltaHealth;
			lastDamageTimer = 0;
			canTakeDamage = false;

			// Drop based on a percentage of coins
			int numCoinsToDrop = (coins * coinLossPercentage) / 100;
			coins -= numCoinsToDrop;
			GUIManager.Singleton ().UpdateScores ();
			for (int i = 0; i < numCoinsToDrop; ++i) {
				// insideUnitCircle is a Vector2, so the offset has z of zero; y is then replaced,
				// leaving up to 5 units of spread along x, 3 units above the player.
				Vector3 posDiff = Random.insideUnitCircle * 5;
				Vector3 newPos = transform.position + posDiff;
				newPos.y = transform.position.y + 3f;
				GameObject go = (GameObject)Instantiate(coinPrefab, newPos, Quaternion.identity);
				go.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(0, 15, 0), ForceMode.VelocityChange);
            }
        }
    }

	private void UpdateDamageFlicker()
    {
		if (lastDamageTimer < defaultFlickerTimer) {
			// Counts frames and toggles the mesh every 8th frame until 2 seconds have passed, then
			// restores the mesh and damage.
			flicker++;
			lastDamageTimer += Time.deltaTime;

			// Flicker
			if (flicker % 8 == 0) {
				if (activeMesh.activeSelf) {
					activeMesh.SetActive(false);
				} else {
					activeMesh.SetActive (true);
                }
			}
		} else if (!canTakeDamage) {
			// Stop flickering
			canTakeDamage = true;
			activeMesh.SetActive(true);
            flicker = 0;
		}
    }

	private void ResetAttackDelay ()
	{
		// Bats wait 0.7 seconds between attacks and humans 0.3; the delay starts full, so the
		// player can attack at once.
		defaultAttackDelay = state == eState.Bat ? 0.7f : 0.3f;
		attackDelay = defaultAttackDelay;
	}

	// Getters and setters
	public bool CanTakeDamage ()
	{
		return canTakeDamage;
	}

	public void AddCoin ()
	{
		coins++;
		GUIManager.Singleton ().UpdateScores ();
	}

	public int GetCoins ()
	{
		return coins;
    }

	public int GetCoinsInPot ()
	{
		return cashedCoins;
	}

	public int GetPlayerNumber ()
	{
		return playerNumber;
    }

	public eState GetPlayerState()
	{
		return state;
    }
}
