/*
 * Runs a timing lock-pick game: StartMinigame resets state, pops the panel open and places a
 * target angle, then Update turns the indicator every frame and, once clicking is allowed,
 * CheckHit compares the indicator angle with the target. Each hit reverses and speeds up the turn
 * and places a new target until requiredHits is reached, while a miss ends the game at once. Both
 * outcomes go through CloseMinigameDelay, which shrinks the panel, gives control back, clears
 * isPlaying and only then raises the win or lose event. canClick is shared by EnableClickDelay and
 * CheckHit so one held press cannot score twice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class LockpickMinigame : MonoBehaviour
{
    [Header("UI Элементы")]
    public GameObject minigamePanel;
    /// <summary>
    /// Its rotation is rebuilt each frame from currentIndicatorAngle plus indicatorVisualOffset;
    /// the offset changes only the drawing, never the angle used in hit checks.
    /// </summary>
    public RectTransform indicatorLine;   // Твой красный треугольник (угол)
    /// <summary>
    /// Its z rotation is set straight to currentTargetAngle, with no visual offset added.
    /// </summary>
    public RectTransform visualTargetZone; // Полный круг цели
    [Tooltip("Сдвиг угла отмычки (если она нарисована горизонтально, а треугольник вертикально). Попробуй поставить 90, -90 или 180.")]
    public float indicatorVisualOffset = 180f; 

    [Header("Настройки сложности")]
    public float rotationSpeed = 150f;         // Начальная скорость
    [Tooltip("На сколько умножается скорость при каждом успешном попадании (например, 1.3 = +30% к скорости)")]
    public float speedMultiplierPerHit = 1.3f; // Прирост сложности
    public int requiredHits = 3;               // Сколько попаданий для победы
    [Tooltip("Общая ширина зоны попадания в градусах (например, 15 означает разброс -7.5 и +7.5 от центра)")]
    public float hitTolerance = 15f;           // Полная ширина зоны, а не только половина

    [Header("Звуки")]
    public AudioClip hitSound;
    public AudioClip failSound;
    public AudioClip unlockSound;
    private AudioSource audioSource;

    [Header("События")]
    public UnityEvent onMinigameWin;
    public UnityEvent onMinigameLose;

    // Состояние
    private bool isPlaying = false;
    /// <summary>
    /// Gates input apart from isPlaying: false right after a start, after each hit until
    /// EnableClickDelay ends, and through the whole close.
    /// </summary>
    private bool canClick = false;
    private int currentHits = 0;
    private float currentTargetAngle = 0f;     // Угол цели
    /// <summary>
    /// Signed speed whose sign flips on every hit, so the indicator alternates direction and grows
    /// faster: 150, then -195, then 253.5 with a 1.3 multiplier.
    /// </summary>
    private float currentRotationSpeed;

    /// <summary>
    /// Looked up once in Start; when found, its controls are off for the game and back on when the
    /// game closes.
    /// </summary>
    private HorrorPlayerController playerController;

    // Визуальные эффекты
    private Vector3 originalPanelScale = Vector3.one;
    /// <summary>
    /// Recorded in Start so the shake can always put the panel back at its resting spot.
    /// </summary>
    private Vector3 originalPanelLocalPosition;
    private RectTransform panelRectTransform;
    
    // Текущее угловое положение отмычки
    private float currentIndicatorAngle = 0f;

    /// <summary>
    /// Adds its own AudioSource rather than needing one on the object, and records the panel's
    /// scale and position before hiding it, so the first StartMinigame pops it from a known rest
    /// state.
    /// </summary>
    void Start()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        playerController = FindObjectOfType<HorrorPlayerController>();

        if (minigamePanel != null)
        {
            originalPanelScale = minigamePanel.transform.localScale;
            panelRectTransform = minigamePanel.GetComponent<RectTransform>();
            if (panelRectTransform != null)
            {
                originalPanelLocalPosition = panelRectTransform.localPosition;
            }
            minigamePanel.SetActive(false);
        }
    }

    void Update()
    {
        if (!isPlaying) return;

        // Движение отмычки: просто увеличиваем или уменьшаем угол
        // Без синусов, с чистым угловым добавлением
        if (indicatorLine != null)
        {
            // Subtracting means a positive speed lowers the angle each frame; after an odd number
            // of hits the speed is negative and the angle rises instead.
            currentIndicatorAngle -= currentRotationSpeed * Time.deltaTime;
            
            // Держим угол в диапазоне 0-360
            currentIndicatorAngle = ((currentIndicatorAngle % 360f) + 360f) % 360f;
            
            // The offset is added only here, so the stored angle stays directly comparable with
            // currentTargetAngle.
            indicatorLine.localRotation = Quaternion.Euler(0f, 0f, currentIndicatorAngle + indicatorVisualOffset);
        }

        // Клик (мышь, пробел или E)
        if (canClick)
        {
            // Down events fire once per press, so holding a key never repeats a click.
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.E))
            {
                CheckHit();
            }
        }
    }

    // ==========================================
    // 1. ЗАПУСК
    // ==========================================
    public void StartMinigame()
    {
        // Repeat calls are ignored while a game runs, including during the close delay, since
        // isPlaying is cleared only at its end.
        if (isPlaying) return;

        // Сброс состояний
        currentHits = 0;
        // Restores the positive base speed, so every run starts turning the same way even if the
        // last run ended reversed.
        currentRotationSpeed = rotationSpeed;
        currentIndicatorAngle = 0f;

        if (indicatorLine != null)
        {
            indicatorLine.gameObject.SetActive(true);
            // Matches the reset angle of 0 before the first Update moves it.
            indicatorLine.localRotation = Quaternion.Euler(0f, 0f, indicatorVisualOffset);
        }
        
        if (visualTargetZone != null)
        {
            visualTargetZone.gameObject.SetActive(true);
        }

        // UI Popup эффект
        if (minigamePanel != null)
        {
            minigamePanel.SetActive(true);
            // Grows from zero to originalPanelScale over 0.25 s; that scale comes from Start, so
            // Start must have run first.
            StartCoroutine(ScalePanelRoutine(Vector3.zero, originalPanelScale, 0.25f));
        }

        isPlaying = true;
        canClick = false; // Запрещаем клик в первые мгновения

        // Clears the UI selection before the game starts reading keyboard input.
        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
        if (playerController != null)
        {
            // The cursor is locked and hidden only when a player controller exists; the close path
            // calls SetControlState(true) but does not change the cursor itself.
            playerController.SetControlState(false);
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        // Генерируем первую цель
        GenerateNextTarget(isFirstTarget: true);

        // Небольшая задержка перед разрешением клика, чтобы игрок не сразу кликнул из-за клика по кнопке взлома
        StartCoroutine(EnableClickDelay());
    }

    /// <summary>
    /// Waits until mouse button 0, Space and E are all released, then 0.2 s more, so the press that
    /// opened the game or scored the previous hit cannot count again.
    /// </summary>
    IEnumerator EnableClickDelay()
    {
        // Ждем, пока игрок отпустит кнопки, которыми мог открыть панель
        yield return new WaitUntil(() => 
            !Input.GetMouseButton(0) && 
            !Input.GetKey(KeyCode.Space) && 
            !Input.GetKey(KeyCode.E)
        );

        // Небольшая дополнительная задержка
        yield return new WaitForSeconds(0.2f);
        canClick = true;
    }

    // ==========================================
    // 2. ГЕНЕРАЦИЯ СЛУЧАЙНОЙ ЦЕЛИ (БЕЗ ЗАКОНА)
    // ==========================================
    void GenerateNextTarget(bool isFirstTarget = false)
    {
        // Первую цель ставим подальше от наличника для комфорта, остальные — вообще как угодно
        if (isFirstTarget)
        {
            // The 45–315 range keeps the first target at least 45° from the start angle 0 on
            // either side, giving the player time to react.
            currentTargetAngle = Random.Range(45f, 315f);
        }
        else
        {
            // Совершенно случайный угол от 0 до 360
            currentTargetAngle = Random.Range(0f, 360f);
        }

        // Отрисовка круговой зоны (полный круг)
        if (visualTargetZone != null)
        {
            // Uses the same angle that CheckHit compares, with no offset.
            visualTargetZone.localEulerAngles = new Vector3(0f, 0f, currentTargetAngle);
        }
    }

    // ==========================================
    // 3. ПРОВЕРКА КЛИКА
    // ==========================================
    void CheckHit()
    {
        // With no indicator there is no angle to test, so the click neither wins nor loses.
        if (indicatorLine == null) return;

        // Берем текущий угол отмычки
        float diff = Mathf.Abs(Mathf.DeltaAngle(currentIndicatorAngle, currentTargetAngle));
        
        // DeltaAngle returns the signed shortest difference in -180..180, so wrap-around is
        // handled: indicator 355° against target 5° gives 10°, not 350°.
        Debug.Log($"<color=white>[ВЗЛОМ] Клик! Угол отмычки: {currentIndicatorAngle:F1}°, Угол цели: {currentTargetAngle:F1}°, Разница: {diff:F1}° (Допуск: {hitTolerance / 2f}°)</color>");

        // Теперь проверяем ПОЛНУЮ ширину зоны (hitTolerance / 2f = половина по одну сторону)
        if (diff <= hitTolerance / 2f)
        {
            // --- УСПЕХ ---
            if (hitSound != null && audioSource != null) audioSource.PlayOneShot(hitSound);
            // With requiredHits 3, the third success reaches WinMinigame before any speed change
            // or new target.
            currentHits++;

            // Using >= means a requiredHits of 0 or less still wins on the first hit.
            if (currentHits >= requiredHits)
            {
                // The return skips the punch, speed change and new target, since the game is
                // closing.
                WinMinigame();
                return;
            }

            // Эффект вдавливания окна при удачном щелчке
            StartCoroutine(PunchScaleRoutine(0.15f, 0.15f));

            // Усложняем игру
            currentRotationSpeed = -currentRotationSpeed * speedMultiplierPerHit; 
            
            // Обязательно блокируем клик, пока генерируется новая цель и игрок не отпустит клавишу!
            canClick = false;
            
            // Генерируем новую цель полностью случайно, без ограничений закона
            GenerateNextTarget(isFirstTarget: false);
            
            // Ждем, пока игрок отпустит клавишу от прошлого успешного клика
            StartCoroutine(EnableClickDelay());

        }
        else
        {
            // --- ПРОМАХ ---
            if (failSound != null && audioSource != null) audioSource.PlayOneShot(failSound);
            // The 0.25 s shake fits inside the 0.8 s close that LoseMinigame starts alongside it.
            StartCoroutine(ShakePanelRoutine(0.25f, 12f));
            
            LoseMinigame();
        }
    }

    // ==========================================
    // 4. ИСХОДЫ И ЗАКРЫТИЕ
    // ==========================================
    void WinMinigame()
    {
        // Zero speed freezes the indicator; isPlaying stays true until the close ends, so Update
        // keeps running but nothing moves and no click is read.
        canClick = false;
        currentRotationSpeed = 0f;

        // Hides indicator and target so only the panel stays during the unlock sound and shrink.
        if (indicatorLine != null) indicatorLine.gameObject.SetActive(false);
        if (visualTargetZone != null) visualTargetZone.gameObject.SetActive(false);

        if (unlockSound != null && audioSource != null) audioSource.PlayOneShot(unlockSound);

        StartCoroutine(CloseMinigameDelay(0.8f, isWin: true));
    }

    /// <summary>
    /// Unlike a win, the indicator and target stay visible, frozen where the miss happened.
    /// </summary>
    void LoseMinigame()
    {
        canClick = false;
        currentRotationSpeed = 0f;

        StartCoroutine(CloseMinigameDelay(0.8f, isWin: false));
    }

    /// <summary>
    /// Waits delay - 0.25 s and then runs the 0.25 s shrink, so the whole close lasts delay
    /// seconds: 0.8 gives a 0.55 s pause plus the shrink.
    /// </summary>
    IEnumerator CloseMinigameDelay(float delay, bool isWin)
    {
        yield return new WaitForSeconds(delay - 0.25f);
        yield return StartCoroutine(ScalePanelRoutine(originalPanelScale, Vector3.zero, 0.25f));

        if (minigamePanel != null) minigamePanel.SetActive(false);

        // ИГРОК СНОВА ПОЛУЧАЕТ КОНТРОЛЬ
        if (playerController != null) playerController.SetControlState(true);

        // Cleared before the events fire, so a handler may call StartMinigame again.
        isPlaying = false;

        if (isWin)
        {
            onMinigameWin?.Invoke();
        }
        else
        {
            onMinigameLose?.Invoke();
        }
    }

    // ==========================================
    // 5. АНИМАЦИИ ИНТЕРФЕЙСА
    // ==========================================
    IEnumerator ScalePanelRoutine(Vector3 startScale, Vector3 endScale, float duration)
    {
        // SmoothStep eases t at both ends and clamps it, and elapsed can overshoot duration, so
        // the last line sets the exact end scale.
        if (minigamePanel == null) yield break;

        float elapsed = 0f;
        minigamePanel.transform.localScale = startScale;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;
            minigamePanel.transform.localScale = Vector3.Lerp(startScale, endScale, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
        minigamePanel.transform.localScale = endScale;
    }

    /// <summary>
    /// Sin over 0..π rises and falls once, so the panel swells to (1 + punchAmount) times its scale
    /// at mid-time: 0.15 gives 115% at 0.075 s, then it returns to the recorded scale.
    /// </summary>
    IEnumerator PunchScaleRoutine(float punchAmount, float duration)
    {
        if (minigamePanel == null) yield break;

        float elapsed = 0f;
        Vector3 baseScale = originalPanelScale;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float punchProgress = Mathf.Sin((elapsed / duration) * Mathf.PI) * punchAmount;
            minigamePanel.transform.localScale = baseScale + (baseScale * punchProgress);
            yield return null;
        }
        minigamePanel.transform.localScale = baseScale;
    }

    /// <summary>
    /// Random offsets of up to magnitude units per axis are scaled by a damping that falls linearly
    /// to zero; with 12, a frame at half the duration moves at most 6 units, and the panel is put
    /// back at its recorded position afterwards.
    /// </summary>
    IEnumerator ShakePanelRoutine(float duration, float magnitude)
    {
        if (panelRectTransform == null) yield break;

        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float offsetX = Random.Range(-1f, 1f) * magnitude;
            float offsetY = Random.Range(-1f, 1f) * magnitude;

            float damping = 1f - (elapsed / duration);
            offsetX *= damping;
            offsetY *= damping;

            panelRectTransform.localPosition = new Vector3(originalPanelLocalPosition.x + offsetX, originalPanelLocalPosition.y + offsetY, originalPanelLocalPosition.z);
            yield return null;
        }
        panelRectTransform.localPosition = originalPanelLocalPosition;
    }
}
