/*
 * Options popup that toggles the music and sound mutes and picks a block pattern, saving each
 * choice in PlayerPrefs under BGM, SOUND and PatternIndex. Start restores the saved choices by
 * calling the same click handlers, which redraw the paired sprites, save again and set the
 * SfxManager mutes. The static Setting applies the saved mutes without the popup.
 */
using UnityEngine;

public class UIOption : MonoBehaviour {
	public UISprite[] bgmOnOff;
	public UISprite[] soundOnOff;
	public UISprite[] selectArrows;

	// Use this for initialization
	void Start () {
		// Missing keys default to 1, so music and sound start on and pattern 1 is selected.
		int iBGM = PlayerPrefs.GetInt ("BGM", 1);
		Debug.Log ("BGM: " + iBGM);
		if (iBGM == 1) {
			OnClickBGM_ON ();	
		}
		else{
			OnClickBGM_OFF ();
		}

		int iSOUND = PlayerPrefs.GetInt ("SOUND", 1);
		Debug.Log ("SOUND: " + iSOUND);
		if (iSOUND == 1) {
			OnClickSound_ON ();	
		}
		else{
			OnClickSound_OFF ();
		}

		SelectPattern (PlayerPrefs.GetInt ("PatternIndex", 1));
	}
	
	public void Open () {
		SfxManager.Instance.PlaySE (SfxSeType.OpenPopup);

	}

	static public void Setting(){
		int iBGM = PlayerPrefs.GetInt ("BGM", 1);
		// Any stored value other than 1 counts as muted.
		SfxManager.Instance.volume.MuteBGM = (iBGM==1) ? false : true;
		
		int iSOUND = PlayerPrefs.GetInt ("SOUND", 1);
		SfxManager.Instance.volume.MuteSound = (iSOUND==1) ? false : true;
	}

	public void OnClickBGM_ON(){
		// The two sprites swap names, so exactly one of the on/off pair looks selected.
		bgmOnOff [0].spriteName = "Button_P";
		bgmOnOff [1].spriteName = "Button_N";
		PlayerPrefs.SetInt ("BGM",1);
		SfxManager.Instance.volume.MuteBGM = false;
	}

	public void OnClickBGM_OFF(){
		bgmOnOff [0].spriteName = "Button_N";
		bgmOnOff [1].spriteName = "Button_P";
		PlayerPrefs.SetInt ("BGM",0);
		SfxManager.Instance.volume.MuteBGM = true;
	}

	public void OnClickSound_ON(){
		soundOnOff [0].spriteName = "Button_P";
		soundOnOff [1].spriteName = "Button_N";
		PlayerPrefs.SetInt ("SOUND",1);
		SfxManager.Instance.volume.MuteSound = false;
	}

	public void OnClickSound_OFF(){
		soundOnOff [0].spriteName = "Button_N";
		soundOnOff [1].spriteName = "Button_P";
		PlayerPrefs.SetInt ("SOUND",0);
		SfxManager.Instance.volume.MuteSound = true;
	}

	public void OnClickPattern0(){
		SelectPattern (0);
	}
	
	public void OnClickPattern1(){
		SelectPattern (1);
	}
	
	public void OnClickPattern2(){
		SelectPattern (2);
	}
	
	public void OnClickPattern3(){
		SelectPattern (3);
	}

	private void SelectPattern(int index){
		PlayerPrefs.SetInt ("PatternIndex", index);

		// Every arrow's tween restarts, but only the arrow at index stays active; an index past
		// the end of the array leaves every arrow hidden.
		for (int a = 0; a < selectArrows.Length; a++) {
			bool b = (a == index);
			selectArrows[a].gameObject.SetActive(b);

			UITweener t = selectArrows[a].GetComponent<UITweener>();
			t.PlayForward();
			t.ResetToBeginning();
		}
	}
}
