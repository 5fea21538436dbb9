using System;
using UnityEngine;

// Порядок важен: MainMenuController приводит индекс выпадающего списка (0-4) к этому enum
public enum SupportedLanguage { RU, EN, ES, DE, FR }

/// <summary>
/// Holds the current language for every scene; the first instance survives scene loads and the
/// choice is kept in PlayerPrefs.
/// </summary>
public class LocalizationSystem : MonoBehaviour
{
    public static LocalizationSystem Instance;
    public static event Action<SupportedLanguage> OnLanguageChanged;

    [Header("Язык")]
    [Tooltip("Язык по умолчанию, если сохраненного еще нет")]
    public SupportedLanguage currentLanguage = SupportedLanguage.RU;

    private const string LanguageKey = "Language";

    private void Awake()
    {
        // Первый экземпляр живет между сценами, копии из следующих сцен удаляются
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            if (PlayerPrefs.HasKey(LanguageKey))
            {
                currentLanguage = (SupportedLanguage)PlayerPrefs.GetInt(LanguageKey);
            }
        }
        else Destroy(gameObject);
    }

    public void SetLanguage(SupportedLanguage lang)
    {
        currentLanguage = lang;
        // Сохраняем сразу, чтобы выбор пережил выход из игры
        PlayerPrefs.SetInt(LanguageKey, (int)lang);
        PlayerPrefs.Save();
        OnLanguageChanged?.Invoke(lang);
    }
}
