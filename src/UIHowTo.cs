/*
 * Popup that shows one of three how-to images at a time. Each button calls UpdateInfo with its
 * index, which enables only the matching sprite, and Start shows the first image.
 */
using UnityEngine;

public class UIHowTo : MonoBehaviour {
	public UISprite[] waySprites;
	public UIButton[] wayButtons;

	// Use this for initialization
	void Start () {
		UpdateInfo (0);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Open(){
		SfxManager.Instance.PlaySE (SfxSeType.OpenPopup);
	}

	public void OnClickButton0(){
		UpdateInfo (0);
	}
	
	public void OnClickButton1(){
		UpdateInfo (1);
	}
	
	public void OnClickButton2(){
		UpdateInfo (2);
	}

	public void UpdateInfo(int index){
		for (int a = 0; a < 3; a++) {
			waySprites[a].enabled = (a == index);	
		}
	}
}
