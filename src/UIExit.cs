using UnityEngine;

/// <summary>
/// Popup that only plays the open sound when it is shown.
/// </summary>
public class UIExit : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Open(){
		SfxManager.Instance.PlaySE (SfxSeType.OpenPopup);
	}
}
