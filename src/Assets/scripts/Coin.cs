using UnityEngine;

public class Coin : MonoBehaviour
{
	private Collider coll;
	private float life = 15;

	private void Start ()
	{
		coll = GetComponent<Collider> ();
	}

	private void Update ()
	{
		transform.Rotate (0, 200 * Time.deltaTime, 0); // Spin
		life -= Time.deltaTime; // Kill off the coin if it has been alive for too long
		if (life <= 0) {
			Destroy (gameObject);
		}
	}

	private void OnCollisionEnter (Collision collision)
	{
		switch (collision.gameObject.tag) {
		case "Coin":
            Physics.IgnoreCollision(coll, collision.collider);
			break;
        }
	}
}
