using UnityEngine;
using TMPro;
using System.Collections;

/// <summary>
/// Shows the hero's thoughts on screen for a while; a new thought replaces the one shown.
/// </summary>
public class PlayerThoughtsSystem : MonoBehaviour
{
    public static PlayerThoughtsSystem Instance;

    [Header("UI")]
    [Tooltip("Текст, в котором появляются мысли героя")]
    public TextMeshProUGUI thoughtText;

    [Header("Настройки")]
    [Tooltip("Сколько секунд мысль держится на экране")]
    public float displayTime = 4f;

    private Coroutine currentThought;

    private void Awake()
    {
        Instance = this;
        thoughtText.text = "";
    }

    public void ShowThought(LocalizedThought thought)
    {
        // Без системы локализации показываем русский текст, как DialogueManager
        SupportedLanguage lang = SupportedLanguage.RU;
        if (LocalizationSystem.Instance != null)
        {
            lang = LocalizationSystem.Instance.currentLanguage;
        }

        // Новая мысль заменяет текущую и запускает таймер заново
        if (currentThought != null) StopCoroutine(currentThought);
        currentThought = StartCoroutine(ShowRoutine(thought.GetText(lang)));
    }

    private IEnumerator ShowRoutine(string text)
    {
        thoughtText.text = text;
        yield return new WaitForSeconds(displayTime);
        thoughtText.text = "";
    }
}
