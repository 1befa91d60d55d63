using UnityEngine;

public class CloudMover : MonoBehaviour {

    private float timex;
    private float timey;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Offset is rebuilt from zero each frame, so the cloud sways around its parent's origin
        // and never drifts.
        Vector3 pos = Vector3.zero;
        pos.x = Mathf.Sin(Mathf.PI * timex) * 50.0f;
        pos.y = Mathf.Sin(Mathf.PI * timey) * 10.0f;
        // Different rates give a slow 40-second horizontal cycle against a faster vertical bob.
        timex += Time.smoothDeltaTime * 0.05f;
        timey += Time.smoothDeltaTime * 0.15f;
        transform.localPosition = pos;
	}
}
