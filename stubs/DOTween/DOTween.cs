// Stand-in for DG.Tweening (DOTween): a tween moves its value from where it is to its end over the frames of its
// duration (FrameLoop), then calls OnComplete; Kill stops it where it is. Only the members this project calls.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public class Tween
	{
		private readonly Action<float> apply;
		private readonly float duration;
		private float elapsed;
		private Action onComplete;
		private bool killed;

		internal Tween(float duration, Action<float> apply)
		{
			this.duration = duration;
			this.apply = apply;
			FrameLoop.waits.Add(Step);
		}

		public void Kill()
		{
			killed = true;
		}

		private bool Step()
		{
			if (killed)
			{
				return true;
			}
			elapsed += Time.deltaTime;
			float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
			apply(t);
			if (t < 1f)
			{
				return false;
			}
			killed = true;
			onComplete?.Invoke();
			return true;
		}

		internal void SetOnComplete(Action action) => onComplete = action;
	}

	public class Tweener : Tween
	{
		internal Tweener(float duration, Action<float> apply) : base(duration, apply) { }
	}

	public static class TweenExtensions
	{
		public static T OnComplete<T>(this T tween, Action action) where T : Tween
		{
			tween.SetOnComplete(action);
			return tween;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform transform, Vector3 endValue, float duration)
		{
			Vector3 start = transform.localScale;
			return new Tweener(duration, t => transform.localScale = start + (endValue - start) * t);
		}

		public static Tweener DOScale(this Transform transform, float endValue, float duration)
		{
			return transform.DOScale(Vector3.one * endValue, duration);
		}

		public static Tweener DOFade(this CanvasGroup group, float endValue, float duration)
		{
			float start = group.alpha;
			return new Tweener(duration, t => group.alpha = start + (endValue - start) * t);
		}
	}
}
