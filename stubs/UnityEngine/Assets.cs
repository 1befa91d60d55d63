// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, Resources and the asset and component
// types that hold state only (sprites, renderers, particles, audio). There is no renderer and no
// sound device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Kept in memory; once the host names a file, it is read there and written on each change.
	/// </summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, int> values = new Dictionary<string, int>();
		static string file;

		public static void UseFile(string path) {
			file = path;
			if(!File.Exists(path)) return;
			foreach(string line in File.ReadAllLines(path)) {
				int eq = line.LastIndexOf('=');
				if(eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
			}
		}

		public static int GetInt(string key, int defaultValue = 0) {
			int value;
			return values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) {
			values[key] = value;
			if(file != null) File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
		}

		internal static void Reset() {
			values.Clear();
			file = null;
		}
	}

	/// <summary>
	/// Objects the host registered under a path (the prefabs), else the files copied from
	/// src/Resources next to the program, read as TextAssets.
	/// </summary>
	public static class Resources {
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		static string Folder(string path) {
			return Path.Combine(AppContext.BaseDirectory, "Resources", path);
		}

		public static void Register(string path, Object obj) {
			registered[path] = obj;
		}

		public static Object Load(string path) {
			Object obj;
			if(registered.TryGetValue(path, out obj)) return obj;
			string folder = Path.GetDirectoryName(Folder(path));
			if(!Directory.Exists(folder)) return null;
			string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
			return file == null ? null : new TextAsset(file);
		}

		public static Object[] LoadAll(string path) {
			string folder = Folder(path);
			if(!Directory.Exists(folder)) return new Object[0];
			return Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).Select(f => (Object)new TextAsset(f)).ToArray();
		}

		internal static void Reset() {
			registered.Clear();
		}
	}

	public class TextAsset : Object {
		public readonly byte[] bytes;

		internal TextAsset(string file) {
			name = Path.GetFileNameWithoutExtension(file);
			bytes = File.ReadAllBytes(file);
		}
	}

	public class Sprite : Object {
		public Rect textureRect;
	}

	public class Renderer : Component {
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
		public int sortingOrder;
	}

	public class ParticleSystem : Component {
		public float startRotation;

		public void Play() {
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		[SerializeField] float sourceVolume = 1f;
		public bool mute;
		public bool loop;
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public float volume {
			get { return sourceVolume; }
			set { sourceVolume = Mathf.Clamp(value, 0f, 1f); }
		}

		public void Play() {
			isPlaying = true;
		}

		public void Stop() {
			isPlaying = false;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public RequireComponent(Type type) {
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) {
		}
	}
}
