/*
 * Fades a GUI texture in by 0.02 alpha per frame, holds it two seconds, fades it out at the same
 * rate, then loads the next scene; any key press loads it at once.
 */
using UnityEngine;
using System.Collections;

public class SplashScreenTexture : MonoBehaviour {

	GUITexture texture;
	float alpha;
	Color color;
	bool goingUp = true;

	void Start () {
		texture = GetComponent<GUITexture>();
	}

	void Update () {
		FadeInAndOut();
	}

	void FadeInAndOut () {
		if(goingUp)
		{
			UpdateAlpha(0.02f);
		}
		if(goingUp && texture.color.a >= 1)
		{
			// Clearing goingUp lets this block run once, so only one fade-out coroutine starts.
			goingUp = false;
			alpha = 1;
			StartCoroutine(FadeOut());
		}
		if(Input.anyKeyDown)
		{
			Application.LoadLevel(Application.loadedLevel+1);
		}
	}

	public void UpdateAlpha(float a)
	{
		alpha += a;
		texture.color = new Color(
			texture.color.r,
			texture.color.g,
			texture.color.b,
			alpha);
	}

	public IEnumerator FadeOut()
	{
		yield return new WaitForSeconds(2);
		while(alpha > 0)
		{
			UpdateAlpha(-0.02f);
			if(alpha <= 0)
			{
				alpha = 0;
				Application.LoadLevel(Application.loadedLevel+1);

			}
			yield return null;
		}
	}
}
