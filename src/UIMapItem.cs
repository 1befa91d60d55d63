/*
 * Map button that shows a map's lock state and its normal and hard star counts. SetInfo stores the
 * theme and map indices and calls UpdateInfo, which asks MainMenu.GetMapInfo. When that returns
 * true, the item unlocks and shows up to three stars per difficulty; otherwise it locks and hides
 * every star slot.
 */
using UnityEngine;

public class UIMapItem : UIItem {

	public MapData	mapData;
	public UILabel	mapNameLabel;
	public UILabel	limitTimeLabel;
	private int		limitTime;
	public UISprite[] normalStarSprites;
	public UISprite[] hardStarSprites;
	public UISprite  lockSprite;
	public UISprite  glossSprite;
	public int 		themeIndex;
	public int 		mapIndex;

	public bool Lock
	{
		set{ 
			SetLock(value); 
			lockSprite.gameObject.SetActive(value);
		}
		get{ return bLock;}
	}



	public void SetInfo(int _themeIndex, int _mapIndex)
	{
		themeIndex = _themeIndex;
		mapIndex   = _mapIndex;

		UpdateInfo ();
	}

	public void UpdateInfo()
	{
		// 정보 획득
		int numNormalStars=0, numHardStars=0;
		
		if (MainMenu.GetMapInfo(themeIndex, mapIndex, ref numNormalStars, ref numHardStars)){
			
			Lock = false;
			
			for(int a=0; a<3; a++){
				normalStarSprites[a].gameObject.SetActive(true);
				// With 2 normal stars, slots 0 and 1 are drawn, and slot 2 stays active but
				// disabled.
				normalStarSprites[a].enabled = (a < numNormalStars);
			}
			for(int a=0; a<3; a++){
				hardStarSprites[a].gameObject.SetActive (true);
				hardStarSprites[a].enabled = (a < numHardStars);
			}

		}
		else{
			
			Lock = true;
			
			for(int a=0; a<3; a++)
			{
				normalStarSprites[a].gameObject.SetActive(false);
			}
			for(int a=0; a<3; a++){
				hardStarSprites[a].gameObject.SetActive(false);
			}
		}
	}

	public void OnGlossEffect(){
		UITweener[] tweens = glossSprite.GetComponentsInChildren<UITweener> ();
		foreach (UITweener t in tweens) {
			// Resetting right after PlayForward restarts each gloss tween from its first frame.
			t.PlayForward();
			t.ResetToBeginning();
		}
	}
}
