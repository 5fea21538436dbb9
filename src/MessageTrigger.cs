/*
 * Plays a scripted phone conversation once: entering the trigger as the Player or calling
 * StartSequenceManually starts a coroutine that walks messageSequence in order, waits each item's
 * delay, and sends it through PhoneDataManager as a player message or an incoming one. After the
 * list it can show a thought, activate and complete tasks by ID, raise onSequenceFinished and
 * destroy its own object. hasTriggered turns any second start into a no-op.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One step of the script; when fromAnotherContact is off, the specific ID and name are ignored and
/// the trigger's default contact is used.
/// </summary>
[System.Serializable]
public class MessageSequenceItem
{
    [Tooltip("Это сообщение пишет ИГРОК в ответ? (Не будет звука, появится справа)")]
    public bool isSentByPlayer;

    [Header("Смена собеседника (Опционально)")]
    [Tooltip("Если включено, это сообщение придет в другой чат (не в основной).")]
    public bool fromAnotherContact;
    [Tooltip("ID нового чата (например: unknown)")]
    public string specificContactID;
    [Tooltip("Имя нового контакта (например: Неизвестный)")]
    public string specificContactName;

    [Header("Текст сообщения")]
    public LocalizedMessage messageText;

    [Tooltip("Задержка в секундах ПЕРЕД отправкой этого сообщения (имитация печатания)")]
    public float delayBeforeSend = 2f; 
}

public class MessageTrigger : MonoBehaviour
{
    [Header("Основной собеседник")]
    [Tooltip("В этот чат пойдут все сообщения по умолчанию")]
    public string defaultContactID = "mom";
    /// <summary>
    /// Sent together with defaultContactID for every item that does not switch contact.
    /// </summary>
    public string defaultContactName = "Мама";

    [Header("Сценарий диалога")]
    [Tooltip("Добавь сюда столько сообщений, сколько нужно. Они будут появляться по очереди с учетом задержки.")]
    public MessageSequenceItem[] messageSequence;

    [Tooltip("Через сколько секунд после последнего сообщения появится мысль?")]
    public float delayBeforeThought = 2f;

    [Header("Мысли главного героя (после диалога)")]
    [Tooltip("Должен ли главный герой что-то подумать после этой переписки?")]
    public bool triggerThoughtAfter;
    public LocalizedThought thoughtToPlay;

    [Header("Задачи (после диалога)")]
    [Tooltip("Впиши ID задачи, которую нужно АКТИВИРОВАТЬ (показать) после переписки. Оставь пустым, если не нужно.")]
    public string taskToActivate;
    [Tooltip("Впиши ID задачи, которую нужно ЗАВЕРШИТЬ (зачеркнуть) после переписки. Оставь пустым, если не нужно.")]
    public string taskToComplete;

    [Header("Настройки запуска (Триггер)")]
    [Tooltip("Запускать ли автоматически, когда игрок касается коллайдера?")]
    public bool triggerOnCollision = true;
    /// <summary>
    /// Destroys the whole GameObject after onSequenceFinished, taking every other component on it
    /// too.
    /// </summary>
    public bool destroyAfterSequence = true;

    [Header("Дополнительные события")]
    [Tooltip("Здесь можно настроить всё что угодно, что должно произойти в конце (звуки, свет, удаление объектов).")]
    public UnityEvent onSequenceFinished;

    /// <summary>
    /// Set before the coroutine starts, so overlapping enters or calls during the delays cannot
    /// start a second run; nothing resets it.
    /// </summary>
    private bool hasTriggered = false;

    void OnTriggerEnter(Collider other)
    {
        if (triggerOnCollision && !hasTriggered && other.CompareTag("Player"))
        {
            StartSequenceManually();
        }
    }

    public void StartSequenceManually()
    {
        if (!hasTriggered)
        {
            hasTriggered = true;
            StartCoroutine(PlayMessageSequence());
        }
    }

    IEnumerator PlayMessageSequence()
    {
        // Delays add up in order: items with 2 s, 0 s and 3 s arrive 2 s, 2 s and 5 s after the
        // start.
        foreach (var item in messageSequence)
        {
            // Ждем, если указана задержка перед этим сообщением
            if (item.delayBeforeSend > 0f)
            {
                yield return new WaitForSeconds(item.delayBeforeSend);
            }

            // Определяем, в какой чат идет сообщение
            string targetID = defaultContactID;
            string targetName = defaultContactName;

            // Chosen per item, so one script can mix the default chat with other chats.
            if (item.fromAnotherContact)
            {
                 targetID = item.specificContactID;
                 targetName = item.specificContactName;
            }

            // Отправляем
            if (item.isSentByPlayer)
            {
                PhoneDataManager.Instance.SendPlayerMessage(targetID, targetName, item.messageText);
            }
            else
            {
                PhoneDataManager.Instance.ReceiveMessage(targetID, targetName, item.messageText);
            }
        }

        // Проигрываем мысль после (опционально)
        if (triggerThoughtAfter)
        {
            // Waits only when a thought is wanted; otherwise tasks and the event follow right
            // after the last message.
            yield return new WaitForSeconds(delayBeforeThought);
            
            if (PlayerThoughtsSystem.Instance != null)
            {
                PlayerThoughtsSystem.Instance.ShowThought(thoughtToPlay);
            }
        }

        // Управление задачами (опционально)
        if (TaskManager.Instance != null)
        {
            // Activation runs before completion, and either is skipped when its ID is null or
            // empty.
            if (!string.IsNullOrEmpty(taskToActivate))
                TaskManager.Instance.ActivateTask(taskToActivate);
                
            if (!string.IsNullOrEmpty(taskToComplete))
                TaskManager.Instance.CompleteTask(taskToComplete);
        }

        // Fires after messages, thought and tasks, and before the optional destroy.
        onSequenceFinished?.Invoke();

        if (destroyAfterSequence)
        {
            Destroy(gameObject);
        }
    }
}
