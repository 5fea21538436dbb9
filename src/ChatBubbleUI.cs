/*
 * Shows one chat message in the current language and redraws it whenever the localization system
 * announces a language change, using the message stored by Setup.
 */
using UnityEngine;
using TMPro;

public class ChatBubbleUI : MonoBehaviour
{
    public TextMeshProUGUI messageText;
    private LocalizedMessage storedMessage; // Сохраняем во временную переменную

    private void OnEnable()
    {
        // Подписываемся при активации объекта в иерархии Панели
        LocalizationSystem.OnLanguageChanged += UpdateLang;
    }

    private void OnDisable()
    {
        LocalizationSystem.OnLanguageChanged -= UpdateLang;
    }

    public void Setup(LocalizedMessage msg)
    {
        storedMessage = msg;
        // Draws the text right away, since the language event only fires on later changes.
        UpdateLang(LocalizationSystem.Instance.currentLanguage);
    }

    private void UpdateLang(SupportedLanguage lang)
    {
        messageText.text = storedMessage.GetText(lang);
    }
}
