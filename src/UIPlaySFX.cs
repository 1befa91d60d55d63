/*
 * Plays the button-click sound on a click, but only for the OnClick trigger and only while this
 * component and any attached UIButton are enabled. The other handlers do nothing.
 */
using UnityEngine;

public class UIPlaySFX : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		Custom,
		OnEnable,
	}
	
	public Trigger trigger;

	bool canPlay { get {
			if (!enabled) return false;
			UIButton btn = GetComponent<UIButton>();
			return (btn == null || btn.isEnabled);
		} }

	void OnEnable () { }
	
	void OnHover (bool isOver) { 
	}
	
	void OnPress (bool isPressed) { 
	}
	
	void OnClick ()
	{ 
		if (canPlay && trigger == Trigger.OnClick) {
			SfxManager.Instance.PlaySE(SfxSeType.ButtonClick);
		}
	}

	void OnSelect (bool isSelected) {
	}
}
