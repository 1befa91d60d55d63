/*
 * Bobs the object up and down around its starting local position forever, and can also stretch its
 * height. curTime runs from 0 to 1 once per waveTime seconds. Sin covers a quarter wave each
 * cycle, Sin2 a half wave and Sin4 a full wave, each scaled by waveHeight.
 */
using UnityEngine;
using System.Collections;

public class WaveSprite : MonoBehaviour {

	public enum WaveType{
		Sin, Sin2, Sin4
	}

	public WaveType waveType = WaveType.Sin;
	public float waveTime = 1f;
	public float waveHeight = 3.0f;
	public float scaleHeight = 0.05f;

	// Use this for initialization
	IEnumerator Start () {
		Vector3 pos = transform.localPosition;
		float curTime = 0;
		while (true) {
			switch(waveType){
			case WaveType.Sin:
				transform.localPosition = pos + new Vector3(0, Mathf.Sin(Mathf.PI*0.5f*(curTime)) * waveHeight, 0);
				break;
			case WaveType.Sin2:
				transform.localPosition = pos + new Vector3(0, Mathf.Sin(Mathf.PI*(curTime)) * waveHeight, 0);
				break;
			case WaveType.Sin4:
				transform.localPosition = pos + new Vector3(0, Mathf.Sin(Mathf.PI*2f*(curTime)) * waveHeight, 0);
				break;
			}

			if (scaleHeight != 0){
				// The y scale rises from 1 to 1 + scaleHeight over each cycle, then snaps back.
				transform.localScale = Vector3.one + Vector3.up * Mathf.Sin(Mathf.PI*0.5f*curTime) * scaleHeight;
			}
			curTime += Time.smoothDeltaTime / waveTime;
			curTime %= 1.0f;

			yield return null;
		}
	}
}
