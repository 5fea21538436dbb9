using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene by name and unlocks the cursor first, since a first-person scene may leave it
/// locked and hidden for the next scene's UI.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    [Header("Название сцены для перехода")]
    public string sceneName; // В инспекторе можно вводить: "MainMenu", "Scene_1_Room", "Scene_2_Outside" и т.д.

    // Этот метод лучше всего подходит для кнопок Хоррор-интерфейса,
    // так как название сцены задается на лету и привязано к конкретной кнопке.
    public void LoadConfiguredScene()
    {
        // Empty or null name is only logged; no scene change happens and the cursor stays as it
        // was.
        if (!string.IsNullOrEmpty(sceneName))
        {
            // Освобождаем курсор перед переходом (полезно для FPS и Хоррор-игр)
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            SceneManager.LoadScene(sceneName);
        }
        else
        {
            Debug.LogError("Имя сцены не указано в SceneLoader!");
        }
    }

    // Дополнительно сохраняем метод, если ты хочешь использовать его напрямую из кода
    public void LoadSceneByName(string nameOfScene)
    {
        // Unlike LoadConfiguredScene, no empty-name check here; the name goes straight to
        // SceneManager.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        SceneManager.LoadScene(nameOfScene);
    }
}
