// A stand-in for Unity's engine (UnityEngine), which can't be had here: only the members that the
// game's scripts and its host call, with the vector and rotation math handed on to System.Numerics,
// a ray test against spheres, and a frame loop (Application.RunFrame) in place of the engine's own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		public override string ToString () { return name; }
		/// <summary>
		/// Only a null reference gives false in this stub, whereas Unity's operator also gives
		/// false for an object that has been destroyed.
		/// </summary>
		public static implicit operator bool (Object o) { return !ReferenceEquals(o, null); }
	}

	public class Texture : Object {}
	public class AudioClip : Object {}
	public class Material : Object { public Texture mainTexture; }

	public class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public string tag;
		public Transform transform;

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public static GameObject Find (string name) { return scene.Find(o => o.name == name); }
		public T AddComponent<T> () where T : Component { return AddComponent(typeof(T)) as T; }
		public Component AddComponent (string type) { return AddComponent(typeof(Object).Assembly.GetType("UnityEngine." + type)); }
		public Component GetComponent (Type type) { return components.Find(type.IsInstanceOfType); }
		public Component GetComponent (string type) { return components.Find(c => c.GetType().Name == type); }
		public Component[] GetComponents (Type type) { return components.FindAll(type.IsInstanceOfType).ToArray(); }

		Component AddComponent (Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
		public Component GetComponent (Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent (string type) { return gameObject.GetComponent(type); }
		public Component[] GetComponents (Type type) { return gameObject.GetComponents(type); }
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
		public static void print (object message) { Console.WriteLine(message); }
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = new Quaternion { q = N.Quaternion.Identity };
		public Vector3 forward { get { return Vector3.From(N.Vector3.Transform(N.Vector3.UnitZ, rotation.q)); } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer {}

	/// <summary>A sphere of radius around its object, for Physics.Raycast.</summary>
	public class Collider : Component { public float radius = 0.5f; }

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play only raises the flag, which stays up until Stop, while in Unity isPlaying turns
		/// false again once a non-looping clip has finished.
		/// </summary>
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	public class Animation : Component
	{
		string playing;
		/// <summary>
		/// Any name is taken and Play returns nothing here, whereas Unity's Play returns false when
		/// no clip of that name can be played.
		/// </summary>
		public void Play (string animation) { playing = animation; }
		public bool IsPlaying (string animation) { return playing == animation; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public static readonly Vector3 forward = new Vector3(0, 0, 1);
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		internal N.Vector3 v { get { return new N.Vector3(x, y, z); } }
		internal static Vector3 From (N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return From(a.v - b.v); }
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { return From(N.Vector3.Lerp(a.v, b.v, Mathf.Clamp01(t))); }
		public static float Distance (Vector3 a, Vector3 b) { return N.Vector3.Distance(a.v, b.v); }
	}

	public struct Quaternion
	{
		internal N.Quaternion q;
		static Quaternion From (N.Quaternion q) { return new Quaternion { q = q }; }
		public static Quaternion operator * (Quaternion a, Quaternion b) { return From(a.q * b.q); }
		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) { return From(N.Quaternion.Lerp(a.q, b.q, Mathf.Clamp01(t))); }
		public static Quaternion Slerp (Quaternion a, Quaternion b, float t) { return From(N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp01(t))); }
		public static Quaternion AngleAxis (float angle, Vector3 axis) { return From(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.v), angle * MathF.PI / 180)); }

		/// <summary>Turns forward (0, 0, 1) toward the direction with no roll, up staying up.</summary>
		public static Quaternion LookRotation (Vector3 forward)
		{
			return From(N.Quaternion.CreateFromYawPitchRoll(MathF.Atan2(forward.x, forward.z), -MathF.Asin(forward.y / forward.v.Length()), 0));
		}
	}

	public static class Mathf
	{
		public static float Sin (float f) { return MathF.Sin(f); }
		public static float Clamp01 (float f) { return Math.Clamp(f, 0, 1); }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static float value { get { return (float)random.NextDouble(); } }
	}

	public static class Time
	{
		/// <summary>
		/// Each frame lasts exactly a sixtieth of a second in this stub, while Unity's deltaTime is
		/// the measured time of the last frame.
		/// </summary>
		public static readonly float deltaTime = 1 / 60f;
		public static float time { get; private set; }
		internal static void Tick () { time += deltaTime; }
	}

	public struct RaycastHit { public Collider collider; }

	public static class Physics
	{
		/// <summary>The nearest collider that the ray meets in front of the origin, if any.</summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float nearest = float.PositiveInfinity;
			var d = N.Vector3.Normalize(direction.v);
			foreach(var c in GameObject.scene.SelectMany(o => o.components.OfType<Collider>()))
			{
				var toCentre = c.transform.position.v - origin.v;
				float along = N.Vector3.Dot(toCentre, d);
				float halfChord = MathF.Sqrt(c.radius * c.radius - toCentre.LengthSquared() + along * along);
				// A ray that passes the sphere by gives NaN, which no comparison lets through.
				float t = along - halfChord < 0 ? along + halfChord : along - halfChord;
				// A ray that starts inside a sphere hits it here, at the far side, while Unity's
				// raycasts do not detect colliders that contain the origin.
				if(t >= 0 && t < nearest)
				{
					nearest = t;
					hit.collider = c;
				}
			}
			return hit.collider;
		}
	}

	public static class Application
	{
		/// <summary>The host's scene builders, by level number.</summary>
		public static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		public static int loadedLevel { get; private set; }
		static int next = -1;

		/// <summary>Takes effect at the end of the frame: the scene is emptied and built anew.</summary>
		public static void LoadLevel (int index) { next = index; }

		/// <summary>One frame: Start on each behaviour that has not had it, Update on every one, then the clock moves on.</summary>
		public static void RunFrame ()
		{
			var behaviours = GameObject.scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach(var b in behaviours.Where(b => !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			foreach(var b in behaviours)
				Call(b, "Update");
			Time.Tick();
			if(next < 0)
				return;
			GameObject.scene.Clear();
			loadedLevel = next;
			next = -1;
			levels[loadedLevel]();
		}

		static void Call (MonoBehaviour b, string method)
		{
			b.GetType().GetMethod(method, Type.EmptyTypes)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
