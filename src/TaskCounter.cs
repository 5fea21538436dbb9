/*
 * Counts collected items for one task and sends progress to the task manager at Start and on each
 * increment. When the count reaches the total, it completes the task and raises an event.
 */
using UnityEngine;
using UnityEngine.Events;

public class TaskCounter : MonoBehaviour
{
    [Header("Какую задачу выполнить в конце?")]
    public string taskIDToComplete;

    [Header("Сколько предметов нужно собрать/убрать?")]
    public int totalRequired = 3;

    private int currentCount = 0;

    [Header("События, когда собрано ВСЁ (опционально)")]
    public UnityEvent onAllCollected;

    void Start()
    {
        UpdateManager();
    }

    public void AddOne()
    {
        currentCount++; 
        UpdateManager(); 

        // Uses >=, so every call past the total, for example a fourth AddOne with a total of 3,
        // completes the task and fires the event again.
        if (currentCount >= totalRequired)
        {
            if (TaskManager.Instance != null && !string.IsNullOrEmpty(taskIDToComplete))
            {
                TaskManager.Instance.CompleteTask(taskIDToComplete);
            }

            onAllCollected?.Invoke();
        }
    }

    private void UpdateManager()
    {
        if (TaskManager.Instance != null && !string.IsNullOrEmpty(taskIDToComplete))
        {
            TaskManager.Instance.UpdateTaskProgress(taskIDToComplete, currentCount, totalRequired);
        }
    }
}
