/*
 * Loads the next scene once the required task is completed, freeing the cursor first. Otherwise it
 * shows the locked thought. Without a TaskManager it does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InteractableDoor : MonoBehaviour, IInteractable
{
    [Header("Переход на другую сцену")]
    public string requiredTaskID = "find_backpack"; 
    public string nextSceneName = "Level_02"; 

    [Header("Если дверь закрыта (нет рюкзака)")]
    public LocalizedThought lockedThought; 

    public void Interact()
    {
        if (TaskManager.Instance == null) return;

        if (TaskManager.Instance.IsTaskCompleted(requiredTaskID))
        {
            // Unlocks and shows the cursor before the scene load starts.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            
            SceneManager.LoadScene(nextSceneName);
        }
        else
        {
            if (PlayerThoughtsSystem.Instance != null)
            {
                PlayerThoughtsSystem.Instance.ShowThought(lockedThought);
            }
        }
    }
}
