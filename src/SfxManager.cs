using UnityEngine;

public enum SfxBgmType{
	MainMenu,
	Game,
	Win,
	Lose
}

/// <summary>
/// The explicit values matter where the sound types are stored or used as indexes.
/// </summary>
public enum SfxSeType{
	ButtonClick	= 0,
	PageSwipe	= 1,
	Ready		= 2,
	Go			= 3,
	Start		= 4,
	SelectBlock	= 5,
	PairBlock	= 6,
	MissSelection=7,
	StarEffect	= 8,
	OpenPopup	= 9,
	Hint		= 10,
	Shuffle		= 11,
	Warning		= 12,
	Succ		= 13,
	Fail		= 14
}


/// <summary>
/// Plays the music and the sound effects. BGMsources is indexed by SfxBgmType and SEsources by
/// SfxSeType; volume mutes them.
/// </summary>
public class SfxManager : MonoBehaviour {
	public static SfxManager Instance;

	public AudioSource[] BGMsources;
	public AudioSource[] SEsources;
	public SfxVolume volume;

	AudioSource curBGM;

	void Awake() {
		Instance = this;
		volume = new SfxVolume(this);
	}

	/// <summary>
	/// Stops the music that is playing and fades the new one in.
	/// </summary>
	public void PlayBGM(SfxBgmType type, float fadeTime) {
		StopAllCoroutines();
		foreach(AudioSource source in BGMsources) {
			source.Stop();
		}
		curBGM = BGMsources[(int)type];
		curBGM.volume = 0f;
		curBGM.Play();
		StartCoroutine(_FadeBGM(0f, 1f, fadeTime));
	}

	/// <summary>
	/// Fades the music out, then stops it.
	/// </summary>
	public void StopBGM(float fadeTime = 0f) {
		if(curBGM == null) return;
		StopAllCoroutines();
		StartCoroutine(_FadeBGM(curBGM.volume, 0f, fadeTime));
	}

	public void PlaySE(SfxSeType type) {
		SEsources[(int)type].Play();
	}

	System.Collections.IEnumerator _FadeBGM(float from, float to, float fadeTime) {
		AudioSource source = curBGM;
		float curTime = 0f;
		while(curTime < fadeTime) {
			source.volume = Mathf.Lerp(from, to, curTime / fadeTime);
			curTime += Time.smoothDeltaTime;
			yield return null;
		}
		source.volume = to;
		if(to <= 0f) {
			source.Stop();
		}
	}
}

/// <summary>
/// Mute switches, applied to the sources at once.
/// </summary>
public class SfxVolume {
	readonly SfxManager manager;
	bool muteBGM;
	bool muteSound;

	public SfxVolume(SfxManager manager) {
		this.manager = manager;
	}

	public bool MuteBGM {
		get { return muteBGM; }
		set {
			muteBGM = value;
			foreach(AudioSource source in manager.BGMsources) {
				source.mute = value;
			}
		}
	}

	public bool MuteSound {
		get { return muteSound; }
		set {
			muteSound = value;
			foreach(AudioSource source in manager.SEsources) {
				source.mute = value;
			}
		}
	}
}
