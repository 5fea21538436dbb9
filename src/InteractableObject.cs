/*
 * Configurable interaction that runs a chain of gates and then a set of effects. An optional knock
 * gate turns the first click into a coroutine that plays a knock, waits, and shows a response
 * thought; only after that do later clicks get through. Next, a required active task and then a
 * required completed task can each block the click with feedback. When every gate passes, it plays
 * a sound and the player's hand animation, flips the listed objects and animator bools, optionally
 * fades the screen or loads a scene, invokes the inspector events and shows a success thought.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class InteractableObject : MonoBehaviour, IInteractable
{
    [Header("Опция: Стук перед входом")]
    [Tooltip("Если включено, при первом клике игрок сначала постучит, подождет ответ Олега, и только при втором клике зайдет.")]
    public bool requireKnockFirst = false;
    
    [Tooltip("Звук стука в дверь")]
    public AudioClip knockSound; 

    [Tooltip("Пауза перед тем, как Олег ответит за дверью")]
    public float knockResponseDelay = 2.0f;

    [Tooltip("Мысль-ответ Олега (например: '(За дверью) Да-да, заходите!')")]
    public LocalizedThought olegResponseThought;

    /// <summary>
    /// Set only when the knock coroutine finishes; until then every click stays in the knock
    /// branch.
    /// </summary>
    private bool hasKnocked = false;
    /// <summary>
    /// True while the knock coroutine runs, so clicks during the wait don't start a second knock.
    /// </summary>
    private bool isKnocking = false;

    [Header("Анимация самого игрока (Руки)")]
    [Tooltip("ОБЯЗАТЕЛЬНО проиграть анимацию 'pick_up' у игрока при клике?")]
    public bool playPlayerPickupAnim = true;

    [Header("Условие 1: Сюжетная блокировка (Рано нажал)")]
    [Tooltip("Если заполнено, предмет нельзя трогать, пока эта задача не ПОЯВИТСЯ на экране.")]
    public string requireActiveTaskID; 
    [Tooltip("Что подумает герой, если нажать слишком рано? (Например: 'Мне это сейчас не нужно')")]
    public LocalizedThought thoughtIfPremature; 

    [Header("Условие 2: Блокировка предметом (Нужен ключ/рюкзак)")]
    [Tooltip("Если заполнено, предмет нельзя нажать, пока эта задача не будет ВЫПОЛНЕНА.")]
    public string requireCompletedTaskID;
    [Tooltip("Что подумает герой? (Например: 'Дверь заперта, нужен ключ')")]
    public LocalizedThought thoughtIfLocked; 
    [Tooltip("Звук закрытой двери / ошибки")]
    public AudioClip lockedSound; 
    
    [Header("ВКЛ / ВЫКЛ Объектов (Свет, предметы)")]
    [Tooltip("Эти объекты будут менять свое состояние: если включен - выключится, если выключен - включится.")]
    public GameObject[] objectsToToggle; 

    [Header("Переключение Анимаций объектов (Двери, рубильники)")]
    [Tooltip("Имя переменной типа Bool в аниматоре (например: IsOpen, IsOn)")]
    public string toggleAnimParam = "IsOpen"; 
    [Tooltip("Аниматоры объектов, у которых нужно переключать параметр.")]
    public Animator[] animatorsToToggle; 

    [Header("События при УСПЕШНОМ клике (Кастомные)")]
    [Tooltip("Добавь сюда всё остальное, что должно произойти (выполнение задачи, удаление скрипта и т.д.)")]
    public UnityEvent onInteract;

    [Header("Звук и мысли при УСПЕШНОМ клике")]
    [Tooltip("Звук подбора вещи или открытия двери")]
    public AudioClip successSound; 
    public bool triggerThought = false;
    public LocalizedThought thoughtOnSuccess;

    [Range(0f, 1f)]
    public float soundVolume = 1f; 

    [Header("Эффекты экрана: Затемнение")]
    [Tooltip("Включи, если при клике экран должен потемнеть")]
    public bool triggerScreenFade = false; 
    [Tooltip("Сколько секунд экран будет черным, прежде чем снова посветлеет (если не меняем сцену)")]
    public float blackScreenDuration = 2f;

    [Header("Эффекты экрана: Смена уровня")]
    [Tooltip("Включи, если после затемнения нужно загрузить другой уровень")]
    public bool loadSceneAfterFade = false;
    [Tooltip("Точное название сцены (ОБЯЗАТЕЛЬНО добавь её в File -> Build Settings)")]
    public string sceneToLoad;

    public void Interact()
    {
        // With the knock option on, no click reaches the task gates or the effects until the knock
        // routine has finished; a click during the wait does nothing.
        if (requireKnockFirst && !hasKnocked)
        {
            if (!isKnocking)
            {
                StartCoroutine(KnockSequenceRoutine());
            }
            return; 
        }

        // Если у предмета указана задача, ОБЯЗАТЕЛЬНО ДОЛЖНА быть АКТИВНА
        if (!string.IsNullOrEmpty(requireActiveTaskID) && TaskManager.Instance != null)
        {
            // Reached only with a non-empty ID and a live TaskManager; if either is missing, this
            // gate lets the click through.
            if (!TaskManager.Instance.IsTaskActive(requireActiveTaskID))
            {
                // The premature thought is shown only if it has at least one translation, so an
                // empty field blocks the click without any feedback.
                if (PlayerThoughtsSystem.Instance != null && thoughtIfPremature.translations != null && thoughtIfPremature.translations.Length > 0)
                {
                    PlayerThoughtsSystem.Instance.ShowThought(thoughtIfPremature);
                }
                // Returning here also skips the completed-task gate and all effects.
                return; 
            }
        }

        // Если предмету нужен ключ/рюкзак, задача ДОЛЖНА БЫТЬ ВЫПОЛНЕНА
        if (!string.IsNullOrEmpty(requireCompletedTaskID) && TaskManager.Instance != null)
        {
            // Checked after the active-task gate, so an item that is both premature and locked
            // gives only the premature feedback.
            if (!TaskManager.Instance.IsTaskCompleted(requireCompletedTaskID))
            {
                if (lockedSound != null) PlaySound(lockedSound);
                
                // Here the locked thought is passed on without the translation check used for the
                // premature and response thoughts.
                if (PlayerThoughtsSystem.Instance != null)
                {
                    PlayerThoughtsSystem.Instance.ShowThought(thoughtIfLocked);
                }
                return; 
            }
        }

        // --- ВСЕ ПРОВЕРКИ ПРОЙДЕНЫ УСПЕШНО ---

        if (successSound != null) PlaySound(successSound);

        if (playPlayerPickupAnim)
        {
            // Looked up on every successful click; a missing controller only logs a warning, and
            // the remaining effects still run.
            HorrorPlayerController player = FindObjectOfType<HorrorPlayerController>();
            if (player != null)
            {
                player.TriggerInteractAnimation(); // Проиграется pick_up
            }
            else
            {
                Debug.LogWarning("Скрипт HorrorPlayerController не найден на сцене! Анимация рук не сработает.");
            }
        }

        // Переключение предметов/света
        if (objectsToToggle != null && objectsToToggle.Length > 0)
        {
            foreach (var obj in objectsToToggle)
            {
                // Each object flips its own active flag, so a light that was on turns off and one
                // that was off turns on; null entries are skipped.
                if (obj != null) obj.SetActive(!obj.activeSelf); 
            }
        }

        // Переключение Анимаций объектов
        if (animatorsToToggle != null && animatorsToToggle.Length > 0 && !string.IsNullOrEmpty(toggleAnimParam))
        {
            foreach (var anim in animatorsToToggle)
            {
                if (anim != null)
                {
                    // Reads the bool and writes its inverse, so two successful clicks return the
                    // animator to its first state, for example IsOpen false, then true, then
                    // false.
                    bool currentState = anim.GetBool(toggleAnimParam);
                    anim.SetBool(toggleAnimParam, !currentState);
                }
            }
        }

        // --- ЛОГИКА ЗАТЕМНЕНИЯ И СМЕНЫ СЦЕНЫ ---
        if (triggerScreenFade && ScreenFader.Instance != null)
        {
            // The scene loads only when both the load flag and a scene name are set; otherwise the
            // screen goes dark and comes back after blackScreenDuration seconds.
            if (loadSceneAfterFade && !string.IsNullOrEmpty(sceneToLoad))
            {
                // Если скрипт должен строго сменить сцену:
                ScreenFader.Instance.FadeOutAndLoadScene(sceneToLoad);
            }
            else
            {
                // Если скрипт просто затемняет и возвращает таймер:
                ScreenFader.Instance.FadeOutAndIn(blackScreenDuration);
            }
        }

        // Вызываем все остальные события из Инспектора
        onInteract?.Invoke();

        // Произносим мысль при успешном клике
        if (triggerThought && PlayerThoughtsSystem.Instance != null)
        {
            PlayerThoughtsSystem.Instance.ShowThought(thoughtOnSuccess);
        }
    }

    /// <summary>
    /// Runs the knock once. The sound and the hand animation start at once; after
    /// knockResponseDelay seconds the response thought is shown, and then normal interaction is
    /// unlocked. The task gates are not checked during the knock.
    /// </summary>
    private IEnumerator KnockSequenceRoutine()
    {
        isKnocking = true;

        if (knockSound != null)
        {
            PlaySound(knockSound);
        }

        if (playPlayerPickupAnim)
        {
            HorrorPlayerController player = FindObjectOfType<HorrorPlayerController>();
            if (player != null)
            {
                player.TriggerInteractAnimation();
            }
        }

        // With the default 2 seconds, any click within that time is dropped because isKnocking is
        // still true.
        yield return new WaitForSeconds(knockResponseDelay);

        if (PlayerThoughtsSystem.Instance != null && olegResponseThought.translations != null && olegResponseThought.translations.Length > 0)
        {
            PlayerThoughtsSystem.Instance.ShowThought(olegResponseThought);
        }

        // Set after the thought, so the next click runs the normal checks; nothing clears it
        // again, so each object instance knocks only once.
        hasKnocked = true;
        isKnocking = false;
    }

    private void PlaySound(AudioClip clip)
    {
        // Plays at the main camera's position when one exists, otherwise at this object's
        // position.
        Vector3 pos = Camera.main != null ? Camera.main.transform.position : transform.position;
        // PlayClipAtPoint uses its own temporary audio source, so the sound keeps playing even if
        // an onInteract listener destroys this object.
        AudioSource.PlayClipAtPoint(clip, pos, soundVolume);
    }
}
