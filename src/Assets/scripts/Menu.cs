/*
 * Scene loading and quit actions; ReloadCurrentLevel restarts the active scene by its name.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
	public void LoadLevel (string level)
	{
		Application.LoadLevel (level);
	}

	public void Quit ()
	{
		Application.Quit ();
	}

	public void ReloadCurrentLevel ()
	{
		Application.LoadLevel (Application.loadedLevelName);
	}
}
