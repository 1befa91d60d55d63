// Stand-in for NGUI: the widget, panel and button state that the game reads and sets. Nothing is
// drawn; the host prints the state as text.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	[Serializable]
	public class AnchorPoint {
		public int absolute;
	}

	public Color color = Color.white;
	public AnchorPoint topAnchor = new AnchorPoint();

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UISprite : UIWidget {
	public string spriteName;
	public float fillAmount = 1f;

	/// <summary>
	/// Nothing to do without an atlas.
	/// </summary>
	public void MakePixelPerfect() {
	}
}

public class UIPanel : MonoBehaviour {
	public float alpha = 1f;
}

public class UIButton : MonoBehaviour {
	public bool isEnabled = true;
	public string pressedSprite;
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.white;
	public Color disabledColor = Color.white;
	public List<EventDelegate> onClick = new List<EventDelegate>();
}

/// <summary>
/// A method of a scene object, called by name when a button is clicked.
/// </summary>
[Serializable]
public class EventDelegate {
	public UnityEngine.Object target;
	public string methodName;
	public object[] parameters;

	public EventDelegate() {
	}

	public EventDelegate(UnityEngine.Object target, string methodName, params object[] parameters) {
		this.target = target;
		this.methodName = methodName;
		this.parameters = parameters;
	}

	public static void Execute(List<EventDelegate> list) {
		foreach(EventDelegate d in list.ToArray()) {
			if(d.target) d.target.GetType().GetMethod(d.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(d.target, d.parameters);
		}
	}
}
