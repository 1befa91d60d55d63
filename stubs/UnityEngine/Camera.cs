// Stand-in for the Unity engine (UnityEngine): Screen, Camera and Input. Cameras are orthographic;
// the host presses the mouse or a key for one frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Screen {
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>
		/// The enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				return Engine.objects.Where(go => go && go.tag == "MainCamera" && go.activeInHierarchy)
					.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
			}
		}

		float UnitsPerPixel {
			get { return orthographicSize * 2f / (rect.height * Screen.height); }
		}

		Vector2 ViewCentre {
			get {
				return new Vector2((rect.x + rect.width * 0.5f) * Screen.width, (rect.y + rect.height * 0.5f) * Screen.height);
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Vector3 cam = transform.position;
			Vector2 centre = ViewCentre;
			return new Vector3(cam.x + (position.x - centre.x) * UnitsPerPixel, cam.y + (position.y - centre.y) * UnitsPerPixel, cam.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 cam = transform.position;
			Vector2 centre = ViewCentre;
			return new Vector3(centre.x + (position.x - cam.x) / UnitsPerPixel, centre.y + (position.y - cam.y) / UnitsPerPixel, position.z - cam.z);
		}
	}

	public enum KeyCode {
		Escape = 27
	}

	public static class Input {
		static bool mouseDown;
		static Vector3 mouse;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static Vector3 mousePosition {
			get { return mouse; }
		}

		public static bool GetMouseButtonDown(int button) {
			return button == 0 && mouseDown;
		}

		public static bool GetKeyDown(KeyCode key) {
			return keys.Contains(key);
		}

		/// <summary>
		/// Presses the left button at a screen position for the next frame (host).
		/// </summary>
		public static void PressMouse(Vector3 position) {
			mouse = position;
			mouseDown = true;
		}

		/// <summary>
		/// Presses a key for the next frame (host).
		/// </summary>
		public static void PressKey(KeyCode key) {
			keys.Add(key);
		}

		internal static void EndFrame() {
			mouseDown = false;
			keys.Clear();
		}
	}
}
