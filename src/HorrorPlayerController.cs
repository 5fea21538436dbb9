/*
 * First-person controller that moves a CharacterController, aims the camera and turns an optional
 * 3D body model. Update always eases the FOV, then runs one of two paths. With control on, it runs
 * look, body turn, movement, crouch, camera bob, footsteps and animation choice in a fixed order,
 * and these steps share fields such as rotationX, moveDirection, isCrouching, isSprinting and
 * currentPlayerState. With control off, it only frees the cursor or runs limited look, then
 * applies gravity. StartDialogueLookAt saves the pose, disables control and turns toward a target,
 * and enabling control later plays SmoothLookBackRoutine, which restores that pose and then calls
 * SetControlState again with the saved value.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(AudioSource))]
public class HorrorPlayerController : MonoBehaviour
{
    /// <summary>
    /// Records which animation was last crossfaded; None differs from every target state, so
    /// setting it makes the next animation pass crossfade again.
    /// </summary>
    public enum PlayerState { None, Idle, Walk, Sprint, CrouchIdle, CrouchWalk, PhoneIdle, Interact }

    [Tooltip("Максимальный поворот по X")]
    public float limitedLookX = 25f;
    [Tooltip("Максимальный поворот по Y")]
    public float limitedLookY = 40f;
    [Tooltip("Скорость ограниченного обзора")]
    public float limitedLookSensitivity = 1.5f;
    [Header("Ограниченный обзор")]
    [Tooltip("Разрешить ограниченное вращение камерой когда управление выключено")]
    public bool allowLimitedLookWhenControlDisabled = false;

    [Header("Управление")]
    public bool canControl = true;
    /// <summary>
    /// Set by StartDialogueLookAt; cleared by SmoothLookBackRoutine or by SetControlState(true).
    /// </summary>
    public bool isInDialogue = false;

    // Ограниченный обзор (локальные переменные)
    private float limitedYaw = 0f;
    private float limitedPitch = 0f;
    /// <summary>
    /// Root rotation captured when control is disabled; HandleLimitedLook reapplies it every frame
    /// so the body cannot turn.
    /// </summary>
    private Quaternion limitedLookStartRotation;
    private Quaternion limitedCameraStartRotation;

    [Header("Диалог (Зум и Взгляд)")]
    [Tooltip("Насколько сильно камера приближается во время диалога")]
    public float dialogueFOV = 35f;
    [Tooltip("Поправка высоты взгляда (если камера смотрит в грудь вместо лица, увеличь это значение)")]
    public float dialogueLookHeightOffset = 0.2f;
    
    [Header("Скорость и Инерция")]
    public float walkSpeed = 3f;                
    public float sprintSpeed = 6f;              
    public float crouchSpeed = 1.5f;            
    /// <summary>
    /// SmoothDamp uses 1/value as its smooth time: 5 gives 0.2 s to speed up, and deceleration 8
    /// gives 0.125 s to stop when there is no input.
    /// </summary>
    public float acceleration = 5f;            
    public float deceleration = 8f; 
    public float gravity = 20f;

    [Header("Обзор мышью и Наклоны (Tilt & Sway)")]
    public float mouseSensitivity = 2f;         
    public float lookSmoothTime = 0.05f;
    /// <summary>
    /// Clamps rotationX in HandleMouseLook and the pitch chosen in SmoothLookAtRoutine.
    /// </summary>
    public float maxLookAngle = 80f;          
    
    /// <summary>
    /// Strafe tilt is degrees of camera roll per unit of horizontal input; sway is degrees per unit
    /// of raw mouse X, clamped to ±maxSwayAngle; tiltSpeed is the lerp rate.
    /// </summary>
    public float strafeTiltAmount = 2.5f;       
    public float mouseSwayAmount = 3f;          
    public float maxSwayAngle = 5f;
    public float tiltSpeed = 5f;

    [Tooltip("Максимальный угол, на который игрок может повернуть голову, прежде чем тело потянется за ней")]
    public float maxBodyTurnAngle = 45f;
    [Tooltip("Скорость, с которой тело догоняет камеру")]
    public float bodyTurnSpeed = 6f;            

    [Header("Поворот 3D Тела (Реализм)")]
    [Tooltip("Закинь сюда саму 3D-модель (корень скелета), чтобы она поворачивалась с запозданием")]
    public Transform playerBodyModel; 

    /// <summary>
    /// World yaw of playerBodyModel, kept apart from the root so the model can lag behind it; Start
    /// sets it only when a model is assigned.
    /// </summary>
    private float currentGlobalBodyRotationY;

    [Header("Динамический FOV (Эффект бега)")]
    public float normalFOV = 60f;               
    public float sprintFOV = 70f;               
    public float fovSpeed = 5f;                 

    [Header("Приседание (Стелс)")]
    public float crouchHeight = 1f;             
    public float standingHeight = 2f;
    /// <summary>
    /// Local camera Y targets; currentCameraHeight lerps between them and HandleBodyAnimations
    /// builds the camera position from it.
    /// </summary>
    public float cameraStandHeight = 1.6f;      
    public float cameraCrouchHeight = 0.8f;
    [Tooltip("Насколько сильно камера подается вперед при приседании (имитация наклона тела)")]
    public float cameraCrouchForwardOffset = 0.4f; 
    public float crouchTransitionSpeed = 8f;    

    [Header("Реалистичное тело (Headbob & Breathing)")]
    public float walkBobSpeed = 12f;
    public float walkBobAmount = 0.04f;
    public float sprintBobSpeed = 17f;          
    public float sprintBobAmount = 0.08f;       
    public float crouchBobSpeed = 7f;
    public float crouchBobAmount = 0.02f;
    public float idleBreathingSpeed = 2f;       
    public float idleBreathingAmount = 0.015f;  

    [Header("Звуки шагов")]
    public AudioClip[] walkFootsteps;
    public AudioClip[] sprintFootsteps;
    public AudioClip[] crouchFootsteps;
    public float walkStepInterval = 0.5f;
    public float sprintStepInterval = 0.3f;
    public float crouchStepInterval = 0.7f;
    [Range(0f, 1f)] public float walkVolume = 0.5f;
    [Range(0f, 1f)] public float sprintVolume = 0.8f;
    [Range(0f, 1f)] public float crouchVolume = 0.2f;

    [Header("Анимации 3D Тела")]
    public Animator playerAnimator;
    /// <summary>
    /// State names passed to CrossFadeInFixedTime on layer 0; an empty name still changes
    /// currentPlayerState but skips the crossfade.
    /// </summary>
    public string idleAnimName = "Idle";
    public string walkAnimName = "Walk";
    public string sprintAnimName = "Sprint";
    public string crouchIdleAnimName = "CrouchIdle";
    public string crouchWalkAnimName = "CrouchWalk";
    public float animCrossfadeTime = 0.2f;

    /// <summary>
    /// True for the whole of InteractRoutine; it freezes movement and blocks crouch, bob,
    /// footsteps, animation switching, body catch-up and a second trigger.
    /// </summary>
    private bool isInteracting = false;

    [Header("Анимация взаимодействия")]
    public string interactAnimName = "pick_up";
    public float defaultInteractDuration = 1.5f; // Запасное время, если событие не передает duration

    [Header("Телефон (3D Модель)")]
    public GameObject phoneInHandObject;
    public string phoneIdleAnimName = "phone_idle";

    [Header("Скрытие головы (для цельной модели)")]
    public Transform headBone = null;

    [Header("Ссылки")]
    public Camera playerCamera; 
    private CharacterController characterController;
    private AudioSource audioSource;

    // Внутренние переменные вращения и состояний
    private float rotationX = 0f;
    /// <summary>
    /// Smoothed mouse deltas; SmoothLookAtRoutine zeroes them so no leftover motion carries into
    /// later mouse look.
    /// </summary>
    private float currentMouseX = 0f;
    private float currentMouseY = 0f;
    private float mouseXVelocity = 0f;
    private float mouseYVelocity = 0f;
    private float currentTilt = 0f; 
    private bool isCrouching = false;
    private bool isSprinting = false;
    /// <summary>
    /// Phases of the bob and breathing sines; each resets to zero while the other runs, so each
    /// effect restarts from sin(0) = 0.
    /// </summary>
    private float headbobTimer = 0f;
    private float idleTimer = 0f;

    /// <summary>
    /// World-space velocity; x and z are rebuilt from input, while y carries vertical speed across
    /// frames for gravity.
    /// </summary>
    private Vector3 moveDirection = Vector3.zero;
    /// <summary>
    /// Smoothed planar speed in local axes (x strafe, y forward), in units per second.
    /// </summary>
    private Vector2 currentInputVector = Vector2.zero; 
    private Vector2 smoothInputVelocity = Vector2.zero;

    private float currentCameraHeight;
    private float currentCameraZ; 
    private float stepTimer = 0f;
    private PlayerState currentPlayerState = PlayerState.None;
    /// <summary>
    /// One handle shared by the look-at and look-back routines, so starting either one stops the
    /// other.
    /// </summary>
    private Coroutine lookCoroutine;

    // Приватные переменные для сохранения состояния перед диалогом
    private Quaternion preDialogueBodyRotation;
    private float preDialogueRotationX;
    private bool wasControlEnabledBeforeDialogue;

    /// <summary>
    /// The components are fetched before SetControlState runs so later handlers can use them; Start
    /// then sets camera, phone and body defaults.
    /// </summary>
    void Start()
    {
        characterController = GetComponent<CharacterController>();
        audioSource = GetComponent<AudioSource>();

        // Убеждаемся, что start state соответствует inspector-настройке
        SetControlState(canControl);

        if (playerCamera != null)
        {
            // The camera starts at standing height with no forward offset, and HandleCrouch lerps
            // from here.
            currentCameraHeight = cameraStandHeight;
            currentCameraZ = 0f;
            playerCamera.fieldOfView = normalFOV;
        }

        if (phoneInHandObject != null)
        {
            phoneInHandObject.SetActive(false);
        }

        // Инициализируем глобальное отслеживание вращения тела текущим поворотом
        if (playerBodyModel != null)
        {
            // Aligning the tracker with the root's yaw avoids the body snapping on the first
            // frame.
            currentGlobalBodyRotationY = transform.eulerAngles.y;
        }
    }

    void Update()
    {
        // This runs before the control branch, so the dialogue zoom still applies while control is
        // off.
        HandleDynamicFOV();

        // Если игрок в режиме управления — обрабатываем мышь, движение и анимации.
        // Если в диалоге — освобождаем курсор.
        // Иначе разрешаем только ограниченный обзор (если включён) и гравитацию.
        if (!canControl)
        {
            // ПРИОРИТЕТ: диалог блокирует обзор, ограниченный обзор разрешён только когда нет диалога
            if (isInDialogue)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else if (allowLimitedLookWhenControlDisabled)
            {
                HandleLimitedLook();
            }
            // Gravity still acts with control off, so the player does not hang in the air.
            ApplyGravityOnly();
            return;
        }

        // The order matters: yaw is applied before HandleBodyRotation compares angles, movement
        // uses the updated forward, crouch updates the camera height that bobbing reads, and
        // footsteps and animations read the velocity from this frame's Move.
        HandleMouseLook();
        HandleBodyRotation(); 
        HandleMovementAndInertia();
        HandleCrouch();
        HandleBodyAnimations();
        HandleFootsteps();
        Handle3DModelAnimations();
    }

    // Скрытие головы модели, чтобы она не мешала обзору от первого лица
    void LateUpdate()
    {
        if (headBone != null)
        {
            // LateUpdate runs after the Animator has updated, so this zero scale overrides
            // whatever the animation set this frame.
            headBone.localScale = Vector3.zero;
        }
    }

    // Публичный метод для запуска анимации (без параметров)
    public void TriggerInteractAnimation()
    {
        // Calls made while an interaction is running are ignored, not queued.
        if (!isInteracting)
        {
            Debug.Log("<color=green>Запущена анимация подбора!</color>");
            // Используем стандартную длительность без передачи параметра
            StartCoroutine(InteractRoutine(defaultInteractDuration));
        }
    }

    /// <summary>
    /// Enters the Interact state, zeroes planar motion, crossfades the interaction clip in 0.1 s,
    /// waits for duration in scaled time, then sets None.
    /// </summary>
    IEnumerator InteractRoutine(float duration)
    {
        isInteracting = true;
        currentPlayerState = PlayerState.Interact;

        // Полностью обнуляем все векторы скорости и направления при взаимодействии
        currentInputVector = Vector2.zero;
        smoothInputVelocity = Vector2.zero;
        moveDirection.x = 0f;
        moveDirection.z = 0f;

        if (playerAnimator != null && !string.IsNullOrEmpty(interactAnimName))
        {
            playerAnimator.CrossFadeInFixedTime(interactAnimName, 0.1f, 0);
        }
        else
        {
            Debug.LogWarning("Animator не назначен или имя анимации пустое!");
        }

        yield return new WaitForSeconds(duration);

        isInteracting = false;
        // None differs from every target, so Handle3DModelAnimations crossfades back to a movement
        // clip on the next pass.
        currentPlayerState = PlayerState.None;
    }

    /// <summary>
    /// Enabling control during a dialogue does not enable it at once: it plays a one-second
    /// look-back, which clears isInDialogue and calls this again with
    /// wasControlEnabledBeforeDialogue. So passing true can end with control off if it was off
    /// before the dialogue.
    /// </summary>
    public void SetControlState(bool state)
    {
        if (state && isInDialogue)
        {
            // Плавный возврат к исходному положению тела и головы
            if (lookCoroutine != null) StopCoroutine(lookCoroutine);
            lookCoroutine = StartCoroutine(SmoothLookBackRoutine(1f));
            return; 
        }

        canControl = state;

        if (state == true)
        {
            // Clears the dialogue flag on the direct enable path too.
            isInDialogue = false; 
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            
            if (phoneInHandObject != null)
            {
                phoneInHandObject.SetActive(false);
            }
            // Телефон убран: следующий проход анимаций снова выберет анимацию движения
            if (currentPlayerState == PlayerState.PhoneIdle) currentPlayerState = PlayerState.None;
            
            // Stops a running look routine so it stops writing the camera rotation.
            if (lookCoroutine != null) StopCoroutine(lookCoroutine);
        }
        else
        {
            // При отключении управления сохраняем текущее положение и включаем
            // локальный, разрешённый обзор: игрок может крутить голову в рамках
            // маленьких лимитов, но тело и позиция заморожены.
            limitedYaw = 0f;
            // The start rotations are captured so that limited look has a fixed frame to hold.
            limitedPitch = 0f;
            limitedLookStartRotation = transform.rotation;
            if (playerCamera != null)
            {
                limitedCameraStartRotation = playerCamera.transform.localRotation;
            }

            // При диалоге освобождаем курсор
            if (isInDialogue)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else if (allowLimitedLookWhenControlDisabled)
            {
                // Cursor stays locked and hidden while limited look is active.
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }

            // Only planar motion is zeroed; y is kept so ApplyGravityOnly carries on from the
            // current vertical speed.
            currentInputVector = Vector2.zero;
            smoothInputVelocity = Vector2.zero;
            moveDirection.x = 0f;
            moveDirection.z = 0f;
            isSprinting = false;

            if (phoneInHandObject != null && !isInDialogue)
            {
                phoneInHandObject.SetActive(true);
            }

            if (playerAnimator != null && !string.IsNullOrEmpty(phoneIdleAnimName) && !isInDialogue)
            {
                // PhoneIdle makes Handle3DModelAnimations leave this clip alone while the player
                // stands still.
                currentPlayerState = PlayerState.PhoneIdle;
                playerAnimator.CrossFadeInFixedTime(phoneIdleAnimName, animCrossfadeTime, 0);
            }
        }
    }

    /// <summary>
    /// Over duration seconds, slerps the root and the camera from their current pose back to the
    /// saved one, with eased timing, then hands control back.
    /// </summary>
    private IEnumerator SmoothLookBackRoutine(float duration)
    {
        float elapsed = 0f;
        
        Quaternion startCamRot = playerCamera.transform.localRotation;
        Quaternion startBodyRot = transform.rotation;
        
        Quaternion targetCamRot = Quaternion.Euler(preDialogueRotationX, 0f, 0f);
        Quaternion targetBodyRot = preDialogueBodyRotation;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // SmoothStep eases in and out: a quarter of the way through, t = 3·0.25² − 2·0.25³ ≈
            // 0.156, and halfway it is 0.5.
            float t = Mathf.SmoothStep(0f, 1f, elapsed / duration);

            transform.rotation = Quaternion.Slerp(startBodyRot, targetBodyRot, t);
            playerCamera.transform.localRotation = Quaternion.Slerp(startCamRot, targetCamRot, t);
            
            // Keeps rotationX in step with the camera; values above 180 fold into the negative
            // range, so 350 becomes −10, the signed form mouse look clamps.
            rotationX = Mathf.Lerp(startCamRot.eulerAngles.x, preDialogueRotationX, t);
            if (rotationX > 180f) rotationX -= 360f;

            if (playerBodyModel != null)
            {
                currentGlobalBodyRotationY = transform.eulerAngles.y;
                playerBodyModel.rotation = Quaternion.Euler(0f, currentGlobalBodyRotationY, 0f);
            }

            yield return null;
        }

        // Sets the exact target values once the loop ends.
        transform.rotation = targetBodyRot;
        playerCamera.transform.localRotation = targetCamRot;
        rotationX = preDialogueRotationX;

        // The flag must be cleared before the call below, or SetControlState(true) would start
        // another look-back.
        isInDialogue = false;
        SetControlState(wasControlEnabledBeforeDialogue);
    }

    /// <summary>
    /// Accumulates raw mouse input into clamped yaw and pitch, then sets them as absolute camera
    /// angles while reapplying the frozen root rotation; for example, yaw 39 plus 3 with
    /// limitedLookY 40 gives 40.
    /// </summary>
    private void HandleLimitedLook()
    {
        if (playerCamera == null) return;

        float mouseX = Input.GetAxisRaw("Mouse X") * limitedLookSensitivity;
        float mouseY = Input.GetAxisRaw("Mouse Y") * limitedLookSensitivity;

        limitedYaw += mouseX;
        limitedPitch -= mouseY; // Инвертированный Y для естественного обзора

        limitedYaw = Mathf.Clamp(limitedYaw, -limitedLookY, limitedLookY);
        limitedPitch = Mathf.Clamp(limitedPitch, -limitedLookX, limitedLookX);

        // Тело остаётся зафиксированным, повернута только камера
        transform.rotation = limitedLookStartRotation;
        // The angles are set outright with zero roll, which replaces any tilt left by mouse look.
        playerCamera.transform.localEulerAngles = new Vector3(limitedPitch, limitedYaw, 0f);
        
        // Если есть 3D модель тела, синхронизируем её без дополнительных смещений
        if (playerBodyModel != null)
        {
            // The body model is snapped to the frozen root yaw, so any lag it had is dropped.
            playerBodyModel.rotation = Quaternion.Euler(0f, limitedLookStartRotation.eulerAngles.y, 0f);
        }
    }

    /// <summary>
    /// Enters a dialogue and turns toward target; with a null target, the dialogue still starts but
    /// nothing turns.
    /// </summary>
    public void StartDialogueLookAt(Transform target, float duration = 1.0f)
    {
        // Snapshot is taken before SetControlState(false), which resets the look state and would
        // lose it; a second look-at in the same dialogue keeps the first snapshot.
        if (!isInDialogue)
        {
            wasControlEnabledBeforeDialogue = canControl;
            preDialogueBodyRotation = transform.rotation;
            preDialogueRotationX = rotationX;
        }

        // The flag is set before SetControlState(false) so that call frees the cursor and leaves
        // the phone hidden.
        isInDialogue = true;
        SetControlState(false);

        if (target != null && playerCamera != null)
        {
            if (lookCoroutine != null) StopCoroutine(lookCoroutine);
            lookCoroutine = StartCoroutine(SmoothLookAtRoutine(target, duration));
        }
    }

    /// <summary>
    /// Computes the aim once at the start, giving yaw to the root and pitch to the camera, then
    /// eases both there over duration; if the target moves afterward, the aim does not follow.
    /// </summary>
    private IEnumerator SmoothLookAtRoutine(Transform target, float duration)
    {
        float elapsed = 0f;
        
        Quaternion startCamRot = playerCamera.transform.localRotation;
        Quaternion startBodyRot = transform.rotation;

        Vector3 targetPosition = target.position + new Vector3(0, dialogueLookHeightOffset, 0);
        Vector3 dirToTarget = targetPosition - playerCamera.transform.position;
        
        // A zero direction has no look rotation, so the routine exits and leaves the pose
        // unchanged.
        if (dirToTarget == Vector3.zero) yield break;

        Quaternion lookRot = Quaternion.LookRotation(dirToTarget);
        
        Quaternion targetBodyRot = Quaternion.Euler(0f, lookRot.eulerAngles.y, 0f);
        float targetPitch = lookRot.eulerAngles.x;
        // Looking 20° up gives eulerAngles.x 340, which becomes −20 before being clamped to
        // ±maxLookAngle.
        if (targetPitch > 180f) targetPitch -= 360f;
        targetPitch = Mathf.Clamp(targetPitch, -maxLookAngle, maxLookAngle);
        
        Quaternion targetCamRot = Quaternion.Euler(targetPitch, 0f, 0f);

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.SmoothStep(0f, 1f, elapsed / duration); 

            transform.rotation = Quaternion.Slerp(startBodyRot, targetBodyRot, t);
            playerCamera.transform.localRotation = Quaternion.Slerp(startCamRot, targetCamRot, t);
            
            // These are written every frame so that when mouse look resumes, it starts from the
            // target pitch with no smoothed motion or roll left over.
            rotationX = targetPitch;
            currentMouseX = 0; 
            currentMouseY = 0;
            currentTilt = 0;

            if (playerBodyModel != null)
            {
                currentGlobalBodyRotationY = transform.eulerAngles.y;
                playerBodyModel.rotation = Quaternion.Euler(0f, currentGlobalBodyRotationY, 0f);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Moves the controller vertically only, using the same gravity rules as normal movement.
    /// </summary>
    private void ApplyGravityOnly()
    {
        if (characterController == null || !characterController.enabled) return;

        if (!characterController.isGrounded)
        {
            moveDirection.y -= gravity * Time.deltaTime;
        }
        else if (moveDirection.y < 0)
        {
            // A small steady downward speed keeps the controller pressed into the ground, so it
            // keeps registering contact.
            moveDirection.y = -2f;
        }
        characterController.Move(new Vector3(0, moveDirection.y, 0) * Time.deltaTime);
    }

    /// <summary>
    /// Smoothed mouse Y drives the camera pitch (upward input lowers rotationX), and smoothed mouse
    /// X turns the root. Roll combines strafe input with raw, unsmoothed mouse X.
    /// </summary>
    private void HandleMouseLook()
    {
        if (playerCamera == null) return;

        float mouseX = Input.GetAxisRaw("Mouse X");
        float mouseY = Input.GetAxisRaw("Mouse Y");

        float targetMouseX = mouseX * mouseSensitivity;
        float targetMouseY = mouseY * mouseSensitivity;
        
        currentMouseX = Mathf.SmoothDamp(currentMouseX, targetMouseX, ref mouseXVelocity, lookSmoothTime);
        currentMouseY = Mathf.SmoothDamp(currentMouseY, targetMouseY, ref mouseYVelocity, lookSmoothTime);

        rotationX -= currentMouseY;
        rotationX = Mathf.Clamp(rotationX, -maxLookAngle, maxLookAngle);

        // Full right strafe with the default 2.5 gives −2.5° of roll.
        float strafeTilt = -Input.GetAxis("Horizontal") * strafeTiltAmount;
        // Raw mouse X of 2 gives −6, which is clamped to −5 with the default maxSwayAngle.
        float mouseSway = -mouseX * mouseSwayAmount; 
        mouseSway = Mathf.Clamp(mouseSway, -maxSwayAngle, maxSwayAngle);

        float totalTiltTarget = strafeTilt + mouseSway;
        
        currentTilt = Mathf.Lerp(currentTilt, totalTiltTarget, Time.deltaTime * tiltSpeed);

        playerCamera.transform.localRotation = Quaternion.Euler(rotationX, 0f, currentTilt);
        // Yaw goes onto the root, so the movement direction and the body tracking follow it.
        transform.rotation *= Quaternion.Euler(0, currentMouseX, 0);
    }

    /// <summary>
    /// Makes the body model lag the root's yaw. While moving, it catches up at a rate of
    /// deltaTime·bodyTurnSpeed·1.5; while still, it is only dragged along at the edge. Example:
    /// body 0, camera 60, max 45 gives a difference of 60, so the body goes to 15.
    /// </summary>
    private void HandleBodyRotation()
    {
        if (playerBodyModel == null) return;

        // Horizontal speed taken from the velocity of the controller's last Move.
        float currentSpeed = new Vector3(characterController.velocity.x, 0f, characterController.velocity.z).magnitude;
        float cameraYRotation = transform.eulerAngles.y;

        float angleDifference = Mathf.DeltaAngle(currentGlobalBodyRotationY, cameraYRotation);

        // При движении (и вне взаимодействия) тело плавно догоняет камеру, иначе поворот ограничен углом головы
        if (currentSpeed > 0.1f && !isInteracting)
        {
            currentGlobalBodyRotationY = Mathf.LerpAngle(currentGlobalBodyRotationY, cameraYRotation, Time.deltaTime * bodyTurnSpeed * 1.5f);
        }
        else if (angleDifference > maxBodyTurnAngle)
        {
            currentGlobalBodyRotationY = cameraYRotation - maxBodyTurnAngle;
        }
        else if (angleDifference < -maxBodyTurnAngle)
        {
            currentGlobalBodyRotationY = cameraYRotation + maxBodyTurnAngle;
        }

        playerBodyModel.rotation = Quaternion.Euler(0f, currentGlobalBodyRotationY, 0f);
    }
    /// <summary>
    /// Builds planar velocity from smoothed input relative to the root and adds gravity;
    /// interaction freezes planar motion.
    /// </summary>
    private void HandleMovementAndInertia()
    {
        if (characterController == null || !characterController.enabled) return;

        // ПОЛНАЯ ЗАМОРОЗКА ДВИЖЕНИЯ во время анимации подбора и взаимодействия
        if (isInteracting)
        {
            currentInputVector = Vector2.zero;
            smoothInputVelocity = Vector2.zero;
            moveDirection.x = 0f;
            moveDirection.z = 0f;
            
            if (!characterController.isGrounded)
            {
                moveDirection.y -= gravity * Time.deltaTime;
            }
            else if (moveDirection.y < 0)
            {
                moveDirection.y = -2f;
            }
            
            characterController.Move(moveDirection * Time.deltaTime);
            return;
        }

        // Sprinting needs Shift plus forward input, and crouching overrides it.
        bool isPressingSprint = Input.GetKey(KeyCode.LeftShift) && Input.GetAxis("Vertical") > 0f;
        isSprinting = isPressingSprint && !isCrouching;

        float currentMaxSpeed = isCrouching ? crouchSpeed : (isSprinting ? sprintSpeed : walkSpeed);

        float inputX = Input.GetAxisRaw("Horizontal");
        float inputZ = Input.GetAxisRaw("Vertical");
        // Normalizing keeps diagonal input from being faster: (1,1) becomes (0.707, 0.707), which
        // times 3 has magnitude 3.
        Vector2 targetInputVector = new Vector2(inputX, inputZ).normalized * currentMaxSpeed;

        float activeAcceleration = targetInputVector.magnitude > 0 ? acceleration : deceleration;
        currentInputVector = Vector2.SmoothDamp(currentInputVector, targetInputVector, ref smoothInputVelocity, (1f / activeAcceleration));

        // Planar velocity is rebuilt only when grounded, so in the air the last horizontal
        // momentum carries on.
        if (characterController.isGrounded)
        {
            Vector3 forwardDir = transform.TransformDirection(Vector3.forward);
            Vector3 rightDir = transform.TransformDirection(Vector3.right);

            // Vertical speed is kept across the rebuild so gravity can accumulate.
            float verticalVelocity = moveDirection.y; 
            moveDirection = (forwardDir * currentInputVector.y) + (rightDir * currentInputVector.x);
            moveDirection.y = verticalVelocity; 
        }

        if (!characterController.isGrounded)
        {
            moveDirection.y -= gravity * Time.deltaTime;
        }
        else if (moveDirection.y < 0f)
        {
            moveDirection.y = -2f;
        }

        characterController.Move(moveDirection * Time.deltaTime);
    }

    /// <summary>
    /// Toggles crouch on LeftControl or C, then eases capsule height, camera height and camera
    /// forward offset toward the targets for the current stance.
    /// </summary>
    private void HandleCrouch()
    {
        // Блокируем приседание во время анимации подбора
        if (isInteracting) return;

        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.C))
        {
            isCrouching = !isCrouching;
        }

        float targetHeight = isCrouching ? crouchHeight : standingHeight;
        // Lerp at deltaTime·8 approaches the target exponentially; at 60 fps each frame closes
        // about 13% of the remaining gap.
        characterController.height = Mathf.Lerp(characterController.height, targetHeight, Time.deltaTime * crouchTransitionSpeed);
        // Centering at half the height keeps the capsule's bottom at the object's pivot as it
        // shrinks.
        characterController.center = new Vector3(0f, characterController.height / 2f, 0f);

        float targetCamHeight = isCrouching ? cameraCrouchHeight : cameraStandHeight;
        currentCameraHeight = Mathf.Lerp(currentCameraHeight, targetCamHeight, Time.deltaTime * crouchTransitionSpeed);

        float targetCamZ = isCrouching ? cameraCrouchForwardOffset : 0f;
        currentCameraZ = Mathf.Lerp(currentCameraZ, targetCamZ, Time.deltaTime * crouchTransitionSpeed);
    }

    private void HandleDynamicFOV()
    {
        if (playerCamera == null) return;

        float targetFOV = normalFOV;

        // The dialogue zoom overrides the sprint FOV.
        if (isInDialogue)
        {
            targetFOV = dialogueFOV;
        }
        else
        {
            if (isSprinting) targetFOV = sprintFOV; 
        }

        playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, targetFOV, Time.deltaTime * fovSpeed);
    }

    /// <summary>
    /// Sets the camera's local position from the stance height and forward offset plus a wave: a
    /// step bob while grounded and moving, breathing otherwise.
    /// </summary>
    private void HandleBodyAnimations()
    {
        if (playerCamera == null) return;
        float currentSpeed = new Vector3(characterController.velocity.x, 0f, characterController.velocity.z).magnitude;
        Vector3 bobbingCenterOffset = playerCamera.transform.localPosition;

        if (currentSpeed > 0.1f && characterController.isGrounded && !isInteracting)
        {
            float currentBobSpeed = isCrouching ? crouchBobSpeed : (isSprinting ? sprintBobSpeed : walkBobSpeed);
            float currentBobAmount = isCrouching ? crouchBobAmount : (isSprinting ? sprintBobAmount : walkBobAmount);

            headbobTimer += Time.deltaTime * currentBobSpeed;
            float waveY = Mathf.Sin(headbobTimer) * currentBobAmount;
            // X runs at half the frequency of Y, so the camera sways side to side once for every
            // two vertical bobs.
            float waveX = Mathf.Cos(headbobTimer / 2f) * currentBobAmount * 0.5f; 

            bobbingCenterOffset = new Vector3(waveX, currentCameraHeight + waveY, currentCameraZ);
            idleTimer = 0f; 
        }
        else
        {
            headbobTimer = 0; 
            idleTimer += Time.deltaTime * idleBreathingSpeed;
            float breathingOffset = Mathf.Sin(idleTimer) * idleBreathingAmount;
            bobbingCenterOffset = new Vector3(0, currentCameraHeight + breathingOffset, currentCameraZ);
        }

        // The final lerp at rate 10 smooths the switch between bobbing and breathing.
        playerCamera.transform.localPosition = Vector3.Lerp(playerCamera.transform.localPosition, bobbingCenterOffset, Time.deltaTime * 10f);
    }

    /// <summary>
    /// stepTimer grows only while moving and is not reset on stopping, so a resumed walk continues
    /// from the partial interval; walking at 0.5 s gives two steps per second.
    /// </summary>
    private void HandleFootsteps()
    {
        float currentSpeed = new Vector3(characterController.velocity.x, 0f, characterController.velocity.z).magnitude;

        if (currentSpeed > 0.1f && characterController.isGrounded && !isInteracting)
        {
            stepTimer += Time.deltaTime;
            float currentInterval = isCrouching ? crouchStepInterval : (isSprinting ? sprintStepInterval : walkStepInterval);

            if (stepTimer >= currentInterval)
            {
                stepTimer = 0f;
                // The clip and volume follow the same crouch, then sprint, then walk priority as
                // the interval.
                AudioClip stepClip = isCrouching ? crouchFootsteps[Random.Range(0, crouchFootsteps.Length)] :
                                     (isSprinting ? sprintFootsteps[Random.Range(0, sprintFootsteps.Length)] : 
                                     walkFootsteps[Random.Range(0, walkFootsteps.Length)]);

                float volume = isCrouching ? crouchVolume : (isSprinting ? sprintVolume : walkVolume);
                audioSource.PlayOneShot(stepClip, volume);
            }
        }
    }

    /// <summary>
    /// Picks a target state from crouch, speed and sprint, and crossfades only when it differs from
    /// currentPlayerState, so the same clip is not restarted every frame.
    /// </summary>
    private void Handle3DModelAnimations()
    {
        if (playerAnimator == null) return;
        
        // Во время взаимодействия анимации движения не переключаются
        if (isInteracting)
        {
            return;
        }

        float currentSpeed = new Vector3(characterController.velocity.x, 0f, characterController.velocity.z).magnitude;
        // Телефон в руке держится, пока игрок стоит; анимация сменится, когда он пойдёт
        if (currentPlayerState == PlayerState.PhoneIdle && currentSpeed <= 0.1f) return;
        PlayerState targetState = currentPlayerState;
        // If the chosen name is empty, the state still updates but no crossfade happens.
        string targetAnimName = "";

        if (isCrouching)
        {
            if (currentSpeed > 0.1f)
            {
                targetState = PlayerState.CrouchWalk;
                targetAnimName = crouchWalkAnimName;
            }
            else
            {
                targetState = PlayerState.CrouchIdle;
                targetAnimName = crouchIdleAnimName;
            }
        }
        else
        {
            if (currentSpeed > 0.1f)
            {
                if (isSprinting)
                {
                    targetState = PlayerState.Sprint;
                    targetAnimName = sprintAnimName;
                }
                else
                {
                    targetState = PlayerState.Walk;
                    targetAnimName = walkAnimName;
                }
            }
            else
            {
                targetState = PlayerState.Idle;
                targetAnimName = idleAnimName;
            }
        }

        if (targetState != currentPlayerState)
        {
            currentPlayerState = targetState;
            if (!string.IsNullOrEmpty(targetAnimName))
            {
                playerAnimator.CrossFadeInFixedTime(targetAnimName, animCrossfadeTime, 0);
            }
        }
    }

    /// <summary>
    /// Shows or hides the phone whatever the control state; hiding sets None so the next pass picks
    /// a movement clip.
    /// </summary>
    public void ShowPhone(bool show)
    {
        if (phoneInHandObject != null)
        {
            phoneInHandObject.SetActive(show);
        }

        if (show == true)
        {
            currentPlayerState = PlayerState.PhoneIdle;
            if (playerAnimator != null && !string.IsNullOrEmpty(phoneIdleAnimName))
            {
                playerAnimator.CrossFadeInFixedTime(phoneIdleAnimName, animCrossfadeTime, 0);
            }
        }
        else
        {
            currentPlayerState = PlayerState.None;
        }
    }

    public bool IsInDialogue()
    {
        return isInDialogue;
    }

    public PlayerState GetCurrentState() => currentPlayerState;
}
