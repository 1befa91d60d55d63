// Stand-in for the Unity engine (UnityEngine): Object, with Instantiate, deferred Destroy and the
// Find calls that the host uses. Not the engine: only what this game's code depends on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Stands in for Unity's Object: a destroyed flag makes objects test false and compare equal to
	/// null, Instantiate clones a hierarchy by reflection, Destroy queues objects for the engine,
	/// and the Find methods scan the engine's objects.
	/// </summary>
	public class Object {
		string objectName;
		internal bool destroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		internal virtual bool Alive {
			get { return !destroyed; }
		}

		public static implicit operator bool(Object o) {
			return !ReferenceEquals(o, null) && o.Alive;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = !a, bNull = !b;
			if(aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		/// <summary>
		/// Compares references only, so a destroyed object's Equals(null) is false here, whereas in
		/// Unity it is true, as with ==.
		/// </summary>
		public override bool Equals(object other) {
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode() {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		/// <summary>
		/// Clones a GameObject with its hierarchy, or the GameObject of a component (returning the
		/// clone's component). Components are created anew, then their serialized fields are copied,
		/// with references inside the original hierarchy pointed at the clone's counterparts.
		/// </summary>
		public static Object Instantiate(Object original) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, map);
			foreach(var pair in map) {
				if(pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields(pair.Key, pair.Value, typeof(Component), map);
				}
			}
			clone.name = source.name + "(Clone)";
			clone.RunAwake();
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map) {
			var clone = new GameObject(source.name);
			clone.activeFlag = source.activeSelf;
			clone.tag = source.tag;
			map[source] = clone;
			map[source.transform] = clone.transform;
			// Only local position and scale are carried over; rotation is not copied, unlike
			// Unity's Instantiate.
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localScale = source.transform.localScale;
			foreach(Component c in source.components) {
				if(c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				clone.Attach(copy);
				map[c] = copy;
			}
			foreach(Transform child in source.transform.children) {
				GameObject childClone = CloneTree(child.gameObject, map);
				childClone.transform.SetParentRaw(clone.transform);
			}
			return clone;
		}

		static void CopyFields(object from, object to, Type stopAt, Dictionary<object, object> map) {
			for(Type t = from.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType) {
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if(!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if(f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map) {
			if(value == null || value is string || value.GetType().IsValueType) return value;
			if(value is Object) {
				object mapped;
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			var array = value as Array;
			if(array != null) {
				if(array.Rank != 1) return array.Clone();
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for(int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			Type type = value.GetType();
			if(value is IList && type.IsGenericType) {
				var list = (IList)Activator.CreateInstance(type);
				foreach(object item in (IList)value) list.Add(CopyValue(item, map));
				return list;
			}
			if((type.Attributes & TypeAttributes.Serializable) != 0 && !(value is Delegate)) {
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, typeof(object), map);
				return copy;
			}
			return value;
		}

		/// <summary>
		/// Takes effect at the end of the frame: the object and its children leave the scene and
		/// their coroutines stop.
		/// </summary>
		public static void Destroy(Object obj) {
			if(obj) Engine.pendingDestroys.Add(obj);
		}

		public static T FindObjectOfType<T>() where T : Object {
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			var found = new List<T>();
			foreach(GameObject go in Engine.objects) {
				if(!go || !go.activeInHierarchy) continue;
				if(go is T) found.Add(go as T);
				found.AddRange(go.components.OfType<T>());
			}
			return found.ToArray();
		}
	}
}
