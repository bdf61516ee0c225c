/*
 * Each physics step while the game manager reports Playing, fires a coin from the SpawnPos child
 * once per second with a random push; on GameOver it sets the animator's Finish flag instead.
 */
using UnityEngine;

public class CoinSpitter : MonoBehaviour
{
	public GameObject coinPrefab;

	private float spitTimer;
	private float defaultSpitTime = 1f;
	private Transform spawnPos;

	// Use this for initialization
	private void Start ()
	{
		spawnPos = transform.FindChild ("SpawnPos");
	}

	private void FixedUpdate ()
	{
		if (GameManager.Singleton ().GetState () == GameManager.eState.GameOver) {
			GetComponent<Animator> ().SetBool ("Finish", true);
		}

		if (GameManager.Singleton ().GetState () != GameManager.eState.Playing) {
			return;
		}

		spitTimer += Time.deltaTime;
		if (spitTimer >= defaultSpitTime) {
            spitTimer = 0;

			GameObject go = (GameObject)Instantiate (coinPrefab, spawnPos.position, transform.rotation);
			// Random velocity change in local space: sideways -10 to 10, up 3 to 30, forward 1 to
			// 20.
			float x = Random.Range (-10f, 10f);
			float y = Random.Range (3f, 30f);
			float z = Random.Range (1f, 20f);
			Vector3 forceVec = new Vector3 (x, y, z);

			go.GetComponent<Rigidbody> ().AddRelativeForce (forceVec, ForceMode.VelocityChange);
        }
	}
}
