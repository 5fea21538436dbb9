/*
 * Stores per-language thought text and shows it once the Player enters the trigger, then destroys
 * the trigger object so it fires only once.
 */
using UnityEngine;

[System.Serializable]
public struct ThoughtTranslation
{
    public SupportedLanguage language;
    [TextArea] public string text;
}

[System.Serializable]
public struct LocalizedThought
{
    public ThoughtTranslation[] translations;

    /// <summary>
    /// Returns the first translation matching lang, otherwise the first entry's text, or "..." when
    /// the array is null or empty; asking for a missing language on a two-entry array gives entry
    /// 0.
    /// </summary>
    public string GetText(SupportedLanguage lang)
    {
        foreach (var t in translations ?? new ThoughtTranslation[0])
        {
            if (t.language == lang) return t.text;
        }
        // Запасной вариант: если текста на нужном языке нет, берем первый
        if (translations == null || translations.Length == 0) return "...";
        return translations[0].text;
    }
}

public class ThoughtTrigger : MonoBehaviour
{
    // Твоя мысль для этого конкретного триггера
    public LocalizedThought triggerThought;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerThoughtsSystem.Instance.ShowThought(triggerThought);
            Destroy(gameObject);
        }
    }
}
