/*
 * Runs a timed scene: Start launches three parallel coroutines that each wait their own delay. Two
 * of them show a player thought through PlayerThoughtsSystem and the third switches scene. All
 * three delays count from the same moment in Start rather than one after another, so with the
 * defaults the thoughts appear at 2.5 and 6 seconds and the switch comes at 10. Nothing orders the
 * thought timers against the switch timer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class AutoSceneTransition : MonoBehaviour
{
    [Header("Настройки перехода")]
    [Tooltip("Имя сцены, на которую автоматически переключит игра")]
    public string targetSceneName = "Part_4";
    
    [Tooltip("Время задержки в секундах перед переходом")]
    public float delayDuration = 10f;

    [Header("Настройки ПЕРВОЙ мысли игрока")]
    [Tooltip("Ассет ПЕРВОЙ мысли, который появится во время поездки")]
    public LocalizedThought travelThought;
    
    [Tooltip("Через сколько секунд после старта сцены показать первую мысль")]
    public float thoughtDelay = 2.5f;

    [Header("Настройки ВТОРОЙ мысли игрока")]
    [Tooltip("Ассет ВТОРОЙ мысли, который появится следом")]
    public LocalizedThought secondTravelThought;
    
    [Tooltip("Через сколько секунд после старта сцены показать вторую мысль")]
    public float secondThoughtDelay = 6.0f;

    private void Start()
    {
        // None of these is yielded on, so all three timers run side by side from this frame.
        StartCoroutine(ShowThoughtTimer());
        StartCoroutine(ShowSecondThoughtTimer());
        StartCoroutine(StartTransitionTimer());
    }

    // Корутина для первой мысли
    private IEnumerator ShowThoughtTimer()
    {
        yield return new WaitForSeconds(thoughtDelay);
        
        // The thought is shown only if the thoughts system exists and the asset has at least one
        // translation. Otherwise a warning is logged and nothing is retried.
        if (PlayerThoughtsSystem.Instance != null && travelThought.translations != null && travelThought.translations.Length > 0)
        {
            PlayerThoughtsSystem.Instance.ShowThought(travelThought);
        }
        else
        {
            Debug.LogWarning("Не удалось показать первую мысль: PlayerThoughtsSystem не найден или первая мысль не заполнена в инспекторе!");
        }
    }

    // Абсолютно независимая корутина для второй мысли на свой таймер
    private IEnumerator ShowSecondThoughtTimer()
    {
        yield return new WaitForSeconds(secondThoughtDelay);
        
        if (PlayerThoughtsSystem.Instance != null && secondTravelThought.translations != null && secondTravelThought.translations.Length > 0)
        {
            PlayerThoughtsSystem.Instance.ShowThought(secondTravelThought);
        }
        else
        {
            Debug.LogWarning("Не удалось показать вторую мысль: PlayerThoughtsSystem не найден или вторая мысль не заполнена в инспекторе!");
        }
    }

    private IEnumerator StartTransitionTimer()
    {
        yield return new WaitForSeconds(delayDuration);

        if (!string.IsNullOrEmpty(targetSceneName))
        {
            // With a fader the load happens behind a fade. Without one the scene loads at once.
            if (ScreenFader.Instance != null)
            {
                ScreenFader.Instance.FadeOutAndLoadScene(targetSceneName);
            }
            else
            {
                SceneManager.LoadScene(targetSceneName);
            }
        }
        else
        {
            Debug.LogWarning("Имя целевой сцены в AutoSceneTransition не заполнено!");
        }
    }
}
