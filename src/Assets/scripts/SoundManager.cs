/*
 * Keeps one persistent sound player across scenes: on start it survives scene loads, destroys
 * other instances, caches the main camera, makes sure a saved volume preference exists and reads
 * it, then indexes its child audio sources by object name in a static dictionary. PlaySound looks
 * a name up there and plays that clip at the camera's position with the cached volume, while
 * SetNewVolume rescales, clamps and saves a new one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	public static Dictionary<string, AudioSource> audioSources;
	public Camera mainCamera;
	private float volume;
	public static SoundManager sm;


	void Start () {
		DontDestroyOnLoad(gameObject);

		SoundManager[] objects = FindObjectsOfType<SoundManager>();
			SetupCamera();
		foreach (SoundManager obj in objects)
		{
			if (obj != this)
				Destroy (obj.gameObject);
		}

		// The preference is created before it is read, so GetVolume finds a saved value here.
		CheckVolumePrefs();
		volume = GetVolume();

		audioSources = new Dictionary<string, AudioSource>();
		AddSoundsToDictionary();
	}

	public static SoundManager Singleton(){
		if(!sm)
			sm = FindObjectOfType<SoundManager>();
		return sm;
	}

	public void SetupCamera(){
		mainCamera = Camera.main;
	}

	void AddSoundsToDictionary()
	{ 
		AudioSource[] allSounds = gameObject.GetComponentsInChildren<AudioSource>();

		for (int counter = 0; counter < allSounds.Length; counter++)
		{
			// Sources are keyed by their GameObject name, so a later child with the same name
			// replaces an earlier one.
			audioSources[allSounds[counter].gameObject.name] = allSounds[counter];
			DontDestroyOnLoad(allSounds[counter]);				
		}
	}
	
	public void PlaySound(string soundName)
	{
		AudioSource source;
		if (audioSources.TryGetValue(soundName, out source) && source != null)
		{
			AudioSource.PlayClipAtPoint(source.clip, mainCamera.transform.position, volume); //Now plays all audios from main camera position
		}
		else
		{
			Debug.LogError("You tried to play a non-existing sound");
		}
	}
	
	public void CheckVolumePrefs()
	{
		if (!PlayerPrefs.HasKey("volume"))
		{
			PlayerPrefs.SetFloat("volume", 1.0f);		
			PlayerPrefs.Save();
		}		
	}
	
	public float GetVolume()
	{
		float v;
		
		if (PlayerPrefs.HasKey("volume"))
		{
			v = PlayerPrefs.GetFloat("volume");
		}
		else
		{
			v = 1.0f;
		}
		
		return v;
	}

	public void SetNewVolume(float newVolume)
	{
		// The input is divided by 100 and rounded; for example 50 gives Round(50000) / 100000 =
		// 0.5, and inputs above 100 clamp to 1.
		newVolume = Mathf.Round(newVolume * 1000) / 100000.0f;
		
		if (newVolume > 1.0f)
		{
			newVolume = 1.0f;
		}
		else if(newVolume < 0.0f)
		{
			newVolume = 0.0f;
		}
		
		if (PlayerPrefs.HasKey("volume"))
		{			
			PlayerPrefs.SetFloat("volume", newVolume);
			PlayerPrefs.Save();
		}
		else
		{
			Debug.LogError("SetNewVolume has an error, please investigate.");
		}

		// The cached volume changes even when the preference was not saved.
		volume = newVolume;
	}
}
