using UnityEngine;

/// <summary>
/// One tile set: the block sprites and the pattern sprites that Block shows by index.
/// </summary>
public class PatternContainer : MonoBehaviour {
	public Sprite normalSprite;
	public Sprite hintSprite;
	public Sprite fixedSprite;
	public Sprite shadowSprite;
	public Sprite[] patterns;
}
