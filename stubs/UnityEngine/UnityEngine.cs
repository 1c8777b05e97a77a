// A stand-in for the Unity engine: no renderer, no sound output, a simple physics step; only the
// members that src/, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum Space { World }

	public class Object
	{
		public string name;

		public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, original.transform.rotation);

		// References into the copied hierarchy point at the copies.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			Dictionary<object, object> copies = new();
			GameObject copy = Copy(original, null, copies);
			copy.name += "(Clone)";
			(copy.transform.localPosition, copy.transform.localRotation) = (position, rotation);
			foreach(Component c in copies.Values.OfType<Component>())
				foreach(FieldInfo f in c.GetType().GetFields(Time.members))
					if(f.GetValue(c) is object v && copies.TryGetValue(v, out object to))
						f.SetValue(c, to);
			return copy;
		}

		static GameObject Copy(GameObject o, Transform parent, Dictionary<object, object> copies)
		{
			GameObject c = new(o.name) { tag = o.tag };
			c.SetActive(o.activeSelf);
			(c.transform.parent, c.transform.localPosition, c.transform.localRotation) = (parent, o.transform.localPosition, o.transform.localRotation);
			copies[o] = c;
			foreach(Component k in o.components)
				c.components.Add((Component)(copies[k] = k.MemberwiseClone()));
			foreach(GameObject child in SceneManager.objects.Where(x => x.transform.parent == o.transform).ToList())
				Copy(child, c.transform, copies);
			return c;
		}

		// At the end of the step t seconds on.
		public static void Destroy(GameObject obj, float t = 0) => obj.destroyAt = Math.Min(obj.destroyAt, Time.time + t);
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;
		public readonly List<Component> components = new();
		public bool activeSelf { get; private set; } = true;
		internal float destroyAt = float.MaxValue;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			SceneManager.objects.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new() { gameObject = this };
			components.Add(c);
			return c;
		}

		static IEnumerable<GameObject> Active => SceneManager.objects.Where(o => o.activeInHierarchy);
		string path => transform.parent == null ? name : transform.parent.gameObject.path + "/" + name;
		public static GameObject Find(string name) => Active.FirstOrDefault(o => o.name == name || o.path == name);
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// A tag that no object carries gives an empty array here; Unity throws for a tag not
		/// defined in its tag list.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Active.Where(o => o.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component
	{
		public Transform parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		// The game places root objects only.
		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = value;
		}

		public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 TransformVector(Vector3 v) => rotation * v;
		public void Translate(Vector3 v, Space relativeTo) => position = position + v;
		public void Rotate(Vector3 euler) => localRotation = localRotation * Quaternion.Euler(euler.x, euler.y, euler.z);
		// Sees inactive children too.
		public Transform Find(string name) => SceneManager.objects.FirstOrDefault(o => o.transform.parent == this && o.name == name)?.transform;
	}

	public class Behaviour : Component { public bool enabled = true; internal bool started; }

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string method, float time) => InvokeRepeating(method, time, -1);
		public void InvokeRepeating(string method, float time, float repeatRate) => Time.Start(this, Calls(method, time, repeatRate), method);
		public void CancelInvoke(string method) => Time.timers.RemoveAll(t => t.owner == this && t.method == method);
		public void StartCoroutine(IEnumerator routine) => Time.Start(this, routine, null);

		IEnumerator Calls(string method, float time, float repeatRate)
		{
			yield return new WaitForSeconds(time);
			do
			{
				Time.Message(this, method);
				yield return new WaitForSeconds(repeatRate);
			} while(repeatRate >= 0);
		}
	}

	public record WaitForSeconds(float seconds);

	// Mass 1, no gravity, no drag.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public void AddForce(Vector3 force) => velocity = velocity + force * Time.deltaTime;
		public void AddRelativeForce(Vector3 force) => AddForce(transform.rotation * force);
	}

	// A circle in the x-y plane.
	public class Collider : Component { public float radius = 0.5f; public bool isTrigger; }

	public class Collision { public GameObject gameObject; }

	public class SpriteRenderer : Component { public Sprite sprite; }

	public class Sprite : Object { }

	public class Material : Object { }

	public class RectTransform { public Vector2 sizeDelta; }

	// Plays nothing; it counts as playing from Play() on while its object is active.
	public class AudioSource : Behaviour
	{
		public float volume = 1;
		bool played;
		public bool isPlaying => played && gameObject.activeInHierarchy;
		public void Play() => played = true;
	}

	/// <summary>
	/// Quit only sets the flag, which the example's command loop checks; Unity would close the
	/// running player.
	/// </summary>
	public static class Application { public static bool quit; public static void Quit() => quit = true; }

	public static class Input
	{
		// Held down by the example or a test.
		public static readonly Dictionary<string, float> held = new();
		/// <summary>
		/// The held value comes back raw and at once, while Unity smooths keyboard axes toward ±1
		/// over time.
		/// </summary>
		public static float GetAxis(string axis) => held.GetValueOrDefault(axis);
		/// <summary>
		/// A name that is not held gives false here; Unity throws for an unknown key name.
		/// </summary>
		public static bool GetKey(string key) => held.ContainsKey(key);
	}

	public static class Mathf { public static float Pow(float f, float p) => MathF.Pow(f, p); }

	public static class Random
	{
		public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
		public static float Range(float min, float max) => min + System.Random.Shared.NextSingle() * (max - min);
	}

	// The game loop: Advance runs fixed steps of deltaTime.
	public static class Time
	{
		internal record Timer(MonoBehaviour owner, IEnumerator routine, string method) { public float due; }

		/// <summary>
		/// In Unity deltaTime varies per frame and time runs by itself. Here each step lasts 0.02 s
		/// and runs FixedUpdate and Update once each, and time only moves in Advance, which rounds
		/// to whole steps (0.1 s is 5 steps).
		/// </summary>
		public const float deltaTime = 0.02f;
		internal const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static int steps;
		public static float time => steps * deltaTime;
		internal static readonly List<Timer> timers = new();
		static HashSet<(Collider, Collider)> contacts = new();

		static bool due(float at) => at <= time + 0.001f;

		public static void Advance(float seconds)
		{
			for(int n = (int)MathF.Round(seconds / deltaTime); n > 0; n--)
				Step();
		}

		static void Step()
		{
			steps++;
			List<Component> components = SceneManager.objects.SelectMany(o => o.components).ToList();
			bool gone(Transform t) => t != null && (due(t.gameObject.destroyAt) || gone(t.parent));
			bool on(Behaviour b) => b.enabled && b.gameObject.activeInHierarchy;
			void send(GameObject o, string message, object arg = null)
			{
				foreach(Behaviour b in components.OfType<Behaviour>().Where(b => (o == null || b.gameObject == o) && b.started && on(b)))
					Message(b, message, arg);
			}
			foreach(Behaviour b in components.OfType<Behaviour>().Where(b => !b.started && on(b)))
			{
				b.started = true;
				Message(b, "Start");
			}
			send(null, "FixedUpdate");

			foreach(Rigidbody r in components.OfType<Rigidbody>().Where(r => r.gameObject.activeInHierarchy))
				r.transform.position = r.transform.position + r.velocity * deltaTime;
			List<Collider> colliders = components.OfType<Collider>().Where(c => c.gameObject.activeInHierarchy).ToList();
			HashSet<(Collider, Collider)> touching = new();
			foreach(Collider a in colliders)
				foreach(Collider b in colliders.SkipWhile(c => c != a).Skip(1))
				{
					if(Vector2.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius)
						continue;
					bool first = touching.Add((a, b)) && !contacts.Contains((a, b)), trigger = a.isTrigger || b.isTrigger;
					if(trigger && !first)
						continue;
					// Unlike Unity, these messages need no Rigidbody, triggers get only
					// OnTriggerEnter, and no Exit or OnTriggerStay message is ever sent.
					string message = trigger ? "OnTriggerEnter" : first ? "OnCollisionEnter" : "OnCollisionStay";
					send(a.gameObject, message, trigger ? b : new Collision { gameObject = b.gameObject });
					send(b.gameObject, message, trigger ? a : new Collision { gameObject = a.gameObject });
				}
			contacts = touching;

			send(null, "Update");
			foreach(Timer t in timers.Where(t => due(t.due)).ToList())
				if(timers.Contains(t))
					Try(() => Resume(t));
			send(null, "LateUpdate");

			if(SceneManager.objects.RemoveAll(o => gone(o.transform)) > 0)
				timers.RemoveAll(t => !SceneManager.objects.Contains(t.owner.gameObject));
		}

		internal static void Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			Timer t = new(owner, routine, method);
			timers.Add(t);
			Resume(t);
		}

		// Runs the coroutine to its next yield; an Invoke cancelled meanwhile stays cancelled.
		static void Resume(Timer t)
		{
			if(t.routine.MoveNext())
				t.due = time + ((t.routine.Current as WaitForSeconds)?.seconds ?? 0);
			else
				timers.Remove(t);
		}

		// A script's exception is printed and the game goes on.
		internal static void Message(Behaviour b, string name, object arg = null)
		{
			MethodInfo m = b.GetType().GetMethod(name, members);
			if(m != null)
				Try(() => m.Invoke(b, arg == null ? null : new[] { arg }));
		}

		static void Try(Action a)
		{
			try { a(); }
			catch(Exception e) { Console.Error.WriteLine(e.InnerException ?? e); }
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 up => new(0, 1, 0);
		public static Vector3 zero => new();
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
		public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
		public static float Distance(Vector2 a, Vector2 b) => Vector3.Distance(new(a.x, a.y, 0), new(b.x, b.y, 0));
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new(0, 0, 0, 1);
		// Degrees; turns about z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) => Turn(new(0, 1, 0), y) * Turn(new(1, 0, 0), x) * Turn(new(0, 0, 1), z);
		static Quaternion Turn(Vector3 axis, float degrees)
		{
			Vector3 v = axis * MathF.Sin(degrees * MathF.PI / 360);
			return new(v.x, v.y, v.z, MathF.Cos(degrees * MathF.PI / 360));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new(q.x, q.y, q.z), t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour { public RectTransform rectTransform = new(); }

	public class Text : Behaviour { public string text; }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene { public string name; }

	public static class SceneManager
	{
		// The build settings' scene list: each scene's builder by name.
		public static readonly Dictionary<string, Action> buildSettings = new();
		// The loaded scene's objects, in creation order.
		public static readonly List<GameObject> objects = new();
		static Scene active;

		public static Scene GetActiveScene() => active;

		public static void LoadScene(string name)
		{
			// The scene is replaced at once; Unity's LoadScene completes on the next frame.
			objects.Clear();
			Time.timers.Clear();
			active.name = name;
			buildSettings[name]();
		}
	}
}
