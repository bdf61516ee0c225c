/*
 * Spins and bobs the object in place, then destroys it after a random lifetime of 3 to 5 seconds.
 */
using UnityEngine;

public class BatPowerup : MonoBehaviour
{
	private float startY;
	private float life;

	// Use this for initialization
	private void Start ()
	{
		startY = transform.position.y;
		life = Random.Range (3f, 5f);
	}
	
	// Update is called once per frame
	private void Update ()
	{
		transform.Rotate (0, 100f * Time.deltaTime, 0);
		// Bob height follows Time.time, so it swings 0.5 above and below the start height.
		transform.position = new Vector3 (transform.position.x, startY + Mathf.Sin (Time.time) * 0.5f, transform.position.z);
		
		
		life -= Time.deltaTime;
		
		if (life <= 0) {
			life = 0;
			Destroy (gameObject);
		}
	}
}
