/*
 * Tags and numbers the pot by potCounter, starting Shake at a random phase.
 */
using UnityEngine;

public class Pot : MonoBehaviour
{
	public int potCounter = 0;

	// Use this for initialization
	private void Start()
	{
		tag = "Pot";
		name = "Pot" + potCounter;
		GetComponent<Animator> ().Play ("Shake", 0, Random.Range (0f, 1f));
	}
}
