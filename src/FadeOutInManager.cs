using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the screen to black and back with a full-screen image, running a callback when each
/// fade ends. Fades run on unscaled time, so they also finish while the game is paused.
/// </summary>
public class FadeOutInManager : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private Image _fadeImage;
    [SerializeField, Range(0f, 5f)] private float _fadeDuration = 0.5f;

    private Coroutine _fadeCoroutine;

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Fades to black, then runs onFadedOut.
    /// </summary>
    public void StartFadingOutAction(Action onFadedOut)
    {
        StartFade(1f, onFadedOut);
    }

    /// <summary>
    /// Fades back from black, then runs onFadedIn.
    /// </summary>
    public void StartFadingInAction(Action onFadedIn)
    {
        StartFade(0f, onFadedIn);
    }

    /// <summary>
    /// A new fade replaces a running one; the replaced fade's callback is not run.
    /// </summary>
    private void StartFade(float targetAlpha, Action onEnd)
    {
        if (_fadeCoroutine != null)
            StopCoroutine(_fadeCoroutine);
        _fadeCoroutine = StartCoroutine(Fade(targetAlpha, onEnd));
    }

    private IEnumerator Fade(float targetAlpha, Action onEnd)
    {
        if (_fadeImage != null)
        {
            _fadeImage.gameObject.SetActive(true);
            float startAlpha = _fadeImage.color.a;
            for (float elapsed = 0f; elapsed < _fadeDuration; elapsed += Time.unscaledDeltaTime)
            {
                SetAlpha(Mathf.Lerp(startAlpha, targetAlpha, elapsed / _fadeDuration));
                yield return null;
            }

            SetAlpha(targetAlpha);
            // A cleared screen hides the image so it does not cover the UI.
            if (targetAlpha <= 0f)
                _fadeImage.gameObject.SetActive(false);
        }

        _fadeCoroutine = null;
        onEnd?.Invoke();
    }

    private void SetAlpha(float alpha)
    {
        Color color = _fadeImage.color;
        color.a = alpha;
        _fadeImage.color = color;
    }
}
