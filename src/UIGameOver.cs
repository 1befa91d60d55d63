/*
 * Runs the end-of-game popup. It hides the menu buttons, shows the difficulty, and plays the
 * entrance tweens for the window and the dimmer. On success it counts the clear time up over one
 * second while lighting stars at fractions of the game time. With at least one star it saves the
 * best star counts through MainMenu, works out the next theme, map and difficulty, and may show an
 * unlock message. The buttons reappear after a short wait, and Next is enabled only when a next
 * map is playable.
 */
using UnityEngine;
using System.Collections;

public class UIGameOver : MonoBehaviour {
	public UILabel 		diffcultyLabel;
	public UILabel 		clearTimeLabel;
	public UISprite[] 	starSprites;
	public ParticleSystem[]	fxStar;
	public UISprite		disableSprite;
	public UILabel		openMsgLabel;
	public UIButton		mainMenuBtn;
	public UIButton		retryBtn;
	public UIButton		nextMapBtn;
	public GameObject 	rootObj;
	private Global.VoidDelegate exitGameCallback;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Open(bool bSuccess, Global.MapDifficulty mapDiff, float clearTime, float gameTime, Global.VoidDelegate _exitGameCallback)
	{
		exitGameCallback = _exitGameCallback;
		StartCoroutine (_Open (bSuccess, mapDiff, clearTime, gameTime));
	}

	private IEnumerator _Open(bool bSuccess, Global.MapDifficulty mapDiff, float clearTime, float gameTime)
	{
		// 메뉴버튼 비활성화
		mainMenuBtn.gameObject.SetActive (false);
		// The buttons stay hidden until the end of the sequence, so none can be pressed while it
		// plays.
		retryBtn.gameObject.SetActive (false);
		nextMapBtn.gameObject.SetActive (false);
		
		// 게임내용 표시
		switch(mapDiff){
		case Global.MapDifficulty.Normal: 
			diffcultyLabel.text = "NORMAL";
			diffcultyLabel.color = Color.green;
			break;
		case Global.MapDifficulty.Hard:
			diffcultyLabel.text = "HARD";
			diffcultyLabel.color = Color.red;
			break;
		}

		// 게임 기록
		clearTimeLabel.text = "00:00";

		// 클리어 등급
		foreach(UISprite s in starSprites){
			s.enabled = false;
		}
		
		// 창 띄우기
		UITweener tweener = GetComponent<UITweener> ();
		// Rewinding before PlayForward replays the entrance each time the popup opens.
		tweener.ResetToBeginning ();
		tweener.PlayForward ();

		tweener = disableSprite.GetComponent<UITweener> ();
		tweener.ResetToBeginning ();
		tweener.PlayForward ();

		// 실패/성공
		if (bSuccess) {
			// 성공
			SfxManager.Instance.PlaySE(SfxSeType.Succ);
			// On success, the count-up starts one second after the success sound.
			yield return new WaitForSeconds(1f);
		}

		// 성공
		if (bSuccess) {

			int numStars = 0;
			
			// 기록 카운팅(사운드 출력)
			float curTime = 0;
			float endTime = 1;
			while(curTime < endTime){
				// time runs from 0 towards clearTime as curTime goes from 0 to endTime. The loop
				// exits before curTime reaches endTime, so the last value shown can fall just
				// short of clearTime.
				float time = clearTime * (curTime / endTime);

				// One second is added before splitting into minutes and seconds: a time of 74.5
				// becomes 75.5, shown as 01:15.
				clearTimeLabel.text = string.Format ("{0}:{1}", 
				                                     ((int)((time+1)/60)).ToString("00"), 
				                                     ((int)((time+1)%60)).ToString("00"));

				curTime += Time.smoothDeltaTime;
				// The thresholds are 50, 30 and 15 percent of gameTime, checked from the highest
				// down, so each frame lights at most one star. With gameTime 100, the stars light
				// near times 15, 30 and 50. A frame that jumps past a lower threshold skips that
				// star, and a clear time under 15 percent lights none.
				if (gameTime * 0.5f <= time){
					if (!starSprites[2].enabled){
						fxStar[2].Play();
						starSprites[2].enabled = true;
						starSprites[2].GetComponent<UITweener>().ResetToBeginning ();
						starSprites[2].GetComponent<UITweener>().PlayForward ();
						SfxManager.Instance.PlaySE(SfxSeType.StarEffect);
						numStars++;
					}
				}
				else if (gameTime * 0.3f <= time){
					if (!starSprites[1].enabled){
						fxStar[1].Play();
						starSprites[1].enabled = true;
						starSprites[1].GetComponent<UITweener>().ResetToBeginning ();
						starSprites[1].GetComponent<UITweener>().PlayForward ();
						SfxManager.Instance.PlaySE(SfxSeType.StarEffect);
						numStars++;
					}
				}
				else if (gameTime * 0.15f <= time){
					if (!starSprites[0].enabled){
						fxStar[0].Play();
						starSprites[0].enabled = true;
						starSprites[0].GetComponent<UITweener>().ResetToBeginning ();
						starSprites[0].GetComponent<UITweener>().PlayForward ();
						SfxManager.Instance.PlaySE(SfxSeType.StarEffect);
						numStars++;
					}
				}

				yield return null;
			}

			// 1개 이상의 별을 획득한 경우 다음 맵 개방한다.
			bool bNext = false;
			if (1 <= numStars){

				// 다음 맵 지정
				bNext = true;
				int normal=0, hard=0;
				// Reads the map's saved star counts so that the new result can only raise them.
				MainMenu.GetMapInfo(MainMenu.Instance.selectedThemeIndex, MainMenu.Instance.selectedMapIndex, ref normal, ref hard);

				switch(mapDiff){
				case Global.MapDifficulty.Normal: normal = Mathf.Max (normal, numStars); break;
				case Global.MapDifficulty.Hard: hard = Mathf.Max (hard, numStars); break;
				}
				// Both lock checks run before SetMapInfo saves the record, so they report the
				// locks as they stood before this clear.
				bool bLockedMap = MainMenu.IsLockedMap(MainMenu.Instance.selectedThemeIndex, MainMenu.Instance.selectedMapIndex+1);
				bool bLockedTheme = MainMenu.IsLockedTheme(MainMenu.Instance.selectedThemeIndex+1);
				MainMenu.SetMapInfo(MainMenu.Instance.selectedThemeIndex, MainMenu.Instance.selectedMapIndex, normal, hard);

				MainMenu.Instance.selectedMapItem.UpdateInfo();

				MainMenu.Instance.nextThemeIndex = MainMenu.Instance.selectedThemeIndex;
				MainMenu.Instance.nextMapIndex = MainMenu.Instance.selectedMapIndex + 1;

				// Past the theme's last map, the next target becomes map 0 of the next theme on
				// Normal.
				if (MainMenu.Instance.GetMapCount(MainMenu.Instance.selectedThemeIndex) <= MainMenu.Instance.nextMapIndex){
					MainMenu.Instance.nextThemeIndex = MainMenu.Instance.selectedThemeIndex + 1;
					MainMenu.Instance.nextMapIndex = 0;
					MainMenu.Instance.nextDifficulty = Global.MapDifficulty.Normal;

					// After the last theme there is no next map: the indices become -1 and Next
					// stays disabled.
					if (MainMenu.Instance.GetThemeCount() <= MainMenu.Instance.nextThemeIndex){
						MainMenu.Instance.nextThemeIndex = -1;
						MainMenu.Instance.nextMapIndex = -1;
						MainMenu.Instance.nextDifficulty = Global.MapDifficulty.Normal;
						bNext = false;
					}
					else{
						if (bLockedTheme){
							openMsgLabel.gameObject.SetActive(true);
							openMsgLabel.text = "Unlocked Next Theme";
						}
						// When the next theme was locked before this clear, the message appears
						// and Next stays disabled.
						bNext = !bLockedTheme;
					}
				}
				else{
					// 다음 난이도 설정
					if (MainMenu.GetMapInfo(MainMenu.Instance.nextThemeIndex, MainMenu.Instance.nextMapIndex, ref normal, ref hard)){
						// The refs now hold the next map's counts, and the next difficulty is Hard
						// when that map already has a hard star.
						if (0 < hard){
							MainMenu.Instance.nextDifficulty = Global.MapDifficulty.Hard;
						}
						else{
							MainMenu.Instance.nextDifficulty = Global.MapDifficulty.Normal;
						}
					}
				}
				// The level message shows only when the theme message has not already taken the
				// label.
				if (bLockedMap && !openMsgLabel.gameObject.activeSelf){
					openMsgLabel.gameObject.SetActive(true);
					openMsgLabel.text = "Unlocked Next Level";
				}
			}

			// 버튼 옵션 설정
			mainMenuBtn.isEnabled = true;
			retryBtn.isEnabled = true;
			nextMapBtn.isEnabled = bNext;
		}
		// 실패
		else{
			mainMenuBtn.isEnabled = true;
			retryBtn.isEnabled = true;
			nextMapBtn.isEnabled = false;
		}

		yield return new WaitForSeconds(0.3f);

		// 버튼 활성화
		mainMenuBtn.gameObject.SetActive (true);
		retryBtn.gameObject.SetActive (true);
		nextMapBtn.gameObject.SetActive (true);

		yield return null;
	}
}
