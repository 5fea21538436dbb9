/*
 * Toggles a pause state with the Escape key. Pausing shows the panel, sets Time.timeScale to 0,
 * takes control away from the player and frees the cursor. Resuming hides the panel, restores time
 * and gives control back. The player controller comes from the inspector or, failing that, from
 * the object tagged Player. The panel's title and button labels come from built-in translation
 * tables and are refreshed on every language change until the object is destroyed. GoToMainMenu
 * restores normal time before loading the menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class PauseMenu : MonoBehaviour
{
    [Header("UI Панель паузы")]
    [Tooltip("Перетащи сюда GameObject панели паузы")]
    public GameObject pausePanel;

    [Header("Ссылка на игрока")]
    [Tooltip("Перетащи сюда объект игрока с компонентом HorrorPlayerController (если поле пустое, скрипт попытается найти его сам по тегу Player)")]
    public HorrorPlayerController playerController;

    [Header("Тексты меню паузы")]
    public TextMeshProUGUI pauseTitleText;
    public TextMeshProUGUI continueText;
    public TextMeshProUGUI exitText;
    
    [Header("Настройки сцен")]
    [Tooltip("Точное название сцены главного меню")]
    public string menuSceneName = "MainMenu";

    /// <summary>
    /// Decides which way the next Escape press goes; only PauseGame and ResumeGame change it.
    /// </summary>
    private bool isPaused = false;

    private LocalizedMessage pauseTitleLocalization = new LocalizedMessage
    {
        translations = new LocalizedTranslation[]
        {
            new LocalizedTranslation { language = SupportedLanguage.RU, text = "Пауза" },
            new LocalizedTranslation { language = SupportedLanguage.EN, text = "Pause" },
            new LocalizedTranslation { language = SupportedLanguage.ES, text = "Pausa" },
            new LocalizedTranslation { language = SupportedLanguage.DE, text = "Pause" },
            new LocalizedTranslation { language = SupportedLanguage.FR, text = "Pause" }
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
            new LocalizedTranslation { language = SupportedLanguage.RU, text = "Выйти в меню" },
            new LocalizedTranslation { language = SupportedLanguage.EN, text = "Main Menu" },
            new LocalizedTranslation { language = SupportedLanguage.ES, text = "Menú principal" },
            new LocalizedTranslation { language = SupportedLanguage.DE, text = "Hauptmenü" },
            new LocalizedTranslation { language = SupportedLanguage.FR, text = "Menu principal" }
        }
    };

    void Start()
    {
        if (pausePanel != null)
        {
            // Hidden at start to match isPaused being false.
            pausePanel.SetActive(false);
        }

        if (playerController == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                // This yields null if the tagged object has no controller; every later use checks
                // for null, so pausing still works without touching player control.
                playerController = playerObj.GetComponent<HorrorPlayerController>();
            }
            else
            {
                Debug.LogError("PauseMenu: Объект с тегом 'Player' не найден! Проверьте, установлен ли тег в настройках объекта игрока.");
            }
        }
        
        // Subscribed in Start and removed only in OnDestroy, so the labels follow language changes
        // even while this component is disabled.
        LocalizationSystem.OnLanguageChanged += UpdatePauseTexts;
        
        if (LocalizationSystem.Instance != null)
        {
            UpdatePauseTexts(LocalizationSystem.Instance.currentLanguage);
        }
    }

    private void OnDestroy()
    {
        LocalizationSystem.OnLanguageChanged -= UpdatePauseTexts;
    }

    void Update()
    {
        // Если нажат Escape
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Update still runs and GetKeyDown still reports presses when Time.timeScale is 0,
            // which is why Escape can end the pause.
            if (isPaused)
            {
                // Если пауза активна – убираем её
                ResumeGame();
            }
            else
            {
                // Если паузы нет – включаем её
                PauseGame();
            }
        }
    }

    private void UpdatePauseTexts(SupportedLanguage lang)
    {
        if (pauseTitleText != null) pauseTitleText.text = pauseTitleLocalization.GetText(lang);
        if (continueText != null) continueText.text = continueLocalization.GetText(lang);
        if (exitText != null) exitText.text = exitLocalization.GetText(lang);
    }

    // Функция продолжения игры (навешивается на кнопку "Продолжить")
    public void ResumeGame()
    {
        if (pausePanel != null)
        {
            pausePanel.SetActive(false);
        }

        // Возвращаем нормальную скорость времени в игровом мире
        Time.timeScale = 1f;
        // The flag is cleared and time restored whether or not a panel is assigned, keeping the
        // state consistent with the next Escape press.
        isPaused = false;

        // Возвращаем управление игроку (КРОМЕ СЛУЧАЯ ДИАЛОГА)
        if (playerController != null && !playerController.IsInDialogue())
        {
            playerController.SetControlState(true);
        }
    }

    // Внутренний метод для входа в паузу
    private void PauseGame()
    {
        if (pausePanel != null)
        {
            pausePanel.SetActive(true);
        }

        // Останавливаем время
        Time.timeScale = 0f;
        // At timeScale 0, Time.deltaTime becomes 0, so movement scaled by it stops while frame
        // updates and input polling continue.
        isPaused = true;

        // Полностью отключаем управление игроком
        if (playerController != null)
        {
            // Control is switched off even during a dialogue; the dialogue check in ResumeGame
            // then decides whether it is turned back on.
            playerController.SetControlState(false);
        }
        
        // Делаем мышку видимой и разблокируем её прицел, чтобы можно было нажимать кнопки
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    // Функция для кнопки "В главное меню"
    public void GoToMainMenu()
    {
        // Перед выходом возвращаем скорость времени, чтобы меню загрузилось нормально
        Time.timeScale = 1f;
        
        // Загружаем сцену меню
        SceneManager.LoadScene(menuSceneName);
    }
}
