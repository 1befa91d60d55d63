// Stand-in for NGUI's tweens: while enabled, a tweener moves its factor from 0 to 1 over its
// duration and samples it each frame; at the end it disables itself unless the last sample
// restarted it.
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public float duration = 1f;
	float factor;

	void Update() {
		factor += duration > 0f ? Time.deltaTime / duration : 1f;
		if(factor < 1f) {
			Sample(factor, false);
			return;
		}
		factor = 1f;
		Sample(1f, true);
		if(factor >= 1f) enabled = false;
	}

	public void Sample(float factor, bool isFinished) {
		OnUpdate(factor, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void ResetToBeginning() {
		factor = 0f;
	}

	public void PlayForward() {
		enabled = true;
	}

	public virtual void SetStartToCurrentValue() {
	}

	static public T Begin<T>(GameObject go, float duration) where T : UITweener {
		T comp = go.GetComponent<T>() ?? go.AddComponent<T>();
		comp.duration = duration;
		comp.ResetToBeginning();
		comp.enabled = true;
		return comp;
	}
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) {
		transform.localScale = from * (1f - factor) + to * factor;
	}
}
