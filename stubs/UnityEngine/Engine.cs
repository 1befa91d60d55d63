// Stand-in for the Unity engine (UnityEngine): the frame loop, MonoBehaviour with its coroutines,
// and Time. A frame is a fixed, simulated step of 1/60 s; there is no wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// The frame driver, which the host and the tests call; Unity itself has no such class.
	/// </summary>
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>
		/// One frame: Start where due, Update, coroutines, LateUpdate, then pending Destroys.
		/// </summary>
		public static void Step() {
			Time.Advance();
			var list = behaviours.ToList();
			foreach(MonoBehaviour b in list) {
				if(b.started || !b.isActiveAndEnabled) continue;
				b.started = true;
				var routine = Call(b, "Start") as IEnumerator;
				if(routine != null) b.StartCoroutine(routine);
			}
			foreach(MonoBehaviour b in list) {
				if(b.started && b.isActiveAndEnabled) Call(b, "Update");
			}
			foreach(Coroutine c in coroutines.ToList()) {
				if(!c.done && c.Ready) c.Advance();
			}
			coroutines.RemoveAll(c => c.done);
			foreach(MonoBehaviour b in list) {
				if(b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
			}
			foreach(Object obj in pendingDestroys.ToList()) DestroyNow(obj);
			pendingDestroys.Clear();
			Input.EndFrame();
		}

		public static void Run(float seconds) {
			int frames = (int)Math.Round(seconds / Time.Step);
			for(int i = 0; i < frames; i++) Step();
		}

		/// <summary>
		/// Empties the scene and puts time, input, randomness, PlayerPrefs and Resources back to
		/// their start, for tests.
		/// </summary>
		public static void Reset() {
			foreach(GameObject go in objects) go.destroyed = true;
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			Time.Reset();
			Input.EndFrame();
			Random.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
		}

		static void DestroyNow(Object obj) {
			var go = obj as GameObject;
			if(go == null) {
				var c = (Component)obj;
				if(!c) return;
				c.destroyed = true;
				c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
				var b = c as MonoBehaviour;
				if(b != null) {
					b.StopAllCoroutines();
					behaviours.RemoveAll(x => ReferenceEquals(x, b));
				}
				return;
			}
			if(!go) return;
			go.transform.SetParentRaw(null);
			Remove(go);
		}

		static void Remove(GameObject go) {
			foreach(Transform child in go.transform.children.ToList()) Remove(child.gameObject);
			foreach(MonoBehaviour b in go.components.OfType<MonoBehaviour>()) {
				b.StopAllCoroutines();
				behaviours.RemoveAll(x => ReferenceEquals(x, b));
			}
			go.destroyed = true;
			objects.RemoveAll(x => ReferenceEquals(x, go));
		}

		internal static MethodInfo FindMethod(Type type, string name) {
			MethodInfo found;
			if(methods.TryGetValue((type, name), out found)) return found;
			for(Type t = type; t != null && found == null; t = t.BaseType) {
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
			}
			methods[(type, name)] = found;
			return found;
		}

		/// <summary>
		/// Calls a parameterless method by name, if the behaviour has one. An exception is logged, as
		/// Unity does, and the frame goes on.
		/// </summary>
		internal static object Call(MonoBehaviour b, string name) {
			MethodInfo m = FindMethod(b.GetType(), name);
			if(m == null) return null;
			try {
				return m.Invoke(b, null);
			}
			catch(TargetInvocationException e) {
				Console.Error.WriteLine(e.InnerException);
				return null;
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			return StartCoroutine(routine, null);
		}

		/// <summary>
		/// Starts the method of that name, public or not, so that StopCoroutine(name) can stop it.
		/// </summary>
		public Coroutine StartCoroutine(string methodName) {
			var routine = (IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, null);
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName) {
			var c = new Coroutine { owner = this, methodName = methodName, routine = routine };
			Engine.coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(string methodName) {
			foreach(Coroutine c in Engine.coroutines) {
				if(ReferenceEquals(c.owner, this) && c.methodName == methodName) c.done = true;
			}
		}

		public void StopAllCoroutines() {
			foreach(Coroutine c in Engine.coroutines) {
				if(ReferenceEquals(c.owner, this)) c.done = true;
			}
		}
	}

	public class YieldInstruction {
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// Runs at once up to its first yield, then once a frame when what it yielded allows: null waits a
	/// frame, WaitForSeconds waits scaled time, a Coroutine waits until that one ends.
	/// </summary>
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator routine;
		internal bool done;
		int resumeFrame;
		double resumeTime;
		Coroutine waitFor;

		internal bool Ready {
			get {
				if(!owner || !owner.gameObject.activeInHierarchy) {
					done = true;
					return false;
				}
				return Time.frameCount >= resumeFrame && Time.scaledTime >= resumeTime && (waitFor == null || waitFor.done);
			}
		}

		internal void Advance() {
			waitFor = null;
			bool more;
			try {
				more = routine.MoveNext();
			}
			catch(Exception e) {
				Console.Error.WriteLine(e);
				more = false;
			}
			if(!more) {
				done = true;
				return;
			}
			resumeFrame = Time.frameCount + 1;
			var wait = routine.Current as WaitForSeconds;
			resumeTime = wait != null ? Time.scaledTime + wait.seconds - 1e-6 : 0;
			waitFor = routine.Current as Coroutine;
		}
	}

	/// <summary>
	/// Simulated time: a fixed step of 1/60 s times timeScale; realtimeSinceStartup advances by the
	/// step whatever timeScale is.
	/// </summary>
	public static class Time {
		internal const float Step = 1f / 60f;
		public static float timeScale = 1f;
		internal static double scaledTime;
		static double realTime;
		internal static int frameCount;

		public static float deltaTime {
			get { return Step * timeScale; }
		}

		public static float smoothDeltaTime {
			get { return deltaTime; }
		}

		public static float realtimeSinceStartup {
			get { return (float)realTime; }
		}

		internal static void Advance() {
			frameCount++;
			scaledTime += (double)Step * timeScale;
			realTime += Step;
		}

		internal static void Reset() {
			timeScale = 1f;
			scaledTime = 0;
			realTime = 0;
			frameCount = 0;
		}
	}
}
