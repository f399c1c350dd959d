/*
 * Alpha fades for tk2d text meshes and sprites, applied either at once or as a HOTween tween of
 * the color property. A text mesh on the object takes precedence over a sprite, RGB is kept, and
 * target alphas are clamped to 0..1.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public static class Tk2dHOTweenUtils
{
	public static void InstantlySetAlpha(GameObject element, float targetAlpha)
	{
		targetAlpha = Mathf.Clamp01(targetAlpha);
		
		tk2dTextMesh 	textMesh 	= element.GetComponent<tk2dTextMesh>();
		tk2dBaseSprite 	sprite 		= element.GetComponent<tk2dBaseSprite>();
		
		Color tweenColor;
		
		// Objects with neither component are left unchanged.
		if (textMesh != null)
		{
			tweenColor = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, targetAlpha);
			textMesh.color = tweenColor;
		}
		else if (sprite != null)
		{
			tweenColor = new Color(sprite.color.r, sprite.color.g, sprite.color.b, targetAlpha);
			sprite.color = tweenColor;
		}
	}
	
	public static Tweener TweenAlphaFromZeroToCurrent(GameObject element, float duration, EaseType easing, float initialDelay)
	{
		tk2dTextMesh 	textMesh 	= element.GetComponent<tk2dTextMesh>();
		tk2dBaseSprite 	sprite 		= element.GetComponent<tk2dBaseSprite>();
		
		// Objects with neither component get no tween and a null result.
		if (textMesh == null && sprite == null) return null;
		
		float originalAlpha = textMesh != null ? textMesh.color.a : sprite.color.a;
		
		// The alpha is read before zeroing, so the tween brings it back to its starting value.
		InstantlySetAlpha(element, 0f);
		
		return TweenAlpha(element, originalAlpha, duration, easing, initialDelay);
	}
	
	public static Tweener TweenAlpha(GameObject element, float targetAlpha, float duration, EaseType easing, float initialDelay)
	{
		targetAlpha = Mathf.Clamp01(targetAlpha);
		
		tk2dTextMesh 	textMesh 	= element.GetComponent<tk2dTextMesh>();
		tk2dBaseSprite 	sprite 		= element.GetComponent<tk2dBaseSprite>();
		
		if (textMesh == null && sprite == null) return null;
		
		Color tweenColor;
		if (textMesh != null)
		{
			tweenColor = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, targetAlpha);
		}
		else
		{
			tweenColor = new Color(sprite.color.r, sprite.color.g, sprite.color.b, targetAlpha);
		}
		
		// The tween targets the whole color, built from the current RGB, and starts after
		// initialDelay.
		TweenParms alphaTween = new TweenParms().Prop("color", tweenColor).Delay(initialDelay);
		
		if (textMesh != null)
		{
			return HOTween.To(textMesh, duration, alphaTween);
		}
		else
		{
			return HOTween.To(sprite, duration, alphaTween);
		}		
	}
}
