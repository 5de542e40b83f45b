// A plain stand-in for the Unity engine, which these machines lack: only the UnityEngine members
// that the game's scripts call, a few the example needs to play the host, and Host, which runs a
// frame. Nothing is drawn and no sound plays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public float this [int i] { get { return i == 0 ? x : i == 1 ? y : z; } }
		public float magnitude { get { return (float)Math.Sqrt (Dot (this, this)); } }
		public Vector3 normalized { get { return this / magnitude; } }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }
		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public override string ToString () { return string.Format ("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		public static Quaternion AngleAxis (float angle, Vector3 axis)
		{
			double half = angle * Math.PI / 360;
			Vector3 v = axis.normalized * (float)Math.Sin (half);
			return new Quaternion (v.x, v.y, v.z, (float)Math.Cos (half));
		}

		// Turns about y, then x, then z, in the object's own axes.
		public static Quaternion Euler (float x, float y, float z)
		{
			return AngleAxis (y, Vector3.up) * AngleAxis (x, new Vector3 (1, 0, 0)) * AngleAxis (z, Vector3.forward);
		}

		public static Quaternion FromToRotation (Vector3 from, Vector3 to)
		{
			Vector3 axis = Vector3.Cross (from, to);
			float angle = (float)(Math.Atan2 (axis.magnitude, Vector3.Dot (from, to)) * 180 / Math.PI);
			if (axis.magnitude < 1e-6f)
			{
				axis = Vector3.Cross (from, Math.Abs (from.x) < 0.9f ? new Vector3 (1, 0, 0) : Vector3.up);
			}
			return AngleAxis (angle, axis);
		}

		public static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }

		public static Quaternion operator * (Quaternion a, Quaternion b)
		{
			return new Quaternion (a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3 (q.x, q.y, q.z), t = Vector3.Cross (u, v) * 2;
			return v + t * q.w + Vector3.Cross (u, t);
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public Transform transform { get { return collider.transform; } }
	}

	public class Object
	{
		public string name;

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = ((GameObject)original).Copy (null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static void Destroy (Object obj) { Destroy (obj, 0); }
		/// <summary>
		/// The cast means only GameObjects can be destroyed here; Unity's Destroy also removes
		/// single components.
		/// </summary>
		public static void Destroy (Object obj, float t) { Host.doomed[(GameObject)obj] = Time.time + t; }
		public static T[] FindObjectsOfType<T> () where T : Component { return Host.Active ().SelectMany (o => o.components).OfType<T> ().ToArray (); }
		public static T FindObjectOfType<T> () where T : Component { return FindObjectsOfType<T> ().FirstOrDefault (); }
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			Host.all.Add (this);
		}

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { activeSelf = value; }
		public T GetComponent<T> () where T : Component { return components.OfType<T> ().FirstOrDefault (); }
		public static GameObject[] FindGameObjectsWithTag (string tag) { return Host.Active ().Where (o => o.tag == tag).ToArray (); }

		public T AddComponent<T> () where T : Component, new ()
		{
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		// A copy of this object, its components and its children, under the given parent.
		internal GameObject Copy (Transform parent)
		{
			GameObject copy = new GameObject (parent == null ? name + "(Clone)" : name);
			copy.tag = tag;
			copy.activeSelf = activeSelf;
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component component in components.Skip (1))
			{
				copy.components.Add (component.Copy (copy));
			}
			foreach (GameObject child in Host.all.Where (o => o.transform.parent == transform).ToList ())
			{
				child.Copy (copy.transform);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T> (); }

		// Calls the method of that name, private ones too, on each MonoBehaviour of the object.
		public void SendMessage (string methodName)
		{
			foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour> ().ToList ())
			{
				behaviour.Call (methodName);
			}
		}

		internal virtual Component Copy (GameObject owner)
		{
			Component copy = (Component)MemberwiseClone ();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition, localScale = new Vector3 (1, 1, 1);
		public Quaternion localRotation = Quaternion.identity;
		public Transform parent;
		public Transform root { get { return parent == null ? this : parent.root; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse (parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value; }
		}

		public void Translate (Vector3 translation) { position += rotation * translation; }
		public void Rotate (float x, float y, float z) { localRotation = localRotation * Quaternion.Euler (x, y, z); }
		public bool IsChildOf (Transform other) { return this == other || (parent != null && parent.IsChildOf (other)); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Collider : Behaviour
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3 (1, 1, 1);
	}

	public class Rigidbody : Component
	{
	}

	// Keeps its object at the offset from the body that it had when connected.
	public class FixedJoint : Component
	{
		Rigidbody body;
		Vector3 offset;

		public Rigidbody connectedBody
		{
			get { return body; }
			set { body = value; offset = transform.position - value.transform.position; }
		}

		/// <summary>
		/// Here the object is moved onto the body plus its offset once per frame; Unity holds it
		/// there through physics.
		/// </summary>
		internal void Follow () { if (body != null) transform.position = body.transform.position + offset; }
	}

	public class Animation : Behaviour
	{
		public string playing;
		public void Play (string clip) { playing = clip; }
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		/// <summary>
		/// Plays nothing in this stub, unlike Unity, which plays the clip.
		/// </summary>
		public void Play () { }
		public static void PlayClipAtPoint (AudioClip clip, Vector3 position, float volume) { }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		public static Camera main
		{
			get { return GameObject.FindGameObjectsWithTag ("MainCamera").Select (o => o.GetComponent<Camera> ()).FirstOrDefault (c => c != null && c.enabled); }
		}

		float Slope { get { return (float)Math.Tan (fieldOfView * Math.PI / 360); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Ray ScreenPointToRay (Vector3 point)
		{
			Vector3 local = new Vector3 ((2 * point.x / Screen.width - 1) * Slope * Aspect, (2 * point.y / Screen.height - 1) * Slope, 1);
			return new Ray (transform.position, transform.rotation * local);
		}

		public Vector3 WorldToScreenPoint (Vector3 point)
		{
			Vector3 local = Quaternion.Inverse (transform.rotation) * (point - transform.position);
			return new Vector3 ((local.x / local.z / Slope / Aspect + 1) * Screen.width / 2, (local.y / local.z / Slope + 1) * Screen.height / 2, local.z);
		}
	}

	public static class Physics
	{
		// The nearest enabled box collider of an active object that the ray enters within maxDistance.
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit ();
			hitInfo.distance = maxDistance;
			// Boxes are treated as axis-aligned and unscaled, ignoring the object's rotation and
			// scale, which Unity's BoxCollider follows.
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider> ().Where (b => b.enabled))
			{
				float near = 0, far = maxDistance;
				int axis = -1;
				for (int i = 0; i < 3; i++)
				{
					float low = (box.transform.position[i] - box.size[i] / 2 - ray.origin[i]) / ray.direction[i];
					float high = (box.transform.position[i] + box.size[i] / 2 - ray.origin[i]) / ray.direction[i];
					if (low > high)
					{
						float swap = low; low = high; high = swap;
					}
					if (low > near)
					{
						near = low;
						axis = i;
					}
					far = Math.Min (far, high);
				}
				if (axis >= 0 && near <= far && near < hitInfo.distance)
				{
					float[] normal = new float[3];
					normal[axis] = -Math.Sign (ray.direction[axis]);
					hitInfo.collider = box;
					hitInfo.distance = near;
					hitInfo.point = ray.origin + ray.direction * near;
					hitInfo.normal = new Vector3 (normal[0], normal[1], normal[2]);
				}
			}
			return hitInfo.collider != null;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		class Routine
		{
			public IEnumerator body;
			public float at;
			public int frame;
		}

		internal bool started;
		List<Routine> routines = new List<Routine> ();

		public void StartCoroutine (IEnumerator routine)
		{
			if (routine.MoveNext ())
			{
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				routines.Add (new Routine { body = routine, at = Time.time + (wait == null ? 0 : wait.seconds), frame = Host.frame });
			}
		}

		public void StartCoroutine (string methodName) { StartCoroutine ((IEnumerator)Call (methodName)); }

		internal object Call (string methodName)
		{
			MethodInfo method = GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return method == null ? null : method.Invoke (this, null);
		}

		// Resumes, from the next frame on, each coroutine whose wait has run out in game time.
		internal void Resume ()
		{
			foreach (Routine routine in routines.Where (r => r.frame < Host.frame && r.at <= Time.time).ToList ())
			{
				routines.Remove (routine);
				StartCoroutine (routine.body);
			}
		}

		internal override Component Copy (GameObject owner)
		{
			MonoBehaviour copy = (MonoBehaviour)base.Copy (owner);
			copy.started = false;
			copy.routines = new List<Routine> ();
			return copy;
		}
	}

	public enum KeyCode { Escape }

	public enum TouchPhase { Began }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	// What the host sets for one frame: touches, keys pressed down and axes.
	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static List<KeyCode> keys = new List<KeyCode> ();
		public static Dictionary<string, float> axes = new Dictionary<string, float> ();
		public static int touchCount { get { return touches.Length; } }
		public static bool GetKeyDown (KeyCode key) { return keys.Contains (key); }

		public static float GetAxis (string axisName)
		{
			float value;
			axes.TryGetValue (axisName, out value);
			return value;
		}
	}

	public static class Time
	{
		public static float timeScale = 1, deltaTime, time;
	}

	public static class Screen
	{
		public static int width = 800, height = 480;
	}

	// No scenes exist here: loading one ends the frame with an empty scene.
	public static class Application
	{
		public static int loadedLevel;
		public static string loadedLevelName;
		internal static object asked;
		/// <summary>
		/// Only records the request; the host clears every object at the end of the frame. For a
		/// level loaded by number, loadedLevelName is left null, where Unity gives the scene's
		/// name.
		/// </summary>
		public static void LoadLevel (int index) { asked = index; }
		public static void LoadLevel (string name) { asked = name; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> values = new Dictionary<string, int> ();
		/// <summary>
		/// Values live only in memory for this run; Unity saves PlayerPrefs across runs.
		/// </summary>
		public static void SetInt (string key, int value) { values[key] = value; }

		public static int GetInt (string key)
		{
			int value;
			values.TryGetValue (key, out value);
			return value;
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random ();
		public static int Range (int min, int max) { return random.Next (min, max); }
		/// <summary>
		/// Never returns max, since NextDouble is below 1, while Unity's float Range can return
		/// max.
		/// </summary>
		public static float Range (float min, float max) { return min + (float)random.NextDouble () * (max - min); }
	}

	public static class Mathf
	{
		public static float Clamp (float value, float min, float max) { return Math.Max (min, Math.Min (max, value)); }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
	}

	// Not a Unity name: the host's frame loop.
	public static class Host
	{
		public static float frameLength = 0.05f;
		internal static int frame;
		internal static List<GameObject> all = new List<GameObject> ();
		internal static Dictionary<GameObject, float> doomed = new Dictionary<GameObject, float> ();

		internal static List<GameObject> Active () { return all.Where (o => o.activeInHierarchy).ToList (); }

		static List<MonoBehaviour> Behaviours () { return Object.FindObjectsOfType<MonoBehaviour> ().Where (b => b.enabled).ToList (); }

		// Runs one frame; true when a level was asked for, which leaves the scene empty.
		public static bool Frame ()
		{
			frame++;
			Time.deltaTime = frameLength * Time.timeScale;
			Time.time += Time.deltaTime;
			List<MonoBehaviour> fresh;
			while ((fresh = Behaviours ().Where (b => !b.started).ToList ()).Count > 0)
			{
				foreach (MonoBehaviour behaviour in fresh)
				{
					behaviour.started = true;
					behaviour.Call ("Start");
				}
			}
			foreach (MonoBehaviour behaviour in Behaviours ())
			{
				if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
				{
					behaviour.Call ("Update");
				}
			}
			foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour> ())
			{
				behaviour.Resume ();
			}
			foreach (FixedJoint joint in Object.FindObjectsOfType<FixedJoint> ())
			{
				joint.Follow ();
			}
			foreach (GameObject gone in doomed.Where (d => d.Value <= Time.time).Select (d => d.Key).ToList ())
			{
				doomed.Remove (gone);
				all.RemoveAll (o => o.transform.IsChildOf (gone.transform));
			}
			Input.touches = new Touch[0];
			Input.keys.Clear ();
			Input.axes.Clear ();
			if (Application.asked == null)
			{
				return false;
			}
			all.Clear ();
			doomed.Clear ();
			Application.loadedLevelName = Application.asked as string;
			Application.loadedLevel = Application.asked is int ? (int)Application.asked : -1;
			Application.asked = null;
			return true;
		}
	}
}
