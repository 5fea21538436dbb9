/*
 * Keeps the level's tasks in an Inspector list, finds them by ID for other scripts, and after
 * every change rebuilds one on-screen text from the active tasks in the current language.
 * Activating, completing and counting only change fields on the found task and then redraw; a
 * missing ID logs a warning and changes nothing.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

/// <summary>
/// The level's task list: shows active tasks on screen, a counter where set, and keeps completed
/// ones struck through.
/// </summary>
public class TaskManager : MonoBehaviour
{
    public static TaskManager Instance;

    [Header("Задачи уровня")]
    [Tooltip("Все задачи уровня; активные с начала отмечены isActive")]
    public List<GameTask> tasks = new List<GameTask>();

    [Header("UI")]
    [Tooltip("Текст со списком задач на экране")]
    public TextMeshProUGUI taskListText;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        UpdateTaskList();
    }

    public void ActivateTask(string taskID)
    {
        GameTask task = FindTask(taskID);
        if (task == null) return;
        task.isActive = true;
        UpdateTaskList();
    }

    public void CompleteTask(string taskID)
    {
        GameTask task = FindTask(taskID);
        if (task == null) return;
        task.isCompleted = true;
        UpdateTaskList();
    }

    public void UpdateTaskProgress(string taskID, int current, int total)
    {
        GameTask task = FindTask(taskID);
        if (task == null) return;
        // Once set, the counter is never cleared; progress 2 of 5 appends " (2/5)" to the task's
        // text on every later rebuild.
        task.isCounterTask = true;
        task.currentCount = current;
        task.targetCount = total;
        UpdateTaskList();
    }

    // Задача "появилась на экране"
    public bool IsTaskActive(string taskID)
    {
        GameTask task = FindTask(taskID);
        return task != null && task.isActive;
    }

    public bool IsTaskCompleted(string taskID)
    {
        GameTask task = FindTask(taskID);
        return task != null && task.isCompleted;
    }

    private GameTask FindTask(string taskID)
    {
        // The first match wins, so a duplicated ID leaves later tasks unreachable; IsTaskActive
        // and IsTaskCompleted give false for an unknown ID.
        GameTask task = tasks.Find(t => t.taskID == taskID);
        if (task == null) Debug.LogWarning("TaskManager: задача '" + taskID + "' не найдена!");
        return task;
    }

    private void UpdateTaskList()
    {
        if (taskListText == null) return;

        // Nothing here listens to OnLanguageChanged, so the list shows a newly chosen language
        // only at its next rebuild.
        SupportedLanguage lang = SupportedLanguage.RU;
        if (LocalizationSystem.Instance != null)
        {
            lang = LocalizationSystem.Instance.currentLanguage;
        }

        List<string> lines = new List<string>();
        foreach (GameTask task in tasks)
        {
            // Completing a task that is not active leaves it hidden until ActivateTask is called
            // for it.
            if (!task.isActive) continue;

            string line = task.taskDescription.GetText(lang);
            if (task.isCounterTask) line += " (" + task.currentCount + "/" + task.targetCount + ")";
            // Выполненная задача остается в списке, но зачеркнута
            if (task.isCompleted) line = "<s>" + line + "</s>";
            lines.Add(line);
        }
        taskListText.text = string.Join("\n", lines);
    }
}
