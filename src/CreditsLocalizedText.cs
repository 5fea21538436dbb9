/*
 * Keeps a TextMeshPro label showing its inspector-set message in the current language, filling it
 * when enabled and again on each language change while enabled.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class CreditsLocalizedText : MonoBehaviour
{
    [Header("Настройки текста")]
    public LocalizedMessage localizedMessage;
    
    private TextMeshProUGUI textMesh;

    private void Awake()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }

    private void OnEnable()
    {
        // Subscribing before the first apply means later switches are picked up, and the matching
        // removal in OnDisable stops the static event from updating a disabled label.
        LocalizationSystem.OnLanguageChanged += ApplyTranslation;

        if (LocalizationSystem.Instance != null)
        {
            ApplyTranslation(LocalizationSystem.Instance.currentLanguage);
        }
    }

    private void OnDisable()
    {
        LocalizationSystem.OnLanguageChanged -= ApplyTranslation;
    }

    public void ApplyTranslation(SupportedLanguage lang)
    {
        if (textMesh != null)
        {
            textMesh.text = localizedMessage.GetText(lang);
        }
    }
}
