/*
 * Serializable record of a task's state, with optional progress toward a target count.
 */
using System;
using UnityEngine;

[Serializable]
public class GameTask
{
    public string taskID;
    public LocalizedMessage taskDescription;
    public bool isActive;
    public bool isCompleted;

    [Header("Настройки счетчика")]
    public bool isCounterTask;
    public int currentCount;
    public int targetCount;
}
