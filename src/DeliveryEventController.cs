/*
 * Runs a scripted encounter in which an NPC walks a waypoint route toward the player while the
 * player decides whether to stay, run back or slip away. StartDeliveryEvent starts EventRoutine
 * once. The routine turns the camera to the NPC, moves it along the waypoints and then toward the
 * player, and polls CheckPlayerChoice each frame. Staying leads to the NPC's dialogue. Running
 * back brings in the blocker car and makes the NPC chase and strike through HitSequenceRoutine.
 * The yard zone loads sceneAfterEscape. playerChoice is the state these steps share, and it
 * changes from 0 at most once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class DeliveryEventController : MonoBehaviour
{
    [Header("Ссылки на компоненты")]
    public HorrorPlayerController player;
    public Transform npcTransform;
    public Animator npcAnimator;
    public NPCDialogueTrigger dialogueTrigger;

    [Header("Настройки маршрута NPC (Г-образный)")]
    public Transform[] waypoints;
    public float npcWalkSpeed = 2f;
    public float npcRunSpeed = 5.5f;
    public float stopDistanceToPlayer = 2f;

    [Header("Зоны выбора игрока (Кубы-Коллайдеры)")]
    public Collider runBackZone;      // Зона побега: Убежал назад, к машине
    public Collider secretEscapeZone; // Зона побега: Уехал через двор

    [Header("Последствия (Машина)")]
    [Tooltip("Сама машина (поставь её там, ОТКУДА она начнет ехать)")]
    public Transform blockerCar;
    [Tooltip("Пустой объект (Точка), ГДЕ машина должна остановиться и перекрыть дорогу")]
    public Transform carStopPoint;
    [Tooltip("Скорость, с которой приедет машина")]
    public float carSpeed = 15f;

    public AudioClip hitHeadSound;
    [Header("Настройки Удара")]
    public string npcHitAnimName = "Punch";
    public float hitSoundDelay = 0.4f;
    public float blackScreenDuration = 3f;

    [Header("Названия сцен для перехода")]
    public string sceneAfterHit;
    public string sceneAfterEscape;

    private AudioSource audioSource;
    private bool eventStarted = false;
    private int playerChoice = 0; // 0 - ждем, 1 - зона 1 (назад), 2 - зона 2 (двор)

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        // The car stays hidden until the run-back branch enables it.
        if (blockerCar != null) blockerCar.gameObject.SetActive(false);
    }

    // ВЫЗОВ ИЗ ТРИГГЕРА НА ДОРОГЕ
    public void StartDeliveryEvent()
    {
        // Repeated trigger calls do nothing; the event runs once per instance.
        if (eventStarted) return;
        eventStarted = true;

        StartCoroutine(EventRoutine());
    }

    /// <summary>
    /// Tests the colliders' axis-aligned bounds, not their exact shape; if both contain the player,
    /// the run-back zone wins because it returns first.
    /// </summary>
    void CheckPlayerChoice()
    {
        if (playerChoice == 0)
        {
            if (runBackZone != null)
            {
                if (runBackZone.bounds.Contains(player.transform.position)) { playerChoice = 1; return; }
            }
            if (secretEscapeZone != null)
            {
                if (secretEscapeZone.bounds.Contains(player.transform.position)) playerChoice = 2;
            }
        }
    }

    IEnumerator EventRoutine()
    {
        // The camera turns to the NPC over 2 s, matching the wait before SetControlState(true) is
        // called.
        player.StartDialogueLookAt(npcTransform, 2f);
        if (npcAnimator != null) npcAnimator.Play("Walk");
        
        yield return new WaitForSeconds(2f); 
        player.SetControlState(true);

        int currentWp = 0;
        // A waypoint counts as reached within 0.2 units; an empty array goes straight to the
        // approach.
        while (currentWp < waypoints.Length)
        {
            Vector3 targetPos = waypoints[currentWp].position;

            while (Vector3.Distance(npcTransform.position, targetPos) > 0.2f)
            {
                CheckPlayerChoice();
                // This break only leaves the per-waypoint loop; the check after it also leaves the
                // route loop.
                if (playerChoice != 0) break;

                MoveNpcTowards(targetPos, npcWalkSpeed);
                yield return null;
            }
            if (playerChoice != 0) break;
            currentWp++;
        }

        // Идем к игроку, если он не сбежал
        if (playerChoice == 0)
        {
            // Stops at stopDistanceToPlayer, 2 units by default; choices are no longer polled once
            // this loop ends.
            while (Vector3.Distance(npcTransform.position, player.transform.position) > stopDistanceToPlayer)
            {
                CheckPlayerChoice();
                if (playerChoice != 0) break;

                MoveNpcTowards(player.transform.position, npcWalkSpeed);
                yield return null;
            }
        }

        // === РЕАКЦИЯ НПС ===
        if (playerChoice == 0)
        {
            if (npcAnimator != null) npcAnimator.Play("Idle");
            // Height is zeroed after normalizing, so the NPC looks level even when the player
            // stands higher.
            Vector3 lookDir = (player.transform.position - npcTransform.position).normalized;
            lookDir.y = 0;
            if (lookDir != Vector3.zero) npcTransform.rotation = Quaternion.LookRotation(lookDir);
            
            if (dialogueTrigger != null) dialogueTrigger.TryStartDialogue();
        }
        
        else if (playerChoice == 1)
        {
            // --- ИГРОК УБЕЖАЛ НАЗАД ---
            if (blockerCar != null && carStopPoint != null)
            {
                blockerCar.gameObject.SetActive(true);
                // Runs as its own coroutine so the car drives in during the same frames as the
                // NPC's run.
                StartCoroutine(DriveCarRoutine());
            }

            if (npcAnimator != null) npcAnimator.Play("Run");

            // This chase has no choice check or time limit; it ends only within 1.5 units.
            while (Vector3.Distance(npcTransform.position, player.transform.position) > 1.5f)
            {
                MoveNpcTowards(player.transform.position, npcRunSpeed);
                yield return null;
            }

            // --- ДОГНАЛ! ---
            HitPlayerInHead();
        }
        
        else if (playerChoice == 2)
        {
            // --- ИГРОК ЗАШЕЛ ЗА ТРИГГЕР ---
            if (npcAnimator != null) npcAnimator.Play("Idle");
            player.SetControlState(false);

            // With a fader the scene change goes through it, without one the scene loads at once,
            // and an empty name loads nothing.
            if (ScreenFader.Instance != null && !string.IsNullOrEmpty(sceneAfterEscape))
                ScreenFader.Instance.FadeOutAndLoadScene(sceneAfterEscape);
            else if (!string.IsNullOrEmpty(sceneAfterEscape))
                SceneManager.LoadScene(sceneAfterEscape);
        }
    }

    void MoveNpcTowards(Vector3 targetPos, float speed)
    {
        // MoveTowards never overshoots: at walk speed 2 and a 0.02 s frame the NPC advances 0.04
        // units.
        npcTransform.position = Vector3.MoveTowards(npcTransform.position, targetPos, speed * Time.deltaTime);
        Vector3 dir = (targetPos - npcTransform.position).normalized;
        dir.y = 0;
        if (dir != Vector3.zero)
        {
            Quaternion targetRot = Quaternion.LookRotation(dir);
            // A Slerp factor of deltaTime × 5 covers about 10% of the remaining angle per 0.02 s
            // frame, so turning eases in.
            npcTransform.rotation = Quaternion.Slerp(npcTransform.rotation, targetRot, Time.deltaTime * 5f);
        }
    }

    IEnumerator DriveCarRoutine()
    {
        // At carSpeed 15 and a 0.02 s frame the car moves 0.3 units per frame; MoveTowards lands
        // exactly on the point, so the loop ends on arrival.
        while (Vector3.Distance(blockerCar.position, carStopPoint.position) > 0.1f)
        {
            blockerCar.position = Vector3.MoveTowards(blockerCar.position, carStopPoint.position, carSpeed * Time.deltaTime);
            yield return null;
        }
    }

    public void HitPlayerInHead()
    {
        StartCoroutine(HitSequenceRoutine());
    }

    IEnumerator HitSequenceRoutine()
    {
        player.SetControlState(false);

        if (npcAnimator != null && !string.IsNullOrEmpty(npcHitAnimName))
            npcAnimator.Play(npcHitAnimName);

        // The delay lets the hit animation play before the sound.
        yield return new WaitForSeconds(hitSoundDelay);

        if (hitHeadSound != null)
            audioSource.PlayOneShot(hitHeadSound);

        // blackScreenDuration is waited only on the direct-load path; with a fader the transition
        // is left to it.
        if (ScreenFader.Instance != null && !string.IsNullOrEmpty(sceneAfterHit))
        {
            ScreenFader.Instance.FadeOutAndLoadScene(sceneAfterHit);
        }
        else if (!string.IsNullOrEmpty(sceneAfterHit))
        {
            yield return new WaitForSeconds(blackScreenDuration);
            SceneManager.LoadScene(sceneAfterHit);
        }
    }
}
