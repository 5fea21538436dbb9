/*
 * Writes the active scene's name under the SavedScene preference key, by default as soon as the
 * level starts, so the main menu's Continue can load that scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameProgressSaver : MonoBehaviour
{
    [Tooltip("Если стоит галочка, сцена сохранится автоматически при старте уровня")]
    public bool saveOnStart = true;

    private void Start()
    {
        if (saveOnStart)
        {
            SaveCurrentScene();
        }
    }

    public void SaveCurrentScene()
    {
        // Получаем точное имя текущей сцены
        string currentSceneName = SceneManager.GetActiveScene().name;
        
        // Записываем его в постоянную память компьютера игрока
        PlayerPrefs.SetString("SavedScene", currentSceneName);
        // Writes the preferences to disk immediately, so the save does not depend on a normal
        // application quit.
        PlayerPrefs.Save();
        
        Debug.Log("Игра сохранена. Текущая сцена: " + currentSceneName);
    }
}
