/*
 * Moves the attached light from one fixed pose and look to another: Start stores start and end
 * rotation, color, intensity and shadow strength and applies the start values, then each
 * FixedUpdate blends all four by one shared factor.
 */
using UnityEngine;

public class Sun : MonoBehaviour {
    Light dirLight;
    Quaternion startRotation;
	Quaternion endRotation;
	Color32 startColor;
	Color32 endColor;
    float startIntensity;
	float endIntensity;
    float startStrength;
	float endStrength;
    float startTime;

    void Start()
    {
        dirLight = GetComponent<Light>();
        startRotation = Quaternion.Euler(35.0f, 220.0f, 283.0f);
        endRotation = Quaternion.Euler(24.0f, 200.0f, 273.0f);
        startColor = new Color32(86, 192, 255, 255);
        endColor = new Color32(0, 123, 184, 255);
        startIntensity = 1.4f;
        endIntensity = 1.9f;
        startStrength = 0.5f;
        endStrength = 0.7f;
        startTime = Time.time;
        transform.rotation = startRotation;
        dirLight.color = startColor;
        dirLight.intensity = startIntensity;
        dirLight.shadowStrength = startStrength;
    }

    void FixedUpdate()
    {
        // The factor is elapsed seconds times the step length; with a 0.02 s fixed step it reaches
        // 1 after 50 s, and the Lerp calls clamp it, so values then stay at the end set.
        float currentTime = (Time.time - startTime) * Time.deltaTime;
        transform.rotation = Quaternion.Lerp(startRotation, endRotation, currentTime);
        dirLight.color = Color32.Lerp(startColor, endColor, currentTime);
        dirLight.intensity = Mathf.Lerp(startIntensity, endIntensity, currentTime);
        dirLight.shadowStrength = Mathf.Lerp(startStrength, endStrength, currentTime);
    }
}
