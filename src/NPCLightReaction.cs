/*
 * Makes an NPC react to a light toggle. ToggleLightReaction alternates between a stand-up and a
 * sit-down sequence, chosen by isStanding. Standing up disables the NPC's collider to block
 * clicks, shows a random lights-off thought and plays the stand animation. It then starts a
 * coroutine that keeps turning the NPC toward the switch for as long as it stands. Sitting down
 * shows a lights-on thought, stops that turning and eases back to the rotation captured in Start.
 * It then plays the sit and typing animations and re-enables the collider. isBusy drops any toggle
 * that arrives while a sequence is still waiting.
 */
using UnityEngine;
using System.Collections;

public class NPCLightReaction : MonoBehaviour
{
    [Header("NPC")]
    public Animator animator;

    [Tooltip("Объект NPC который будет поворачиваться")]
    public Transform npcTransform;

    [Tooltip("Куда NPC посмотрит после выключения света")]
    public Transform lightSwitchTarget;

    [Header("Блокировка взаимодействия")]
    [Tooltip("Collider NPC для отключения кликов")]
    public Collider npcCollider;

    [Header("Анимации")]
    public string standUpAnimation = "standUP";
    public string idleAnimation = "Idle";
    public string sitDownAnimation = "standDown";
    public string typingAnimation = "Typing";

    [Range(0.01f, 2f)]
    public float animationTransition = 0.25f;

    [Header("Настройки поворота")]
    public bool rotateToSwitch = true;
    /// <summary>
    /// Per-second Slerp fraction, shared by both the turn toward the switch and the turn back.
    /// </summary>
    public float rotationSpeed = 5f;

    [Header("Длительность анимаций")]
    public float standUpDuration = 2f;
    public float sitDownDuration = 2f;

    [Header("Фразы NPC при выключении света")]
    public LocalizedThought[] lightOffThoughts;

    [Header("Фразы NPC при включении света")]
    public LocalizedThought[] lightOnThoughts;

    /// <summary>
    /// Flipped at the start of each sequence, so the next toggle picks the opposite one. It is also
    /// the loop condition of RotateTowards.
    /// </summary>
    private bool isStanding = false;
    private bool isBusy = false;

    private Coroutine rotateCoroutine;

    /// <summary>
    /// Captured once in Start and restored on every sit-down.
    /// </summary>
    private Quaternion originalRotation;

    private void Start()
    {
        if (npcTransform != null)
        {
            originalRotation = npcTransform.rotation;
        }

        if (npcCollider == null)
        {
            // Falls back to a collider on this same object.
            npcCollider = GetComponent<Collider>();
        }
    }

    public void ToggleLightReaction()
    {
        if (isBusy)
            return;

        if (isStanding)
        {
            StartCoroutine(SitDownSequence());
        }
        else
        {
            StartCoroutine(StandUpSequence());
        }
    }

    private IEnumerator StandUpSequence()
    {
        isBusy = true;
        isStanding = true;

        // Блокируем взаимодействие
        if (npcCollider != null)
            npcCollider.enabled = false;

        // Мысль олега
        SayRandomThought(lightOffThoughts);

        // Поднимается
        if (animator != null)
            animator.CrossFade(standUpAnimation, animationTransition);

        yield return new WaitForSeconds(standUpDuration);

        // Поворот к выключателю
        if (rotateToSwitch && lightSwitchTarget != null)
        {
            // Kept so that SitDownSequence can stop it. Otherwise it could spend a frame fighting
            // ReturnToOriginalRotation.
            rotateCoroutine =
                StartCoroutine(RotateTowards(lightSwitchTarget.position));
        }

        // Idle
        if (animator != null)
            animator.CrossFade(idleAnimation, animationTransition);

        // Cleared while the turn toward the switch is still running, so the next toggle can cut it
        // short.
        isBusy = false;
    }

    private IEnumerator SitDownSequence()
    {
        isBusy = true;
        isStanding = false;

        // Мысль олега
        SayRandomThought(lightOnThoughts);

        if (rotateCoroutine != null)
            StopCoroutine(rotateCoroutine);

        // Возвращаем исходный поворот
        StartCoroutine(ReturnToOriginalRotation());

        // Садится
        if (animator != null)
            animator.CrossFade(sitDownAnimation, animationTransition);

        // This wait overlaps the rotation back, which runs as its own coroutine.
        yield return new WaitForSeconds(sitDownDuration);

        // Typing
        if (animator != null)
            animator.CrossFade(typingAnimation, animationTransition);

        // Возвращаем взаимодействие
        if (npcCollider != null)
            npcCollider.enabled = true;

        isBusy = false;
    }

    private IEnumerator RotateTowards(Vector3 targetPosition)
    {
        // The target position was captured when the coroutine started, so a switch that moves
        // afterwards is not followed.
        while (isStanding)
        {
            Vector3 direction =
                targetPosition - npcTransform.position;

            direction.y = 0f;

            if (direction != Vector3.zero)
            {
                Quaternion targetRotation =
                    Quaternion.LookRotation(direction);

                npcTransform.rotation =
                    Quaternion.Slerp(
                        npcTransform.rotation,
                        targetRotation,
                        rotationSpeed * Time.deltaTime
                    );
            }

            yield return null;
        }
    }

    private IEnumerator ReturnToOriginalRotation()
    {
        // Slerp by a per-frame fraction only approaches the target, so the loop stops within 0.1
        // degrees and the line after it snaps the last bit.
        while (Quaternion.Angle(
            npcTransform.rotation,
            originalRotation) > 0.1f)
        {
            npcTransform.rotation =
                Quaternion.Slerp(
                    npcTransform.rotation,
                    originalRotation,
                    rotationSpeed * Time.deltaTime
                );

            yield return null;
        }

        npcTransform.rotation = originalRotation;
    }

    private void SayRandomThought(LocalizedThought[] thoughts)
    {
        if (thoughts == null)
            return;

        if (thoughts.Length == 0)
            return;

        // The integer Random.Range excludes its upper bound. With three thoughts the index is 0, 1
        // or 2.
        int randomIndex =
            Random.Range(0, thoughts.Length);

        PlayerThoughtsSystem.Instance.ShowThought(
            thoughts[randomIndex]
        );
    }
}
