/*
 * Shows one hint at a time on a panel faded through a CanvasGroup. ShowTooltip stores the message,
 * writes its text in the current language and restarts FadeInOutRoutine, which fades in, holds and
 * fades out. The stored message lets HandleLanguageChange rewrite the text while the panel is
 * visible.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class TooltipUI : MonoBehaviour
{
    public static TooltipUI Instance;

    [Header("Компоненты UI")]
    [Tooltip("Компонент TextMeshPro для вывода текста")]
    public TextMeshProUGUI tooltipText;
    [Tooltip("CanvasGroup нужен для плавного скрытия и появления всей панели")]
    public CanvasGroup canvasGroup;

    [Header("Настройки времени")]
    public float displayDuration = 3f;
    public float fadeDuration = 0.5f;

    private Coroutine currentCoroutine;
    private LocalizedMessage currentMessage; // Сохраняем текущее локализованное сообщение

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // The panel starts invisible and ignores clicks and raycasts.
            canvasGroup.alpha = 0f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The subscription follows enable and disable, so a disabled panel does not receive language
    /// events.
    /// </summary>
    private void OnEnable() => LocalizationSystem.OnLanguageChanged += HandleLanguageChange;
    private void OnDisable() => LocalizationSystem.OnLanguageChanged -= HandleLanguageChange;

    /// <summary>
    /// Any alpha above zero counts as visible: fading in, holding or fading out.
    /// </summary>
    private void HandleLanguageChange(SupportedLanguage newLang)
    {
        // Если сейчас подсказка видна на экране, обновляем ее текст на лету
        if (canvasGroup.alpha > 0f)
        {
            tooltipText.text = currentMessage.GetText(newLang);
        }
    }

    public void ShowTooltip(LocalizedMessage message)
    {
        currentMessage = message; // Запоминаем локализованное сообщение
        tooltipText.text = currentMessage.GetText(LocalizationSystem.Instance.currentLanguage);

        if (currentCoroutine != null)
        {
            // A new hint interrupts the old one and restarts the fade from 0. A hint showing at
            // full alpha drops to almost transparent on the next frame.
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine(FadeInOutRoutine());
    }

    private IEnumerator FadeInOutRoutine()
    {
        // Плавное появление
        float fadeTime = 0f;
        // With fadeDuration 0.5 at 60 fps, alpha rises by about 0.033 per frame for about 30
        // frames. The last step can overshoot, so alpha is set to exactly 1 after the loop. With
        // fadeDuration 0 the loop is skipped and alpha jumps straight to 1.
        while (fadeTime < fadeDuration)
        {
            fadeTime += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(0f, 1f, fadeTime / fadeDuration);
            yield return null;
        }
        canvasGroup.alpha = 1f;

        // Ожидание, пока игрок читает
        yield return new WaitForSeconds(displayDuration);

        // Плавное исчезновение
        fadeTime = 0f;
        // Mirrors the fade-in from 1 down to 0. The hold before it uses scaled time, as does
        // Time.deltaTime, so a time scale of 0 freezes the tooltip on screen.
        while (fadeTime < fadeDuration)
        {
            fadeTime += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(1f, 0f, fadeTime / fadeDuration);
            yield return null;
        }
        canvasGroup.alpha = 0f;
    }
}
