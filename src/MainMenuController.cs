/*
 * Drives the main menu. Labels for new game, continue and exit come from built-in translation
 * tables and are refreshed whenever the language changes, and a dropdown lets the player pick the
 * language. Start checks for a saved scene under the SavedScene key and greys out Continue if
 * there is none. It then fills the dropdown and applies the current language. Dropdown changes go
 * to the localization system, whose change event calls UpdateMenuTexts. The public StartNewGame,
 * ContinueGame and ExitGame methods load the first scene, load the saved scene or quit the
 * application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class MainMenuController : MonoBehaviour
{
    [Header("Тексты меню (вместо кнопок)")]
    public TextMeshProUGUI newGameText;
    public TextMeshProUGUI continueText;
    public TextMeshProUGUI exitText;
    
    [Header("Настройки сцен")]
    public string newGameSceneName = "part_1"; // Начальная сцена по умолчанию

    [Header("Выпадающий список")]
    public TMP_Dropdown languageDropdown;

    /// <summary>
    /// Set once in Start from PlayerPrefs; ContinueGame relies on it instead of checking the key
    /// again.
    /// </summary>
    private bool hasSave = false;

    // 5 языков: рус, англ, исп, нем, фр
    private LocalizedMessage newGameLocalization = new LocalizedMessage
    {
        translations = new LocalizedTranslation[]
        {
            new LocalizedTranslation { language = SupportedLanguage.RU, text = "Новая игра" },
            new LocalizedTranslation { language = SupportedLanguage.EN, text = "New Game" },
            new LocalizedTranslation { language = SupportedLanguage.ES, text = "Nueva partida" },
            new LocalizedTranslation { language = SupportedLanguage.DE, text = "Neues Spiel" },
            new LocalizedTranslation { language = SupportedLanguage.FR, text = "Nouvelle partie" }
        }
    };

    private LocalizedMessage continueLocalization = new LocalizedMessage
    {
        translations = new LocalizedTranslation[]
        {
            new LocalizedTranslation { language = SupportedLanguage.RU, text = "Продолжить" },
            new LocalizedTranslation { language = SupportedLanguage.EN, text = "Continue" },
            new LocalizedTranslation { language = SupportedLanguage.ES, text = "Continuar" },
            new LocalizedTranslation { language = SupportedLanguage.DE, text = "Fortsetzen" },
            new LocalizedTranslation { language = SupportedLanguage.FR, text = "Continuer" }
        }
    };

    private LocalizedMessage exitLocalization = new LocalizedMessage
    {
        translations = new LocalizedTranslation[]
        {
            new LocalizedTranslation { language = SupportedLanguage.RU, text = "Выход" },
            new LocalizedTranslation { language = SupportedLanguage.EN, text = "Exit" },
            new LocalizedTranslation { language = SupportedLanguage.ES, text = "Salir" },
            new LocalizedTranslation { language = SupportedLanguage.DE, text = "Beenden" },
            new LocalizedTranslation { language = SupportedLanguage.FR, text = "Quitter" }
        }
    };

    private void Start()
    {
        LocalizationSystem.OnLanguageChanged += UpdateMenuTexts;
        // Same key that GameProgressSaver writes the active scene name under.
        hasSave = PlayerPrefs.HasKey("SavedScene");
        
        if (!hasSave && continueText != null)
        {
            // Only the colour changes to mark the entry as unavailable; ContinueGame itself
            // ignores the click when there is no save.
            continueText.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        // The dropdown is set up before the texts are applied, and its value is assigned before
        // the listener is added, so setting it does not call SetLanguage back.
        SetupDropdown();
        
        if (LocalizationSystem.Instance != null)
        {
            UpdateMenuTexts(LocalizationSystem.Instance.currentLanguage);
        }
    }
    
    private void SetupDropdown()
    {
        if (languageDropdown != null)
        {
            // Очищаем старые опции (если они были добавлены в инспекторе)
            languageDropdown.ClearOptions();
            
            // Добавляем 5 языков
            List<string> options = new List<string>
            {
                "Русский",
                "English",
                "Español",
                "Deutsch",
                "Français"
            };
            // The option order must match the SupportedLanguage enum, because an option index is
            // cast directly to the enum in both directions.
            languageDropdown.AddOptions(options);

            // Читаем сохраненный язык и устанавливаем его в списке
            if (LocalizationSystem.Instance != null)
            {
                // For example, DE casts to 3, so the fourth option, Deutsch, is selected.
                languageDropdown.value = (int)LocalizationSystem.Instance.currentLanguage;
            }

            // Вешаем слушатель события изменения
            languageDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        }
    }

    private void OnDestroy()
    {
        LocalizationSystem.OnLanguageChanged -= UpdateMenuTexts;
        
        if (languageDropdown != null)
        {
            // Pairs with the AddListener in SetupDropdown, just as the static OnLanguageChanged
            // handler removed above would otherwise still point at this destroyed menu.
            languageDropdown.onValueChanged.RemoveListener(OnDropdownValueChanged);
        }
    }

    private void UpdateMenuTexts(SupportedLanguage lang)
    {
        // Each label is optional; a missing one is skipped and the others are still updated.
        if (newGameText != null) newGameText.text = newGameLocalization.GetText(lang);
        if (continueText != null) continueText.text = continueLocalization.GetText(lang);
        if (exitText != null) exitText.text = exitLocalization.GetText(lang);
    }
    
    private void OnDropdownValueChanged(int index)
    {
        // index соответствует нашему enum: 0 = RU, 1 = EN, 2 = ES, 3 = DE, 4 = FR
        SupportedLanguage selectedLang = (SupportedLanguage)index;
        
        if (LocalizationSystem.Instance != null)
        {
            LocalizationSystem.Instance.SetLanguage(selectedLang);
        }
    }

    public void StartNewGame()
    {
        SceneManager.LoadScene(newGameSceneName);
    }

    public void ContinueGame()
    {
        // With no save at start the call does nothing, so the greyed Continue entry has no effect.
        if (hasSave)
        {
            string savedScene = PlayerPrefs.GetString("SavedScene");
            SceneManager.LoadScene(savedScene);
        }
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
