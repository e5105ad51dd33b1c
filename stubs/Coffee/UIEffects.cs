// Stand-in for Coffee.UIEffects (UIEffect, UIEffectPreset, UIEffectTweener): an effect holds the preset it shows, and a
// tweener plays for its duration on the FrameLoop, then raises onComplete. Nothing is drawn. Only the members this
// project calls.
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Coffee.UIEffects
{
	public class UIEffectPreset : ScriptableObject
	{
	}

	public class UIEffect : MonoBehaviour
	{
		private UIEffectPreset preset;

		public void LoadPreset(UIEffectPreset preset)
		{
			this.preset = preset;
		}
	}

	public class UIEffectTweener : MonoBehaviour
	{
		[SerializeField] private float duration = 0.5f;
		private Tween tween;

		public UnityEvent onComplete = new UnityEvent();

		public bool isTweening => tween != null;

		public void PlayForward(bool resetTime) => Play();

		public void PlayReverse(bool resetTime) => Play();

		private void Play()
		{
			tween?.Kill();
			tween = new Tweener(duration, t => { }).OnComplete(() =>
			{
				tween = null;
				onComplete.Invoke();
			});
		}
	}
}
