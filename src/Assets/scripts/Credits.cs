/*
 * Scrolls the first child up until it passes y 1500; once finalImage reaches y 500, pins it there
 * and loads MainMenu after three seconds.
 */
using UnityEngine;

public class Credits : MonoBehaviour
{
	public GameObject finalImage;

	private Transform childTextHandle;
	private float speed = 125;
	private float stayTimer = 3f;

	// Use this for initialization
	private void Start ()
	{
		childTextHandle = transform.GetChild (0);
	}

	// Update is called once per frame
	private void Update ()
	{
		// Checked before moving, so the text can end slightly above 1500.
		if (childTextHandle.transform.position.y <= 1500) {
			childTextHandle.Translate (Vector3.up * speed * Time.deltaTime);
		}

		Vector3 childPos = finalImage.transform.position;
		if (childPos.y >= 500) {
			finalImage.transform.position = new Vector3 (childPos.x, 500, childPos.z);
			stayTimer -= Time.deltaTime;
			if (stayTimer <= 0) {
				stayTimer = 3f;
				Application.LoadLevel ("MainMenu");
			}
		}
	}
}
