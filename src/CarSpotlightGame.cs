/*
 * Drives a car along a scripted intro route and then runs a headlight game: the player is caught
 * if lit while outside a safe zone. Update switches on a four-value state: the car drives to the
 * corner, then to the start point, where it starts MiniGameLoop. That loop repeats warning, lights
 * on, and lights off with driving allowed. During play the car creeps toward the end point but
 * halts within minDistanceToPlayer of the player. If the lights are on while SafeZone.IsPlayerSafe
 * is false, CatchPlayer stops the light loop and runs the dash that loads sceneToLoadOnCatch.
 * Start must run first because it creates both audio sources the other methods play through.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CarSpotlightGame : MonoBehaviour
{
    private enum CarState { DrivingToCorner, DrivingToStart, PlayingGame, CatchingPlayer }
    /// <summary>
    /// Starts as DrivingToCorner, the enum's first value, so the route begins there without any
    /// explicit assignment.
    /// </summary>
    private CarState currentState;

    [Header("Точки маршрута")]
    public Transform cornerPoint;
    public Transform startPoint;
    public Transform endPoint;

    [Header("Настройки Игрока и Движения")]
    public Transform player;
    public float introSpeed = 8f;    // Скорость при проезде по углу
    public float chaseSpeed = 3.5f;  // Медленная скорость при погоне
    public float turnSpeed = 90f;    // Градусов в секунду
    /// <summary>
    /// Planar distance below which the car waits during play, so it stops short of a player
    /// standing on its path.
    /// </summary>
    public float minDistanceToPlayer = 5f;

    [Header("Настройки Фар и Тайминги")]
    public GameObject[] headlightVisuals;
    public float lightOnDuration = 3f;
    public float lightOffDuration = 4f;

    public AudioClip warningClip;
    public AudioClip lightOnClip;
    public AudioClip lightOffClip;
    public AudioClip brakeClip;
    public AudioClip engineLoopClip;
    [Range(0f, 1f)] public float volume = 1f;

    /// <summary>
    /// True only while SetHeadlights(true) is in effect; Update reads it every frame to decide
    /// whether an unsafe player is caught.
    /// </summary>
    private bool areLightsOn;
    /// <summary>
    /// Set by MiniGameLoop: false through the warning and lights-on phases, true through the
    /// lights-off phase.
    /// </summary>
    private bool isAllowedToDrive;
    /// <summary>
    /// Lets StopCar pause the engine and play the brake sound once per stop, even though StopCar is
    /// called every frame while the car waits.
    /// </summary>
    private bool wasDriving;
    private AudioSource sfxSource;
    private AudioSource engineSource;

    [Header("Звуки")]
    public float warningDuration = 1.5f;
    [Tooltip("Сколько секунд игрок и машина смотрят друг на друга до рывка")]
    public float pauseBeforeDash = 1.2f;
    [Tooltip("Скорость рывка машины на игрока")]
    public float dashSpeed = 15f;
    [Tooltip("Дистанция до игрока, при которой произойдет удар и загрузка сцены")]
    public float catchDistance = 1.5f;
    [Header("Настройки сцены СМЕРТИ (Поимка)")]
    [Tooltip("Звук, когда машина замечает игрока (опционально)")]
    public AudioClip spottedSound;
    [Tooltip("Какую сцену грузить при проигрыше")]
    public string sceneToLoadOnCatch = "GameOverScene";

    void Start()
    {
        if (player == null)
        {
            GameObject p = GameObject.FindGameObjectWithTag("Player");
            if (p != null) player = p.transform;
        }
        areLightsOn = false;
        isAllowedToDrive = false;
        wasDriving = false;

        // The effects source has spatialBlend 0, so it is heard at the same level anywhere; the
        // engine source below is fully 3D and fades between 5 and 50 units.
        sfxSource = gameObject.AddComponent<AudioSource>();
        sfxSource.spatialBlend = 0f;
        sfxSource.volume = volume;

        engineSource = gameObject.AddComponent<AudioSource>();
        engineSource.spatialBlend = 1f;
        engineSource.minDistance = 5f;
        engineSource.maxDistance = 50f;
        engineSource.loop = true;

        if (engineLoopClip != null)
        {
            engineSource.clip = engineLoopClip;
        }

        SetHeadlights(false);
    }

    void Update()
    {
        switch (currentState)
        {
            case CarState.DrivingToCorner:
                // Быстро проезжаем, не зависая на углу
                DriveLikeACar(cornerPoint.position, introSpeed);
                // The 2-unit tolerance is measured on the XZ plane, so a height difference between
                // car and point cannot keep it from switching.
                if (IsCloseToTarget(transform.position, cornerPoint.position, 2.0f))
                {
                    currentState = CarState.DrivingToStart;
                }
                break;

            case CarState.DrivingToStart:
                DriveLikeACar(startPoint.position, introSpeed);
                if (IsCloseToTarget(transform.position, startPoint.position, 2.0f))
                {
                    StopCar();
                    currentState = CarState.PlayingGame;
                    // Started only on the frame the start point is reached; the state changes in
                    // the same step, so this branch never runs again.
                    StartCoroutine(MiniGameLoop());
                }
                break;

            case CarState.PlayingGame:
                // Едет только когда фары правда выключены И можно ехать (после паузы)
                if (isAllowedToDrive)
                {
                    DriveTowardsEnd_WithPlayerConstraint();
                }

                // Checked every frame whether or not the car is moving, so a stopped car still
                // catches the player while its lights are on.
                if (areLightsOn && !SafeZone.IsPlayerSafe)
                {
                    CatchPlayer();
                }
                break;
            
            case CarState.CatchingPlayer:
                // Логика огоньков и поворотов замораживается, запущена корутина синхронизации и выпада
                break;
        }
    }

    IEnumerator MiniGameLoop()
    {
        // One grace second after arriving before the first warning.
        yield return new WaitForSeconds(1.0f);

        // With default timings one cycle is 1.5 s warning, 3 s lights on and 4 s of driving with
        // lights off, 8.5 s in all; CatchPlayer ends it both by changing state and by
        // StopAllCoroutines.
        while (currentState == CarState.PlayingGame)
        {
            // Driving is switched off before the warning so the car is already still when the
            // lights come on.
            isAllowedToDrive = false;
            StopCar();

            if (warningClip != null) sfxSource.PlayOneShot(warningClip, volume);
            yield return new WaitForSeconds(warningDuration);

            SetHeadlights(true);
            yield return new WaitForSeconds(lightOnDuration);

            SetHeadlights(false);
            isAllowedToDrive = true;
            
            yield return new WaitForSeconds(lightOffDuration);
        }
    }

    void DriveTowardsEnd_WithPlayerConstraint()
    {
        // XZ distance, so height differences between car and player don't affect whether the car
        // waits.
        float distToPlayer = GetDistance2D(transform.position, player.position);

        if (distToPlayer > minDistanceToPlayer)
        {
            DriveLikeACar(endPoint.position, chaseSpeed);
        }
        else
        {
            StopCar();
        }
    }

    void DriveLikeACar(Vector3 target, float currentSpeed)
    {
        wasDriving = true;
        
        // Ограничиваем шаг времени для стабильных циклов остановки/движения
        float clampedDeltaTime = Mathf.Min(Time.deltaTime, 0.03f);

        // The target is flattened to the car's height so the direction and the signed angle stay
        // in the horizontal plane.
        target.y = transform.position.y;
        Vector3 directionToTarget = (target - transform.position).normalized;

        // Zero when the car already stands on the target; then no turn is applied.
        if (directionToTarget != Vector3.zero)
        {
            float angleToTarget = Vector3.SignedAngle(transform.forward, directionToTarget, Vector3.up);
            // The turn is capped by the clamped step: at 90 degrees per second and 0.03 s, at most
            // 2.7 degrees per frame, so the car arcs toward the target instead of snapping.
            float maxTurn = turnSpeed * clampedDeltaTime;
            float turnAmount = Mathf.Clamp(angleToTarget, -maxTurn, maxTurn);
            transform.Rotate(0, turnAmount, 0);
        }

        // Movement always follows the current forward, not the target line, so the car keeps
        // rolling while it turns; at 3.5 units/s and 0.03 s it advances 0.105 units.
        transform.position += transform.forward * currentSpeed * clampedDeltaTime;
        
        PlayEngineSound();
    }

    void StopCar()
    {
        if (wasDriving)
        {
            wasDriving = false;
            if (engineSource != null && engineSource.isPlaying)
            {
                engineSource.Pause();
            }
            
            if (brakeClip != null && sfxSource != null)
            {
                sfxSource.PlayOneShot(brakeClip, volume);
            }
        }
    }

    void PlayEngineSound()
    {
        // Starts the loop only when it isn't playing, so the per-frame call from DriveLikeACar
        // doesn't restart it; volume is reapplied from the inspector value on each start.
        if (engineSource != null && engineSource.clip != null && !engineSource.isPlaying)
        {
            engineSource.volume = volume;
            engineSource.Play();
        }
    }

    void SetHeadlights(bool state)
    {
        areLightsOn = state;
        // Null entries are skipped; the on or off click plays on every call, including the one in
        // Start.
        foreach (GameObject visual in headlightVisuals)
        {
            if (visual != null) { visual.SetActive(state); }
        }

        if (state)
        {
            if (lightOnClip != null && sfxSource != null) sfxSource.PlayOneShot(lightOnClip, volume);
        }
        else
        {
            if (lightOffClip != null && sfxSource != null) sfxSource.PlayOneShot(lightOffClip, volume);
        }
    }

    void CatchPlayer()
    {
        // Stops the per-frame calls from Update, which continue while the lights stay on, from
        // restarting the sequence.
        if (currentState == CarState.CatchingPlayer) return;
        currentState = CarState.CatchingPlayer;
        
        // Глушим корутину циклов фар, чтобы фары больше не щелкали
        StopAllCoroutines();
        
        StartCoroutine(CatchSequenceRoutine());
    }

    /// <summary>
    /// Runs with all other coroutines stopped: it stops the car, plays the spotted sound, turns the
    /// player's camera to the car, waits pauseBeforeDash, then dashes until within catchDistance on
    /// the XZ plane and loads the scene.
    /// </summary>
    IEnumerator CatchSequenceRoutine()
    {
        // Замораживаем машину
        StopCar();

        // Запускаем звук обнаружения
        if (spottedSound != null && sfxSource != null)
        {
            sfxSource.PlayOneShot(spottedSound, volume);
        }

        // Поворачиваем камеру игрока к машине
        if (player != null)
        {
            HorrorPlayerController hc = player.GetComponent<HorrorPlayerController>();
            if (hc != null)
            {
                // Камера поворачивается к машине за 0.25с
                hc.StartDialogueLookAt(transform, 0.25f);
            }
        }

        // Смотрим друг на друга паузу (игрок и машина)
        yield return new WaitForSeconds(pauseBeforeDash);

        // Рывок на игрока
        while (GetDistance2D(transform.position, player.position) > catchDistance)
        {
            // Машина разгоняется и летит на игрока; рывок идет по прямой, иначе с ограниченным
            // поворотом машина кружила бы вокруг игрока, стоящего рядом
            transform.LookAt(new Vector3(player.position.x, transform.position.y, player.position.z));
            // LookAt already faces the player, so the signed angle is near zero and the car moves
            // straight; at dashSpeed 15 and the 0.03 cap it covers up to 0.45 units per frame.
            DriveLikeACar(player.position, dashSpeed);
            yield return null;
        }

        // Врезались!
        SceneManager.LoadScene(sceneToLoadOnCatch);
    }

    bool IsCloseToTarget(Vector3 posA, Vector3 posB, float threshold)
    {
        return (GetDistance2D(posA, posB) < threshold);
    }

    /// <summary>
    /// Ignores Y: the points (0,0,0) and (3,10,4) are 5 apart.
    /// </summary>
    float GetDistance2D(Vector3 posA, Vector3 posB)
    {
        Vector2 vecA = new Vector2(posA.x, posA.z);
        Vector2 vecB = new Vector2(posB.x, posB.z);
        return Vector2.Distance(vecA, vecB);
    }
}
