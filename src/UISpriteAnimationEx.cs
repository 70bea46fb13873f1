/*
 * Adds a Pause to the NGUI sprite animation that stops it and shows mDefaultSpriteName when one is
 * set.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
[AddComponentMenu("NGUI/UI/Sprite Animation Ex")]

public class UISpriteAnimationEx : UISpriteAnimation
{
	[HideInInspector][SerializeField] protected string mDefaultSpriteName = string.Empty;

	public void Pause()
	{
		mActive = false;
		// An empty default leaves the current frame showing.
		if (mDefaultSpriteName != string.Empty)
		{
			mSprite.spriteName = mDefaultSpriteName;
		}
	}
}
