/*
 * Plays an idle animation, and on tap plays a sound event and a tap animation, then returns to
 * idle. A cooldown gate blocks repeated taps.
 */
using UnityEngine;
using System.Collections;
using System;

public class ImpCharacterController : MonoBehaviour {
	[SerializeField]
	private float m_cooldownTime;
	[SerializeField]
	private string m_audioEventName;
	[SerializeField]
	private tk2dUIItem m_uiItem;
	[SerializeField]
	private Animation m_animation;
	[SerializeField]
	private AnimationClip m_idleAnimation;
	[SerializeField]
	private AnimationClip m_onTapAnimation;

	private bool m_canDoStuff;

	private void Start()
	{
		m_canDoStuff = true;
		m_uiItem.OnClick += HandleOnClick;
		m_animation.Play(m_idleAnimation.name);
	}

	private void HandleOnClick()
	{
		if(m_canDoStuff) {
			// Taps during the cooldown are ignored, so only one coroutine runs at a time.
			StartCoroutine(DoStuff());
		}
	}

	private IEnumerator DoStuff()
	{
		m_canDoStuff = false;

		if(!String.IsNullOrEmpty(m_audioEventName)) {
			WingroveAudio.WingroveRoot.Instance.PostEvent(m_audioEventName);
		}

		if(m_onTapAnimation != null) {
			m_animation.Play(m_onTapAnimation.name);
			// The idle clip is queued to play after the tap clip finishes, so the character
			// returns to idle without further calls.
			m_animation.PlayQueued(m_idleAnimation.name);
		}

		// The cooldown is counted from the tap, not from the end of the animation, so a cooldown
		// shorter than the clip allows a new tap mid-animation.
		yield return new WaitForSeconds(m_cooldownTime);

		m_canDoStuff = true;
	}
}
