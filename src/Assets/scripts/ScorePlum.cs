/*
 * Floats the object upward and fades its material alpha, destroying it once fully transparent; at
 * fadeSpeed 2 that takes about half a second from full opacity.
 */
using UnityEngine;

public class ScorePlum : MonoBehaviour
{
	private Renderer renderer;
	private float moveSpeed = 6;
	private float fadeSpeed = 2;

	// Use this for initialization
	private void Start ()
	{
		renderer = GetComponent<Renderer> ();
	}

	// Update is called once per frame
	private void FixedUpdate ()
	{
		transform.Translate (Vector3.up * moveSpeed * Time.deltaTime);
		Color color = GetComponent<Renderer> ().material.color;
		color.a -= fadeSpeed * Time.deltaTime;
		renderer.material.color = color;
		if (color.a <= 0) {
			Destroy (gameObject);
		}
	}
}
