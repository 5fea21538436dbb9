// The host's part for the game's first scene: it builds the main menu as Unity would load it, then
// plays the player's clicks given as arguments: 0-4 pick that language, "new", "continue", "exit".
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

SceneManager.LoadScene("MainMenu");
Engine.Frame();

new GameObject("LocalizationSystem").AddComponent<LocalizationSystem>();
GameObject menuObject = new GameObject("MainMenu");
menuObject.SetActive(false);
MainMenuController menu = menuObject.AddComponent<MainMenuController>();
menu.newGameText = new GameObject("NewGame").AddComponent<TextMeshProUGUI>();
menu.continueText = new GameObject("Continue").AddComponent<TextMeshProUGUI>();
menu.exitText = new GameObject("Exit").AddComponent<TextMeshProUGUI>();
menu.languageDropdown = new GameObject("Language").AddComponent<TMP_Dropdown>();
menuObject.SetActive(true);

// Every level of the game saves itself at its start.
SceneManager.sceneLoaded += (scene, mode) => new GameObject("GameProgressSaver").AddComponent<GameProgressSaver>();
bool quit = false;
Application.quitting += () => quit = true;

void Show(string click)
{
    Engine.Run(0.5f);
    string texts = menu != null ? $"{menu.newGameText.text} | {menu.continueText.text} | {menu.exitText.text}" : "(menu closed)";
    Console.WriteLine($"{click}: {texts}; scene: {SceneManager.GetActiveScene().name}");
}

Show("start");
foreach (string click in args)
{
    if (quit || menu == null) break;
    if (int.TryParse(click, out int language)) menu.languageDropdown.value = language;
    else if (click == "new") menu.StartNewGame();
    else if (click == "continue") menu.ContinueGame();
    else if (click == "exit") menu.ExitGame();
    Show(click);
}
