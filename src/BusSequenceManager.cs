using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Scripts the conductor: check two passengers, walk to the player, start the dialogue, then leave
/// and change scene once OnDialogueEnded is called.
/// </summary>
public class BusSequenceManager : MonoBehaviour
{
    [Header("Объект Кондуктора")]
    public Transform conductor;
    public Animator conductorAnimator;

    [Header("Точки движения (Waypoints)")]
    public Transform waypointPassenger1;
    public Transform waypointPassenger2;
    public Transform waypointPlayer;
    public Transform waypointExit;

    [Header("Настройки движения")]
    public float moveSpeed = 2f;
    public string walkAnimName = "Walk";
    public string idleAnimName = "Idle";

    [Header("Поворот к пассажирам")]
    [Tooltip("Угол поворота к первому пассажиру (например, 45 или -45)")]
    public float passenger1LookAngle = 45f;
    [Tooltip("Угол поворота ко второму пассажиру (например, 45 или -45)")]
    public float passenger2LookAngle = -45f;
    [Tooltip("Время, за которое кондукторша плавно поворачивается к пассажиру")]
    public float rotationDuration = 0.5f;

    [Header("Настройки задержек")]
    [Tooltip("Сколько времени кондуктор стоит у каждого пассажира (проверяет билет)")]
    public float ticketCheckDuration = 2f; 
    [Tooltip("Задержка в секундах перед автоматическим началом диалога с игроком")]
    public float delayBeforeDialogue = 1f;

    [Header("Диалог")]
    public NPCDialogueTrigger dialogueTrigger;

    [Header("Переход сцены")]
    public string sceneToLoad = "Part_3 1";
    [Tooltip("Задержка после ухода кондукторши перед началом плавного гасания экрана")]
    public float delayBeforeSceneLoad = 2f;

    void Start()
    {
        StartCoroutine(BusRoutine());
    }

    IEnumerator BusRoutine()
    {
        // Without a conductor the whole sequence, including the dialogue, never starts.
        if (conductor == null) yield break;

        // 1. Кондуктор идет к Пассажиру №1
        yield return StartCoroutine(MoveToPoint(waypointPassenger1));
        // Idle is played before the turn, so the conductor turns standing still rather than
        // walking.
        PlayAnim(idleAnimName);
        
        // Плавный поворот к пассажиру направо/налево на заданный угол и задержка
        yield return StartCoroutine(RotateSmoothly(passenger1LookAngle, rotationDuration));
        yield return new WaitForSeconds(ticketCheckDuration);

        // 2. Кондуктор идет к Пассажиру №2
        yield return StartCoroutine(MoveToPoint(waypointPassenger2));
        PlayAnim(idleAnimName);
        
        // Плавный поворот к пассажиру
        yield return StartCoroutine(RotateSmoothly(passenger2LookAngle, rotationDuration));
        yield return new WaitForSeconds(ticketCheckDuration);

        // 3. Кондуктор идет к месту, где стоит игрок
        yield return StartCoroutine(MoveToPoint(waypointPlayer));
        
        PlayAnim(idleAnimName);
        
        // Бот разворачивается и смотрит на положение игрока в пространстве
        yield return StartCoroutine(LookAtPlayer());

        yield return new WaitForSeconds(delayBeforeDialogue);

        // 5. Запускаем первый диалог с игроком
        if (dialogueTrigger != null)
        {
            // The exit part does not start here; it waits for OnDialogueEnded, so a dialogue that
            // never reports its end leaves the conductor at the player.
            dialogueTrigger.TryStartDialogue();
        }
    }

    // Этот метод вызываем (через UnityEvent) в инспекторе при событии igra_zakonchilas в кнопке NPC
    public void OnDialogueEnded()
    {
        StartCoroutine(ExitAndLoadSceneRoutine());
    }

    IEnumerator ExitAndLoadSceneRoutine()
    {
        // 6. Кондукторша быстро шагает к самой последней точке (выходу)
        yield return StartCoroutine(MoveToPoint(waypointExit));
        PlayAnim(idleAnimName);
        
        // 7. Кондукторша ушла. Ждем пару секунд после её ухода
        yield return new WaitForSeconds(delayBeforeSceneLoad);
        
        // 8. Начинаем плавное затемнение экрана и только потом переходим на следующую сцену.
        if (ScreenFader.Instance != null)
        {
            Debug.Log("[BusSequence] Запуск плавного затемнения экрана...");
            ScreenFader.Instance.FadeOutAndLoadScene(sceneToLoad);
        }
        else
        {
            Debug.LogWarning("[BusSequence] ScreenFader.Instance не найден на сцене! Загружаем мгновенно.");
            SceneManager.LoadScene(sceneToLoad);
        }
    }

    // --- ВСПОМОГАТЕЛЬНЫЕ МЕТОДЫ ---

    IEnumerator MoveToPoint(Transform target)
    {
        // A missing waypoint is skipped, and the sequence moves on from the current spot.
        if (target == null) yield break;

        PlayAnim(walkAnimName);

        // Waypoints are expected to be at the conductor's height; a vertical offset over 0.1 would
        // keep the loop running until MoveTowards closes it.
        while (Vector3.Distance(conductor.position, target.position) > 0.1f)
        {
            conductor.position = Vector3.MoveTowards(conductor.position, target.position, moveSpeed * Time.deltaTime);
            
            Vector3 direction = (target.position - conductor.position).normalized;
            direction.y = 0; 
            if (direction != Vector3.zero)
            {
                // Базовый поворот корпуса вдоль прохода автобуса
                conductor.rotation = Quaternion.Slerp(conductor.rotation, Quaternion.LookRotation(direction), 10f * Time.deltaTime);
            }
            yield return null;
        }
    }

    // Плавный поворот корпуса кондуктора на заданный угол (вправо/влево) относительно его положения
    IEnumerator RotateSmoothly(float angleOffset, float duration)
    {
        Quaternion startRotation = conductor.rotation;
        // The offset is applied in local space, so a positive angle turns right from the current
        // facing, whatever that is.
        Quaternion targetRotation = startRotation * Quaternion.Euler(0, angleOffset, 0);
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Interpolates from a fixed start, so the turn takes exactly duration seconds; the
            // final assignment removes the overshoot of the last frame.
            conductor.rotation = Quaternion.Slerp(startRotation, targetRotation, elapsed / duration);
            yield return null;
        }
        conductor.rotation = targetRotation;
    }

    // Постоянный расчет положения/направления игрока в мире и разворот кондуктора к нему
    IEnumerator LookAtPlayer()
    {
        // Looked up by tag at the moment of turning, so the conductor faces wherever the player is
        // standing then.
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj == null)
        {
            Debug.LogError("[BusSequence] Ошибка: Не найден объект с тегом 'Player'! Проверьте тег у вашего игрока.");
            yield break;
        }

        Transform target = playerObj.transform;
        float elapsed = 0f;
        float duration = 0.8f; // Быстрый, но плавный поворот
        Quaternion startRotation = conductor.rotation;

        // Плавный поворот кондуктора в сторону текущей позиции игрока
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            Vector3 direction = (target.position - conductor.position).normalized;
            direction.y = 0; 
            
            if (direction != Vector3.zero)
            {
                Quaternion targetRotation = Quaternion.LookRotation(direction);
                // The target is recomputed each frame while the start stays fixed, so the turn
                // follows a moving player and still finishes in 0.8 s.
                conductor.rotation = Quaternion.Slerp(startRotation, targetRotation, elapsed / duration);
            }
            yield return null;
        }

        // Финальная корректировка угла по динамической позиции игрока после окончания интерполяции
        Vector3 finalDirection = (target.position - conductor.position).normalized;
        finalDirection.y = 0;
        if (finalDirection != Vector3.zero)
        {
            conductor.rotation = Quaternion.LookRotation(finalDirection);
        }

        Debug.Log("[BusSequence] Поворот к игроку успешно завершен.");
    }

    void PlayAnim(string animName)
    {
        if (conductorAnimator != null && !string.IsNullOrEmpty(animName))
        {
            // 0.2 s cross-fade between walk and idle states; names must match Animator state
            // names.
            conductorAnimator.CrossFade(animName, 0.2f);
        }
    }
}
