using System;
using System.Collections;
using UnityEngine;

namespace Framework
{
	// Full-screen black overlay: alpha 1 hides the scene, 0 shows it. It starts black, as the screen is before the first scene shows.
	public class ScreenOverlay : MonoBehaviour
	{
		[SerializeField] float _fadeDuration = 0.5f;
		[SerializeField] float _alpha = 1f;

		public Coroutine FadeToBlack()
		{
			return FadeTo(1f);
		}

		public Coroutine FadeFromBlack()
		{
			return FadeTo(0f);
		}

		public void SetBlack()
		{
			StopAllCoroutines();
			_alpha = 1f;
		}

		Coroutine FadeTo(float target)
		{
			StopAllCoroutines();
			return StartCoroutine(Fade(target));
		}

		IEnumerator Fade(float target)
		{
			while (!Mathf.Approximately(_alpha, target))
			{
				float step = _fadeDuration > 0f ? Time.unscaledDeltaTime / _fadeDuration : 1f;
				_alpha = Mathf.MoveTowards(_alpha, target, step);
				yield return null;
			}

			_alpha = target;
		}
	}
}
