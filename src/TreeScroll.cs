/*
 * Moves the object in an endless loop from startPos to endPos over scrollTime seconds, then jumps
 * back to startPos and repeats, setting the position every frame from the Start coroutine.
 */
using UnityEngine;
using System.Collections;

public class TreeScroll : MonoBehaviour {

	public Vector3 startPos;
	public Vector3 endPos;
	public float scrollTime;
	// Use this for initialization
	IEnumerator Start () {
		Vector3 newPos = Vector3.zero;
		float curTime = 0;

		while(true){
			float t = curTime / scrollTime;
			newPos.x = Mathf.Lerp (startPos.x, endPos.x, t);
			newPos.y = Mathf.Lerp (startPos.y, endPos.y, t);
			newPos.z = Mathf.Lerp (startPos.z, endPos.z, t);
			transform.position = newPos;

			curTime += Time.smoothDeltaTime;
			// The modulo wraps time back to the start: with scrollTime 4, a curTime of 4.1 becomes
			// 0.1.
			curTime %= scrollTime;

			yield return null;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
