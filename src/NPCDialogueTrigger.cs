/*
 * Starts one NPC's conversation, either through Interact or when a Player-tagged collider enters
 * this trigger. TryStartDialogue refuses to start if there is no manager or no start node, if a
 * conversation is already running, or if a one-time dialogue has already played. Otherwise it
 * plays the start sound and animations and hands startingNode, itself and the head transform to
 * DialogueManager. The manager calls back TriggerCustomAction for choice actions and
 * OnDialogueEnded when the window closes. OnDialogueEnded clears the active flag, plays the end
 * sound and animations and raises onDialogueFinished.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class DialogueAction
{
    [Tooltip("Название события (такое же, как в конструкторе диалогов)")]
    public string actionID;

    [Tooltip("Что произойдет на сцене (выдать предмет, открыть дверь)")]
    public UnityEvent onActionTriggered;
}

[RequireComponent(typeof(Collider))]
public class NPCDialogueTrigger : MonoBehaviour, IInteractable
{
    [Header("Настройки Диалога")]
    [Tooltip("С какого узла начинается этот разговор?")]
    public DialogueNode startingNode;
    [Tooltip("Голова NPC, на которую плавно посмотрит камера игрока")]
    public Transform headTransform;

    [Header("Способы запуска диалога")]
    [Tooltip("Разрешить запуск диалога по нажатию")]
    public bool triggerOnClick = true;

    [Tooltip("Начинать диалог автоматически, если игрок подошел близко?")]
    public bool triggerOnProximity = false;
    [Tooltip("Если включено, NPC заговорит сам только один раз")]
    public bool playProximityOnce = true;

    [Tooltip("Если включено, этот диалог можно будет запустить только один раз")]
    public bool playDialogueOnlyOnce = false;

    /// <summary>
    /// Set on entry even when TryStartDialogue then refuses. With playProximityOnce on, a blocked
    /// first attempt therefore still uses up the automatic start.
    /// </summary>
    private bool hasTriggeredProximity = false;
    private bool hasDialoguePlayed = false;
    /// <summary>
    /// True from a successful TryStartDialogue until OnDialogueEnded, so repeated clicks or entries
    /// during a conversation are ignored.
    /// </summary>
    private bool isDialogueActive = false;

    [Header("Звуки диалога")]
    public AudioSource audioSource;
    [Tooltip("Звук при начале диалога")]
    public AudioClip startSound;
    [Tooltip("Звук при окончании диалога")]
    public AudioClip endSound;
    [Range(0f, 1f)] public float soundVolume = 1f;

    [Header("События из Диалога")]
    [Tooltip("Настрой здесь действия. Например: ID 'GiveKey' -> Установить предмет активным.")]
    public DialogueAction[] customActions;

    [Header("Событие ПОСЛЕ завершения диалога")]
    [Tooltip("Вызывается автоматически, когда окно диалога закрывается")]
    public UnityEvent onDialogueFinished;

    [Header("Плавность анимации")]
    [Tooltip("Время плавного перехода между анимациями")]
    [Range(0.01f, 2f)]
    public float animationTransitionDuration = 0.25f;

    [Header("Анимация ПЕРЕД началом диалога")]
    [Tooltip("Объекты, у которых есть компонент Animator")]
    public Animator[] startAnimators;
    [Tooltip("Точное название анимации (State Name)")]
    public string startAnimationName;

    [Header("Анимация ПОСЛЕ завершения диалога")]
    [Tooltip("Объекты, у которых есть компонент Animator")]
    public Animator[] endAnimators;
    [Tooltip("Точное название анимации (State Name)")]
    public string endAnimationName;


    private void Awake()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            // An AudioSource is added only when there is a start or end clip to play.
            if (audioSource == null && (startSound != null || endSound != null))
            {
                audioSource = gameObject.AddComponent<AudioSource>();
                audioSource.playOnAwake = false;
            }
        }
    }

    public void Interact()
    {
        // The triggerOnClick check applies only to Interact. TryStartDialogue is public and has no
        // such check.
        if (!triggerOnClick) return;
        TryStartDialogue();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!triggerOnProximity) return;

        if (other.CompareTag("Player"))
        {
            if (playProximityOnce && hasTriggeredProximity) return;

            hasTriggeredProximity = true;
            TryStartDialogue();
        }
    }

    public void TryStartDialogue()
    {
        if (DialogueManager.Instance == null) return;
        if (startingNode == null) return;

        if (isDialogueActive) return;
        // hasDialoguePlayed is set on every start, but it blocks a restart only when
        // playDialogueOnlyOnce is on.
        if (playDialogueOnlyOnce && hasDialoguePlayed) return;

        isDialogueActive = true;
        hasDialoguePlayed = true;

        PlaySound(startSound);

        // 1. Всегда проигрываем анимацию начала (неважно бесед - под клик или ближним радиусом)
        PlayAnimations(startAnimators, startAnimationName);

        // 2. Показываем окно диалога
        DialogueManager.Instance.StartDialogue(startingNode, this, headTransform);
    }

    /// <summary>
    /// The first entry with a matching ID is invoked and the search stops, so later duplicates
    /// never fire. An unknown ID does nothing.
    /// </summary>
    public void TriggerCustomAction(string actionID)
    {
        if (customActions == null) return;

        foreach (DialogueAction action in customActions)
        {
            if (action.actionID == actionID)
            {
                action.onActionTriggered?.Invoke();
                return;
            }
        }
    }

    public void OnDialogueEnded()
    {
        // Cleared so the NPC can be talked to again after the window closes, unless
        // playDialogueOnlyOnce blocks it.
        isDialogueActive = false;

        PlaySound(endSound);
        PlayAnimations(endAnimators, endAnimationName);

        onDialogueFinished?.Invoke();
    }

    private void PlaySound(AudioClip clip)
    {
        if (audioSource != null && clip != null)
        {
            audioSource.PlayOneShot(clip, soundVolume);
        }
    }

    private void PlayAnimations(Animator[] animators, string animName)
    {
        // Nothing plays when there are no animators or the state name is empty.
        if (animators == null || animators.Length == 0 || string.IsNullOrEmpty(animName)) return;

        foreach (Animator anim in animators)
        {
            if (anim != null)
            {
                // Animator.CrossFade treats the duration as normalized time, that is, a fraction
                // of the state's length.
                anim.CrossFade(animName, animationTransitionDuration);
            }
        }
    }
}
