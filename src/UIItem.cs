/*
 * Base for list items. OnClick passes the item index to clickCallback unless the item is locked,
 * and OnClickItem on a locked item plays a miss sound and shakes it sideways. SetLock restyles the
 * attached UIButton with a grey tint and disables its UIPlaySFX, so locked items make no click
 * sound.
 */
using UnityEngine;
using System.Collections;

public class UIItem : MonoBehaviour {
	public delegate void OnSelectDegete(int index);
	public delegate void OnClickDegete(int index);

	public GameObject rootObj;
	public int index;
	private bool isSelected;
	public OnSelectDegete selectCallback;
	public OnClickDegete  clickCallback;
	protected bool bLock = false;
	private Vector3 shakeOffset = Vector3.zero;

	public bool Select
	{
		set{ isSelected = value; }
		get{ return isSelected; }
	}

	// Use this for initialization
	void Start () {
		Select = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	protected void SetLock(bool b){
		bLock = b;

		UIButton btn = GetComponent<UIButton> ();

		btn.pressedSprite = bLock ? "Button_N" : "Button_P";

		Color c = b ? new Color(0.9f, 0.9f, 0.9f) : Color.white;
		
		btn.defaultColor = c;
		btn.hover = c;
		btn.pressed = c;
		btn.disabledColor = c;

		GetComponent<UIPlaySFX> ().enabled = !bLock;
	}

	public void OnClick(){
		if (bLock)
			return;

		// clickCallback must be assigned, or a click on an unlocked item throws a
		// NullReferenceException.
		clickCallback (index);
	}

	public virtual void SetIndex(int idx){
		index = idx;
	}

	public virtual void OnClickItem(){
		if (bLock) {
			// The coroutine is started by name so that StopCoroutine with the same name can cut a
			// running shake short before a new one begins.
			StopCoroutine("_ClickDisableItem");
			StartCoroutine("_ClickDisableItem");
		}
	}

	private IEnumerator _ClickDisableItem(){
		SfxManager.Instance.PlaySE (SfxSeType.MissSelection);

		// A shake stopped midway leaves its offset behind; taking it off finds the same home.
		Vector3 localPos = transform.localPosition - shakeOffset;
		Vector3 newPos = Vector3.zero;

		float curTime = 0;
		float endTime = 0.15f;
		while(curTime < endTime){
			// sin(10π·t/0.15) gives five full swings of ±10 units over 0.15 seconds, ending near
			// zero.
			newPos.x = Mathf.Sin(Mathf.PI * 10f * curTime/ endTime) * 10f;
			shakeOffset = newPos;
			transform.localPosition = localPos + newPos;

			curTime += Time.smoothDeltaTime;

			yield return null;
		}

		shakeOffset = Vector3.zero;
		transform.localPosition = localPos;
	}
}
