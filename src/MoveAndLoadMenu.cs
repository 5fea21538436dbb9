using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The object moves toward target while the credits scroll. After delayInSeconds the menu loads
/// however far either has got. With the defaults, the credits rise 50 × 5 = 250 units.
/// </summary>
public class MoveAndLoadMenu : MonoBehaviour
{
    [Header("Настройки движения объекта")]
    [Tooltip("Объект, к которому нужно двигаться")]
    public Transform target;
    
    [Tooltip("Скорость движения объекта")]
    public float speed = 5f;

    [Header("Настройки титров (UI)")]
    [Tooltip("RectTransform объекта текста титров из Canvas")]
    public RectTransform creditsText;

    [Tooltip("Скорость движения титров вверх")]
    public float creditsScrollSpeed = 50f;

    [Header("Настройки перехода в меню")]
    [Tooltip("Точное название сцены главного меню")]
    public string menuSceneName = "MainMenu";
    
    [Tooltip("Задержка в секундах перед выходом в меню")]
    public float delayInSeconds = 5f;

    /// <summary>
    /// Invoke finds the method by its string name, so renaming LoadMenu breaks this without a
    /// compile error. The delay counts in scaled time.
    /// </summary>
    void Start()
    {
        // Запускаем отсчет, вызов метода LoadMenu произойдет через delayInSeconds секунд
        Invoke("LoadMenu", delayInSeconds);
    }

    /// <summary>
    /// MoveTowards never overshoots, so the object stops exactly at target. Speed is in units per
    /// second.
    /// </summary>
    void Update()
    {
        // Если цель указана, объект плавно двигается к ней
        if (target != null)
        {
            // Если нужно двигаться точно в сторону цели (включая высоту):
            transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
            
            // Опционально, чтобы объект смотрел в сторону движения:
            transform.LookAt(target);
        }

        // Двигаем UI текст титров вверх
        if (creditsText != null)
        {
            // Поднимаем текст вертикально на (creditsScrollSpeed * Time.deltaTime) в каждом кадре
            creditsText.anchoredPosition += Vector2.up * creditsScrollSpeed * Time.deltaTime;
        }
    }

    private void LoadMenu()
    {
        // An empty name leaves the player on the ending scene with only a warning logged.
        if (!string.IsNullOrEmpty(menuSceneName))
        {
            SceneManager.LoadScene(menuSceneName);
        }
        else
        {
            Debug.LogWarning("Имя сцены меню не указано в инспекторе!");
        }
    }
}
