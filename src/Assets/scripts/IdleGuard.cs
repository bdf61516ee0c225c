using UnityEngine;

public class IdleGuard : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
	{
		GetComponentInChildren<Animator>().Play("Idle", 0, Random.Range(0f, 1f));
	}
}
