/*
 * Holds the data of the dialogue graph. Each DialogueNode asset stores a speaker name, a line of
 * text and the player's choices. Each choice points to the next node, or to none to close the
 * dialogue, and may name an action for the NPC. LocalizedText keeps one string per language, and
 * GetText picks the field for the requested language.
 */
using UnityEngine;

[System.Serializable]
public struct LocalizedText
{
    [TextArea(2, 5)] public string ru;
    [TextArea(2, 5)] public string en;
    [TextArea(2, 5)] public string es;
    [TextArea(2, 5)] public string de;
    [TextArea(2, 5)] public string fr;

    /// <summary>
    /// Languages not listed here fall back to the Russian field. An empty field for a listed
    /// language is returned as it is, without falling back.
    /// </summary>
    public string GetText(SupportedLanguage lang)
    {
        switch (lang)
        {
            case SupportedLanguage.RU: return ru;
            case SupportedLanguage.EN: return en;
            case SupportedLanguage.ES: return es;
            case SupportedLanguage.DE: return de;
            case SupportedLanguage.FR: return fr;
            default: return ru;
        }
    }
}

[System.Serializable]
public class DialogueChoice
{
    [Tooltip("Текст на кнопке ответа")]
    public LocalizedText choiceText;

    /// <summary>
    /// When this is null, DialogueManager ends the dialogue after the choice.
    /// </summary>
    [Tooltip("К какому диалогу перейдем? (Оставь пустым, чтобы закрыть диалог)")]
    public DialogueNode nextNode;

    /// <summary>
    /// Matched by exact string against the actionID values in the NPC trigger's customActions.
    /// </summary>
    [Tooltip("Название события (например: 'GiveKey'). Оставь пустым, если ничего не происходит.")]
    public string customActionID;
}

[CreateAssetMenu(fileName = "New Dialogue", menuName = "Dialogue System/Dialogue Node")]
public class DialogueNode : ScriptableObject
{
    [Tooltip("Имя персонажа")]
    public LocalizedText characterName;

    [Tooltip("Слова персонажа")]
    public LocalizedText dialogueText;

    [Tooltip("Варианты ответов игрока")]
    public DialogueChoice[] choices;
}
