// Stands in for the Unity engine: the components that the scripts use, keeping their values (no drawing, no sound).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Behaviour
	{
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = new Vector3 (1, 1, 1);

		/// <summary>
		/// Extents are half the size whatever the object's rotation or scale, where Unity's bounds
		/// enclose the rotated, scaled box.
		/// </summary>
		public Bounds bounds => new Bounds { center = transform.position + transform.rotation * center, extents = size / 2 };
	}

	public class Collision
	{
		public Collider collider;

		public GameObject gameObject => collider.gameObject;
	}

	public enum ForceMode
	{
		VelocityChange
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;

		public void AddRelativeForce (Vector3 force, ForceMode mode)
		{
			velocity += transform.rotation * force;
		}
	}

	public class Animator : Behaviour
	{
		public string state;
		public float normalizedTime;
		private Dictionary<string, object> parameters = new Dictionary<string, object> ();

		public void Play (string stateName, int layer = -1, float normalizedTime = 0)
		{
			(state, this.normalizedTime) = (stateName, normalizedTime);
		}

		public void SetBool (string name, bool value)
		{
			parameters[name] = value;
		}

		public bool GetBool (string name)
		{
			return parameters.GetValueOrDefault (name) is true;
		}

		public void SetFloat (string name, float value)
		{
			parameters[name] = value;
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main => Object.FindObjectsOfType<Camera> ().FirstOrDefault (camera => camera.tag == "MainCamera");
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity;
		public float shadowStrength;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		public static void PlayClipAtPoint (AudioClip clip, Vector3 position, float volume)
		{
			// Only the clip name and volume are printed and the position is ignored, where Unity
			// plays the clip at that point.
			Console.WriteLine ($"sound {clip.name}, volume {volume}");
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public Material material = new Material ();

		internal override Object Clone ()
		{
			Renderer copy = (Renderer)base.Clone ();
			copy.material = new Material { color = material.color };
			return copy;
		}
	}

	public class GUITexture : Behaviour
	{
		public Color color = Color.white;
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
	}
}
