/*
 * On interaction, completes one task and optionally activates the next one, shows an optional
 * thought, then destroys this object so it can only be picked up once.
 */
using UnityEngine;

public class InteractableBackpack : MonoBehaviour, IInteractable
{
    [Header("Настройки")]
    public string taskIDToComplete = "find_backpack";
    public string nextTaskIDToActivate = "escape_door";

    [Header("Мысли при подборе (Опционально)")]
    public bool triggerThought = true;
    public LocalizedThought thoughtWhenPicked;

    public void Interact()
    {
        // Without a TaskManager the task steps are skipped, but the thought and the destruction
        // still happen.
        if (TaskManager.Instance != null)
        {
            TaskManager.Instance.CompleteTask(taskIDToComplete);
            
            // An empty next ID means no follow-up task is activated.
            if (!string.IsNullOrEmpty(nextTaskIDToActivate))
            {
                TaskManager.Instance.ActivateTask(nextTaskIDToActivate);
            }
        }

        // Герой комментирует находку
        if (triggerThought && PlayerThoughtsSystem.Instance != null)
        {
            PlayerThoughtsSystem.Instance.ShowThought(thoughtWhenPicked);
        }

        // Предмет исчезает из комнаты после подбора
        Destroy(gameObject); 
    }
}
