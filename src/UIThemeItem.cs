/*
 * Theme button that shows a theme's icon, lock state and star total, and plays an unlock glow.
 * SetIndex picks the icon sprite by index. UpdateInfo locks the item when
 * MainMenu.GetMapInfo(themeIndex) is false; otherwise it sums the normal and hard stars over the
 * theme's maps against six per map. RunUnlockEffect moves the glow under MainMenu's fx panel,
 * fades it in, holds it, then fades and grows it out.
 */
using UnityEngine;
using System.Collections;

public class UIThemeItem : UIItem {

	public UISprite		themeIconSprite;
	public UISprite		lockSprite;
	public UISprite		glowSprite;
	public UILabel		starsLabel;
	public UISprite		starSprite;
	public int			themeIndex;
	public GameObject	unlockRootObj;
	public UISprite		unlockGlowSprite;
	public UILabel 		unlockConditionBackLabel;
	public UILabel 		newLabel;

	public override void SetIndex(int idx){
		themeIndex = idx;
		base.SetIndex (idx);

		// Index 7 gives the sprite name ThemeIcon007.
		themeIconSprite.spriteName = "ThemeIcon" + idx.ToString ("000");
		themeIconSprite.MakePixelPerfect ();
	}

	public bool Lock
	{
		set{ 
			SetLock(value);
			lockSprite.gameObject.SetActive(value);
		}
		get{ return bLock;}
	}

	public void ShowUnlockCondision(bool b){
		unlockConditionBackLabel.gameObject.SetActive (b);
	}

	public void UpdateInfo(){
		if (! MainMenu.GetMapInfo (themeIndex)) {
			Lock = true;
			themeIconSprite.enabled = false;
			starsLabel.enabled = false;
			starSprite.enabled = false;
		}
		else{
			Lock = false;
			themeIconSprite.enabled = true;

			int numNormalStars=0, numHardStars=0;
			int numStars = 0;
			int numMap = MainMenu.Instance.GetMapCount(themeIndex);
			for (int a = 0; a < numMap; a++) {
				if (MainMenu.GetMapInfo(themeIndex, a, ref numNormalStars, ref numHardStars)){
					numStars += numNormalStars;
					numStars += numHardStars;
				}
			}
			starsLabel.enabled = true;
			// Each map can hold three normal and three hard stars: with 4 maps and 10 stars, the
			// label reads 10/24.
			starsLabel.text = string.Format("{0}/{1}", numStars.ToString("00"), (numMap*6).ToString("00"));

			starSprite.enabled = true;
		}

		// The new label shows only for theme index 16 and above.
		newLabel.gameObject.SetActive (16 <= themeIndex);
	}

	public override void OnClickItem(){
		base.OnClickItem ();

	}

	public void RunUnlockEffect(){
		StartCoroutine (_UnlockEffect ());
	}

	private IEnumerator _UnlockEffect(){
		unlockRootObj.SetActive (true);
		unlockRootObj.transform.parent = MainMenu.Instance.fxRootPanel.transform;

		yield return null;

		unlockRootObj.transform.localPosition = Vector3.zero;
		// Setting the world position after reparenting places the glow over this item inside the
		// fx panel.
		unlockRootObj.transform.position = transform.position;
		unlockGlowSprite.alpha = 0;
		unlockGlowSprite.transform.localScale = Vector3.one;

		float curTime = 0;
		float endTime = 0.5f;
		while (curTime < endTime) {
			// The quarter sine raises alpha from 0 to 1 over the half second.
			unlockGlowSprite.alpha = Mathf.Sin(Mathf.PI*0.5f*(curTime/endTime));
			curTime += Time.smoothDeltaTime;
			yield return null;
		}
		unlockGlowSprite.alpha = 1;

		yield return new WaitForSeconds(0.3f);

		curTime = 0;
		endTime = 0.3f;
		while (curTime < endTime) {
			unlockGlowSprite.alpha = Mathf.Cos(Mathf.PI*0.5f*(curTime/endTime));
			// Scale grows from 1 to 4 while alpha falls from 1 to 0.
			unlockGlowSprite.transform.localScale = Vector3.one + Vector3.one * Mathf.Sin(Mathf.PI*0.5f*(curTime/endTime)) * 3.0f;
			curTime += Time.smoothDeltaTime;
			yield return null;
		}
		unlockGlowSprite.alpha = 0;
		// The unlock root is hidden again but stays parented under the fx panel.
		unlockRootObj.SetActive (false);
	}
}
