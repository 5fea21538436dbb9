/*
 * Tests the main menu's labels, language dropdown, New Game, Continue and Exit, then the pause
 * menu and the scene-loading buttons. Menu builds a controller with three labels and a dropdown
 * inside Make.Obj's inactive phase, so they are set before it starts. Language persistence is
 * checked across Engine.Reset, which keeps the PlayerPrefs file path chosen by Make.Scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    static MainMenuController Menu() => Make.Obj<MainMenuController>(m =>
    {
        m.newGameText = Make.Text("NewGame");
        m.continueText = Make.Text("Continue");
        m.exitText = Make.Text("Exit");
        m.languageDropdown = new GameObject("Language").AddComponent<TMP_Dropdown>();
    });

    [Fact]
    public void MenuShowsSavedLanguageAndADropdownPickChangesAndSavesIt()
    {
        Make.Scene("MainMenu");
        PlayerPrefs.SetInt("Language", (int)SupportedLanguage.EN);
        PlayerPrefs.Save();
        // The reset restarts the engine but keeps the prefs file, so the menu should show the
        // saved EN even though LocalizationSystem is created with RU.
        Engine.Reset();
        Make.Language(SupportedLanguage.RU);
        MainMenuController menu = Menu();
        Engine.Frame();

        Assert.Equal(new[] { "New Game", "Continue", "Exit" }, new[] { menu.newGameText.text, menu.continueText.text, menu.exitText.text });
        Assert.Equal(5, menu.languageDropdown.options.Count);
        // Five options in the order RU, EN, ES, DE, FR, so 1 is EN.
        Assert.Equal(1, menu.languageDropdown.value);

        // Value 3 is DE. The change is expected to apply at once, and the reset below shows it was
        // written to the prefs file.
        menu.languageDropdown.value = 3;

        Assert.Equal(SupportedLanguage.DE, LocalizationSystem.Instance.currentLanguage);
        Assert.Equal(new[] { "Neues Spiel", "Fortsetzen", "Beenden" }, new[] { menu.newGameText.text, menu.continueText.text, menu.exitText.text });
        Engine.Reset();
        Assert.Equal(3, PlayerPrefs.GetInt("Language"));
    }

    [Fact]
    public void NewGameLoadsTheFirstLevel()
    {
        Make.Scene("MainMenu");
        MainMenuController menu = Menu();
        Engine.Frame();

        menu.StartNewGame();
        Engine.Frame();

        Assert.Equal("part_1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ContinueLoadsTheLevelSavedAtItsStartAndIsGreyWithoutASave()
    {
        Make.Scene("MainMenu");
        MainMenuController menu = Menu();
        Engine.Frame();
        // With no save, the Continue label is greyed (red 0.5) and ContinueGame stays in MainMenu.
        Assert.Equal(0.5f, menu.continueText.color.r);
        menu.ContinueGame();
        Engine.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        SceneManager.LoadScene("part_2");
        Engine.Frame();
        // A GameProgressSaver placed in part_2 is expected to save that scene's name under
        // SavedScene.
        Make.Obj<GameProgressSaver>();
        Engine.Frame();
        Assert.Equal("part_2", PlayerPrefs.GetString("SavedScene"));

        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        menu = Menu();
        Engine.Frame();
        // Full red (1) shows Continue is enabled now that a save exists.
        Assert.Equal(1f, menu.continueText.color.r);
        menu.ContinueGame();
        Engine.Frame();

        Assert.Equal("part_2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ExitQuitsTheApplication()
    {
        Make.Scene("MainMenu");
        bool quitting = false;
        Application.quitting += () => quitting = true;
        MainMenuController menu = Menu();
        Engine.Frame();

        menu.ExitGame();

        Assert.True(quitting);
    }

    [Fact]
    public void EscapePausesAndResumesAndTheMenuButtonLeavesWithTimeRunning()
    {
        Make.Scene();
        Make.Language(SupportedLanguage.EN);
        HorrorPlayerController player = Make.Player(Vector3.zero);
        GameObject panel = new GameObject("PausePanel");
        PauseMenu pause = Make.Obj<PauseMenu>(p =>
        {
            p.pausePanel = panel;
            p.pauseTitleText = Make.Text("Title");
            p.continueText = Make.Text("Continue");
            p.exitText = Make.Text("Exit");
        });
        Engine.Frame();
        Assert.False(panel.activeSelf);
        Assert.Equal("Pause", pause.pauseTitleText.text);
        Assert.Equal("Main Menu", pause.exitText.text);

        Make.Press(KeyCode.Escape);
        Assert.True(panel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(player.canControl);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        Make.Press(KeyCode.Escape);
        Assert.False(panel.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(player.canControl);

        // Pauses again so the next check shows that GoToMainMenu restores timeScale to 1.
        Make.Press(KeyCode.Escape);
        pause.GoToMainMenu();
        Engine.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SceneButtonsLoadTheirSceneAndFreeTheCursorButAnEmptyNameOnlyLogs()
    {
        Make.Scene();
        SceneLoader loader = Make.Obj<SceneLoader>();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        string log = Make.Log(() =>
        {
            // With sceneName unset, the loader logs an error and neither loads a scene nor frees
            // the cursor.
            loader.LoadConfiguredScene();
            Engine.Frame();
        });
        Assert.Contains("Error", log);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        loader.sceneName = "Scene_2_Outside";
        loader.LoadConfiguredScene();
        Engine.Frame();
        Assert.Equal("Scene_2_Outside", SceneManager.GetActiveScene().name);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);

        loader = Make.Obj<SceneLoader>();
        Cursor.lockState = CursorLockMode.Locked;
        loader.LoadSceneByName("MainMenu");
        Engine.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }
}
