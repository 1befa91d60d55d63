using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Block : MonoBehaviour
{
    /// <summary>
    /// Index sentinels: any negative index counts as invalid in IsValidIndex and is skipped by the
    /// Index setter's sprite lookup.
    /// </summary>
    public const int InvalidIndex = -1;
    public const int FixedIndex = -2;
    /// <summary>
    /// Supplies the patternContainer that the Type and Index setters read from, so it must be set
    /// before those setters reach a branch that uses it.
    /// </summary>
    public BlockManager blockManager = null;

	/// <summary>
	/// rootObj carries the visible cube and is lifted along the depth direction; shadowObj is
	/// optional and follows only the xy part of pivotOffset.
	/// </summary>
	public GameObject rootObj = null;
	public GameObject shadowObj = null;

    /// <summary>
    /// size is in world units and is divided by the cube sprite's pixel size in Start; depth's
    /// direction is normalized into pivotNormal in Awake.
    /// </summary>
    public Vector2 size;
    public Vector2 depth;
    public Vector2 originPosition;

	public Vector2 pivotNormal;
	/// <summary>
	/// Per-frame effect accumulator: x and y shift the block, and z lifts it along pivotNormal;
	/// UpdateTransform consumes it and resets it to zero.
	/// </summary>
	public Vector3 pivotOffset;
    public Vector2 offset;

	public SpriteRenderer cubeRenderer = null;
	public SpriteRenderer patternRenderer = null;
	public SpriteRenderer hintRenderer = null;
	public SpriteRenderer shadowRenderer = null;
    /// <summary>
    /// Filled in Awake with every SpriteRenderer under this object; Alpha loops over it, so Alpha
    /// needs Awake to have run.
    /// </summary>
    private SpriteRenderer[] rendererList = null;

	public Sprite normalBlockSprite = null;
    public Sprite shadowSprite = null;
    public Sprite selectedBlockSprite = null;
    public Sprite fixedBlockSprite = null;

    // 라인 처리를 위해 Renderer가 아닌 Index를 사용한다. 5*5, 9*9, 13*13 과 같은 방식으로 Border을 정한다.
    // 3부터 시작. 격자에 표시를 사용할 때 중앙 라인이 항상 블릭의 border에 들어서도록 홀수 사용. 캔버스에 표시를 사용할 떄는 짝수도 가능.
    public int h = 0;
    public int v = 0;

    Global.BlockType type; // 일반 블럭인지, 모션 블럭인지, 선택 블럭인지 구분. 
    /// <summary>
    /// Setting Type reassigns sprites. Normal uses normalBlockSprite, or else the container's
    /// normal sprite, plus the container's hint sprite. Fixed uses the container's fixed sprite.
    /// Other types leave the cube alone, and the shadow sprite is set for every type.
    /// </summary>
    public Global.BlockType Type {
        get {
            return type;
        }
        set {
            type = value;
            switch (type) {
                case Global.BlockType.Normal:
                    if (cubeRenderer) {
                        cubeRenderer.sprite = normalBlockSprite != null ? normalBlockSprite : blockManager.patternContainer.normalSprite;
                    }

                    if (hintRenderer) {
                        hintRenderer.sprite
                            = blockManager.patternContainer.hintSprite;
                    }
                    break;
                case Global.BlockType.Fixed:
                    if (cubeRenderer) {
                        cubeRenderer.sprite 
                            = blockManager.patternContainer.fixedSprite;
                    }
                    break;
                default:
                    break;
            }
            if (shadowRenderer) {
                shadowRenderer.sprite =
                        shadowSprite != null ? shadowSprite : blockManager.patternContainer.shadowSprite;
            }
        }
    }

    public bool IsNormal {
        get { return type == Global.BlockType.Normal; }
    }
    public bool IsFixed {
        get { return type == Global.BlockType.Fixed; }
    }
    int index = InvalidIndex;
    public int Index {
        get {
            return index;
        }
        set {
            index = value;
            // Negative indices such as InvalidIndex or FixedIndex are stored without touching
            // sprites. For a Normal block, an index of 3 shows patternContainer.patterns[3], so
            // the index must be within that array. Set Type before Index so the switch sees the
            // right type.
            if (0 <= index) {
                switch (Type) {
                    case Global.BlockType.Normal:
                        if (cubeRenderer &&
                            blockManager.patternContainer) {
                            cubeRenderer.sprite =
                                blockManager.patternContainer.patterns[index];
                        }
                        break;
                    case Global.BlockType.Fixed:
                        break;
                }
            }
        }
    }

    public bool IsValidIndex() {
        return (0 <= index);
    }
    // 블럭의 index는 블럭보드의 h,v 좌표로 계산한다.
    // 블럭보드에서 특정 h, v좌표의 블럭 상태를 가져온다.

    // 블럭이 비어 있으면 Index를 무조건 -1으로 한다.
    // 블럭이 비어 있지 않으면  0 < Index 해야한다.
    // Dependent Property. IsValidIndex() || IsMoving() == IsEmpty
    // 엄격하진 않다. 하지만 매칭 알고리즘에서 동작하도록 만들어져 있다. 주의해라. 버그 찾기 어려워. 헐,,
    bool isEmpty = false;
    public bool IsEmpty {
        get {
            return isEmpty;
        }
        set {
            isEmpty = value;
            // Empty blocks are deactivated outright and the Show setter ignores them, so an empty
            // block stays hidden until IsEmpty is cleared.
            gameObject.SetActive(!isEmpty);
        }
    }
    bool bShow = false; // 게임 규칙상 제한 조건에 의해 블럭이 감춰짐
    public bool bRemoved = false; // 매칭에 의해 블럭이 제거됨.
    public bool Show {
        set {
            // Reapplying SortingOrder refreshes every renderer layer; both branches force the cube
            // visible and the hint object off.
            if (!IsEmpty) {
                bShow = value;
                SortingOrder = sortingOrder;
                gameObject.SetActive(bShow);
                switch (Type) {
                    case Global.BlockType.Normal:
                        if (cubeRenderer) {
                            cubeRenderer.gameObject.SetActive(true);
                        }
                        if(hintRenderer) {
                            hintRenderer.gameObject.SetActive(false);
                        }
                        break;
                    case Global.BlockType.Fixed:
                        if(cubeRenderer) {
                            cubeRenderer.gameObject.SetActive(true);
                        }
                        if(hintRenderer) {
                            hintRenderer.gameObject.SetActive(false);
                        }
                        break;
                }
            }
        }
        get {
            return bShow;
        }
    }

    int sortingOrder = 0;
    public int SortingOrder {
        get { return sortingOrder; }
        set {
            sortingOrder = value;
            // cubeRenderer must be assigned here. The hint draws two layers above the cube and the
            // shadow 10000 below, e.g. order 5 gives hint 7 and shadow -9995.
            cubeRenderer.sortingOrder = value;
            if(hintRenderer) {
                hintRenderer.sortingOrder = value + 2;
            }
            if(shadowRenderer) {
                shadowRenderer.sortingOrder = value - 10000;
            }
        }
    }

    // Use this for initialization
    void Awake() {
        // Order matters. Selected=false stops any select bob, rendererList must exist before Alpha
        // is used, and Show=false deactivates the block and applies its sorting order, which needs
        // cubeRenderer.
        pivotNormal = depth.normalized;
        Selected = false;
        rendererList = GetComponentsInChildren<SpriteRenderer>();
        Show = false;
        bRemoved = false;
    }

    // Use this for initialization
    void Start() {
        var width = cubeRenderer.sprite.textureRect.width;
        var height = cubeRenderer.sprite.textureRect.height;

        // Scale converts the sprite's pixel size to the wanted world size: size 1x1 with a 128x128
        // texture rect gives scale 1/128 on each axis. The cube sprite must already be assigned.
        transform.localScale = new Vector3(size.x / width, size.y / height, 1f);

    }

    // Update is called once per frame
    void Update() {
    }
    public void UpdateTransform() {
        transform.position = originPosition + offset;
        // Lift along pivotNormal turns z into an on-screen shift: with pivotNormal (0,1) and z 20,
        // the root moves up 20 while the shadow stays under it.
        rootObj.transform.localPosition = new Vector2(pivotOffset.x, pivotOffset.y) + pivotNormal * pivotOffset.z;
        if(shadowObj) {
            shadowObj.transform.localPosition = new Vector2(pivotOffset.x, pivotOffset.y);
        }

        // Zeroing here lets every effect add its share each frame without contributions building
        // up across frames.
        pivotOffset = Vector3.zero;
    }
    public Rect GetRect() {
        // The rect is centered on the root's position, so it includes the xy shift and lift
        // applied by the last UpdateTransform.
        var pivot = transform.position + rootObj.transform.localPosition;
        return new Rect(pivot.x - size.x * 0.5f, pivot.y - size.y * 0.5f, size.x, size.y);
    }
    void LateUpdate() {
        UpdateTransform();
    }

    //
    // 이펙트 정의
    //
    #region Action Effect

    #region 알파 이펙트 

    float alpha = 1.0f;
    public float Alpha {
        get {
            return alpha;
        }
        set {
            alpha = value;
            var color = new Color(1.0f, 1.0f, 1.0f, alpha);
            // Only the alpha channel changes; each renderer keeps its own RGB tint.
            foreach (var sprite in rendererList) {
                color = sprite.color;
                color.a = value;
                sprite.color = color;
            }
        }
    }

    public void OnFadeEffect(float start, float end, float delay, float time) {
        StartCoroutine(_OnFadeEffect(start, end, delay, time));
    }

    IEnumerator _OnFadeEffect(float start, float end, float delay, float time) {
        yield return new WaitForSeconds(delay);

        var length = end - start;
        var endTime = Time.realtimeSinceStartup + time;
        while (Time.realtimeSinceStartup < endTime) {
            // r runs from 0 to 1 over time, and the quarter sine eases out: when fading from 0 to
            // 1, r 0.5 gives alpha sin(pi/4), about 0.71. The loop runs on real time, so timeScale
            // does not slow it, though the WaitForSeconds delay is scaled.
            var r = 1.0f - (endTime - Time.realtimeSinceStartup) / time;
            Alpha = Mathf.Sin(Mathf.PI * 0.5f * r) * length + start;
            yield return null;
        }
        // The last frame rarely reaches r 1, so this assignment lands exactly on end.
        Alpha = end;
    }

    #endregion

    #region Z Elevation Effect 

    public void OnUpOrDownEffect(float startZ, float endZ, float delay, float time) {
        StartCoroutine(_OnUpOrDownEffect(startZ, endZ, delay, time));
    }

	// Block UP and down
	IEnumerator _OnUpOrDownEffect(float startZ, float endZ, float delay, float time) {
		yield return new WaitForSeconds(delay);

		var length = endZ - startZ;
		var endTime = Time.realtimeSinceStartup + time;
		while (Time.realtimeSinceStartup < endTime) {
			var r = 1.0f - (endTime - Time.realtimeSinceStartup) / time;
			// Because pivotOffset is reset every frame, the lift is this frame's value of startZ
			// plus an eased share of the span, not a running sum.
			pivotOffset.z += Mathf.Sin(Mathf.PI * 0.5f * r) * length + startZ;
			yield return null;
		}
	}
	//  pivot impulse

	public void OnUpAndDownEffect(float startZ, float endZ, float delay, float time) {
		StartCoroutine(_OnUpAndDownEffect(startZ, endZ, delay, time));
	}

	// Block UP and down
	IEnumerator _OnUpAndDownEffect(float startZ, float endZ, float delay, float time) {
		yield return new WaitForSeconds(delay);

		var length = endZ - startZ;
		var endTime = Time.realtimeSinceStartup + time;
		while (Time.realtimeSinceStartup < endTime) {
			// 1/2 cycle sinusoid
			var r = 1.0f - (endTime - Time.realtimeSinceStartup) / time;
			// Half a sine period rises and falls back: the span endZ - startZ peaks at r 0.5 and
			// returns to zero by the end.
			pivotOffset.z += Mathf.Sin(Mathf.PI * r) * length  + startZ;
			yield return null;
		}
	}

    public void OnDropYEffect(Vector3 vel, Vector3 acc, float delay) {
        StartCoroutine(_OnDropYEffect(vel, acc, delay));
    }

    IEnumerator _OnDropYEffect(Vector3 vel, Vector3 acc, float delay) {
        yield return new WaitForSeconds(delay);

        var velocity = vel;
        var pos = Vector3.zero;

        // No exit condition: pos keeps growing under vel and acc scaled by smoothDeltaTime, and it
        // persists across frames even though pivotOffset resets. The fall lasts until the
        // coroutine is stopped or the object is disabled.
        while (true) {
            velocity += acc * Time.smoothDeltaTime;
            pos += velocity * Time.smoothDeltaTime;
            pivotOffset += pos;

            yield return null;
        }
    }

    public void OnZWaveEffect(float startForce, int waveCount, float delay, float time) {
        StartCoroutine(_OnZWaveEffect(startForce, waveCount, delay, time));
    }

    IEnumerator _OnZWaveEffect(float startForce, int waveCount, float delay, float time) {
        yield return new WaitForSeconds(delay);
        var endTime = Time.realtimeSinceStartup + time;

        while (Time.realtimeSinceStartup < endTime) {
            var r = 1.0f - (endTime - Time.realtimeSinceStartup) / time;
            // Sine of pi·waveCount·r gives waveCount half-cycles over time, e.g. 4 gives two full
            // oscillations. The (1 - r) factor damps the amplitude linearly to zero by the end.
            pivotOffset.z += Mathf.Sin(Mathf.PI * waveCount * r) * startForce * (1.0f - r);
            yield return null;
        }
    }

    public void OnZWaveEffectInfinity(float startForce, int waveCount, float delay) {
        StartCoroutine(_OnZWaveEffectInfinity(startForce, waveCount, delay));
    }

    IEnumerator _OnZWaveEffectInfinity(float startForce, int waveCount, float delay) {
        yield return new WaitForSeconds(delay);
        var startTime = Time.realtimeSinceStartup;

        while (true) {
            // Unlike the timed wave, the phase runs in seconds with no damping, so waveCount
            // half-cycles pass each second until the coroutine is stopped.
            pivotOffset.z += Mathf.Sin(Mathf.PI * waveCount * (Time.realtimeSinceStartup - startTime)) * startForce;
            yield return null;
        }
    }

    public void OnDropZEffect(float startPos, float bouncePos, float initGravity, float dropGravity, float bounceness, float delay) {
        StartCoroutine(_OnDropZEffect(startPos, bouncePos, initGravity, dropGravity, bounceness, delay));
    }

    IEnumerator _OnDropZEffect(float startPos, float bouncePos, float initGravity, float dropGravity, float bounceness, float delay) {
        float curTime = 0.0f;
        // During the delay the lift is held at startPos each frame, so the block hovers before it
        // drops.
        while (curTime < delay) {
            pivotOffset.z = startPos;
            curTime += Time.smoothDeltaTime;
            yield return null;
        }

        var pos = startPos;
        var velocity = initGravity;

        while (true) {
            velocity += dropGravity * Time.smoothDeltaTime;
            pos += velocity * Time.smoothDeltaTime;

            // On crossing bouncePos, the position is mirrored and the velocity is reversed and
            // scaled by bounceness. Once the rebound velocity falls under 50, the loop ends and
            // the lift returns to zero at the next UpdateTransform.
            if (pos <= bouncePos) {
                pos = -pos;
                velocity = -velocity * bounceness;

                if (velocity < 50.0f)
                    break;
            }
            pivotOffset.z += pos;
            yield return null;
        }
    }
    #endregion

    #region 폭발 이펙트. (xy축으로만 이동시킨다.)
    // http://forum.unity3d.com/threads/a-generic-explode-function-with-cubes-and-sphere-physics.108451/#post-701489
    // http://gamedev.stackexchange.com/questions/41982/how-do-i-calculate-distance-from-the-point-of-impact-of-an-explosion
    // http://forum.unity3d.com/threads/scripting-dudes-explosive-force-falloff-without-rigidbody.130309/

    public void SetExplosion(float time, Vector2 dir, float force) {
        StartCoroutine(_Explosion(time, dir, force));
    }

    IEnumerator _Explosion(float time, Vector2 dir, float force) {
        // The push runs opposite to dir. Three full sine cycles over time with linear decay make
        // the block swing and settle, moving only in x and y.
        var v = -dir * force;

        float curTime = 0.0f;
        while (curTime < time) {
            pivotOffset.x += Mathf.Sin(6.0f * Mathf.PI * curTime / time) * v.x * (1.0f - curTime / time);
            pivotOffset.y += Mathf.Sin(6.0f * Mathf.PI * curTime / time) * v.y * (1.0f - curTime / time);
            curTime += Time.smoothDeltaTime;
            yield return null;
        }
    }
    #endregion

    #region 블럭 흔들림 이펙트.
    public void OnShake(float delay, float time, float size) {
        StartCoroutine(_OnShake(delay, time, size));
    }

    IEnumerator _OnShake(float delay, float time, float size) {
        yield return new WaitForSeconds(delay);

        float curTime = 0.0f;
        while (curTime < time) {
            // Five full sine cycles along x only, at constant amplitude size, until time elapses.
            pivotOffset.x += Mathf.Sin(10.0f * Mathf.PI * curTime / time) * size;
            curTime += Time.smoothDeltaTime;
            yield return null;
        }
    }
    #endregion

    #region Select, Hint 이펙트
    bool bSelected = false;
    public bool Selected {
        set {
            // StopCoroutine with a name only stops coroutines started by that name, so the effect
            // is also started with a string.
            StopCoroutine("_SelectEffect");
            bSelected = value;
            if (bSelected) {
                StartCoroutine("_SelectEffect");
            }
        }
        get {
            return bSelected;
        }
    }

    IEnumerator _SelectEffect() {
        float curTime = 0.0f;
        while (true) {
            // curTime advances three times faster than frame time, so each half-sine hop of up to
            // 20 lift units lasts about a third of a second. curTime % 1 stays in [0,1), so the
            // lift never goes negative.
            pivotOffset.z += Mathf.Sin(Mathf.PI * (curTime % 1.0f)) * 20f;
            curTime += Time.smoothDeltaTime * 3f;
            yield return null;
        }
    }

    bool bHint = false;
    public bool Hint {
        set {
            StopCoroutine("_HintEffect");
            bHint = value;
            if (bHint) {
                // hintRenderer must be assigned before Hint is set.
                hintRenderer.gameObject.SetActive(true);
                StartCoroutine("_HintEffect");
            } else {
                hintRenderer.gameObject.SetActive(false);
            }
        }
        get {
            return bHint;
        }
    }

    IEnumerator _HintEffect() {
        Debug.Log("_HintEffect");
        hintRenderer.enabled = true;
        float curTime = 0.0f;
        while (true) {
            // Alpha pulses from 0 to 1 and back about three times per second, on the same clock as
            // the select bob.
            hintRenderer.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Sin(Mathf.PI * (curTime % 1.0f)));
            curTime += Time.smoothDeltaTime * 3f;
            yield return null;
        }
    }

    #endregion

    #endregion

    #region PairIndex
    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
        }

        // If parameter cannot be cast to Block return false.
        Block p = obj as Block;
        if (ReferenceEquals(p, null)) {
            return false;
        }

        // Two blocks are equal when they sit at the same grid cell, whatever their index or type.
        // The hash h ^ v matches this rule, though mirrored cells such as (1,2) and (2,1) share
        // hash 3.
        return (h == p.h) && (v == p.v);
    }
    public override int GetHashCode() {
        return h ^ v;
    }
    public override string ToString() {
        // Output such as "H:2, V:3, V5" shows the grid cell, then the index.
        return string.Format("H:{0}, V:{1}, V{2}", this.h, this.v, this.index);
    }

    #endregion
 
}
