using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Full-screen black overlay: fades to black and back, or to black and then loads a scene.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    public static ScreenFader Instance;

    [Header("UI")]
    [Tooltip("CanvasGroup черной картинки на весь экран (0 - прозрачно, 1 - черный экран)")]
    public CanvasGroup fadeGroup;

    [Header("Настройки")]
    [Tooltip("Сколько секунд длится затемнение по умолчанию")]
    public float fadeDuration = 1f;

    private Coroutine currentFade;

    private void Awake()
    {
        Instance = this;
        fadeGroup.alpha = 0f;
    }

    // Отрицательная длительность означает стандартную fadeDuration
    public void FadeOut(float duration)
    {
        Play(FadeRoutine(duration < 0f ? fadeDuration : duration, null, -1f));
    }

    public void FadeOutAndLoadScene(string sceneName)
    {
        Play(FadeRoutine(fadeDuration, sceneName, -1f));
    }

    public void FadeOutAndIn(float blackScreenDuration)
    {
        Play(FadeRoutine(fadeDuration, null, blackScreenDuration));
    }

    private void Play(IEnumerator routine)
    {
        // Новое затемнение останавливает текущее
        if (currentFade != null) StopCoroutine(currentFade);
        currentFade = StartCoroutine(routine);
    }

    /// <summary>
    /// To black over duration, then loads sceneName if set; with blackScreenDuration of 0 or more,
    /// stays black that long and fades back to clear.
    /// </summary>
    private IEnumerator FadeRoutine(float duration, string sceneName, float blackScreenDuration)
    {
        float startAlpha = fadeGroup.alpha;
        for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
        {
            fadeGroup.alpha = Mathf.Lerp(startAlpha, 1f, elapsed / duration);
            yield return null;
        }
        fadeGroup.alpha = 1f;

        if (!string.IsNullOrEmpty(sceneName)) SceneManager.LoadScene(sceneName);
        if (blackScreenDuration < 0f) yield break;

        yield return new WaitForSeconds(blackScreenDuration);
        for (float elapsed = 0f; elapsed < fadeDuration; elapsed += Time.deltaTime)
        {
            fadeGroup.alpha = Mathf.Lerp(1f, 0f, elapsed / fadeDuration);
            yield return null;
        }
        fadeGroup.alpha = 0f;
    }
}
