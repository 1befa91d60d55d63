/*
 * Makes a sprite wander left and right around where it spawned, switching between an idle blink
 * and a hopping walk. Awake caches the renderer and sets a walk range of 90 units either side of
 * the start x. Start loops forever: it launches the idle animation, waits 2 to 5 seconds, then
 * runs the walk to completion. Each animation coroutine stops the other by name as it begins.
 */
using UnityEngine;
using System.Collections;

public class ActorBird : MonoBehaviour {
	
	SpriteRenderer spriteRenderer = null;
	public Sprite idle0Sprite = null;
	public Sprite idle1Sprite = null;
	public Sprite leftWalkSprite = null;
	public Sprite rightWalkSprite = null;

	Vector3 originPos;
	Vector2 limitX = new Vector2();


	void Awake() {
		spriteRenderer = GetComponent (typeof(SpriteRenderer)) as SpriteRenderer;
		originPos = transform.position;
		// With a spawn x of 100, walk targets fall between 10 and 190.
		limitX.x = originPos.x - 90;
		limitX.y = originPos.x + 90;
	}

	IEnumerator Start() {
		while (true) {
			// This is not awaited, so idle keeps running in the background until AnimWalk stops
			// it.
			StartCoroutine("AnimIdle");
			yield return new WaitForSeconds(Random.Range(2f, 5f));
			yield return StartCoroutine("AnimWalk");
		}
	}

	IEnumerator AnimIdle() {
		StopCoroutine("AnimWalk");
		while (true) {
			spriteRenderer.sprite = idle0Sprite;
			// The first idle sprite is held for 1.5 to 3 seconds, then the second is flashed for
			// 0.15 seconds.
			yield return new WaitForSeconds(Random.Range(1.5f, 3));
			spriteRenderer.sprite = idle1Sprite;
			yield return new WaitForSeconds(0.15f);
		}
	}

	/// <summary>
	/// 스스로 상하좌우로 움직임.
	/// </summary>
	/// <returns>The walk.</returns>
	IEnumerator AnimWalk() {
		StopCoroutine("AnimIdle");

		float curPosX = transform.position.x;
		float endPosX = Random.Range(limitX.x, limitX.y);
		float dist = Mathf.Abs(curPosX - endPosX);
		// Picks a new target each frame until it is at least 30 units away, so a walk is never
		// shorter than that.
		while (dist < 30) {
			curPosX = transform.position.x;
			endPosX = Random.Range(limitX.x, limitX.y);
			dist = Mathf.Abs(curPosX - endPosX);
			yield return null;
		}

		if (endPosX < curPosX) {
			spriteRenderer.sprite = leftWalkSprite;
		} else {
			spriteRenderer.sprite = rightWalkSprite;
		}
		
		Vector3 newPos = transform.position;
		float curTime = 0;
		// Walks at 100 units per second, so a distance of 60 takes 0.6 seconds.
		float endTime = dist/100;
		while (curTime < endTime) {
			newPos.x = Mathf.Lerp(curPosX, endPosX, curTime/endTime);
			// The phase runs from 0 to π once every 20 units walked, giving 7-unit hops; a
			// distance of 60 gives three hops.
			newPos.y = originPos.y + Mathf.Sin(Mathf.PI * curTime/endTime * dist/20 % Mathf.PI) * 7;
			transform.position = newPos;
			curTime += Time.smoothDeltaTime;
			yield return null;
		}
		// The loop can end part-way through a hop, so y is put back on the baseline.
		newPos.y = originPos.y;
		transform.position = newPos;

	}
}
