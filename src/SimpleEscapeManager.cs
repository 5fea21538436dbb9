/*
 * Tracks a room escape: each collected key opens one of two locks, and moving the shelf spawns a
 * pursuer a second later. The door opens only when both locks and the shelf are done. While
 * chasing, Update steers the NavMeshAgent to the player every frame and reloads the current scene
 * once it gets within catchDistance. Opening the door sets isEscaped and stops the agent before
 * loading winSceneName, so the chase can no longer end the game. CollectKey and the public Try
 * methods are the entry points.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class SimpleEscapeManager : MonoBehaviour
{
    [Header("Ключи и Замки")]
    public int keysCollected = 0;
    public GameObject lock1Object;
    public GameObject lock2Object;

    [Header("Дверь и Стеллаж")]
    public Animator doorAnimator;
    public string doorOpenTrigger = "Open";

    public Animator shelfAnimator;
    public string shelfMoveTrigger = "Move";

    [Header("Маньяк (ИИ)")]
    public GameObject maniacObject;
    public Transform maniacStartPoint;
    public float catchDistance = 1.5f;

    [Header("Сцены")]
    public string winSceneName;

    // Скрытые переменные состояния
    private bool isLock1Open = false;
    private bool isLock2Open = false;
    private bool isShelfMoved = false;
    private bool isManiacChasing = false;
    private bool isEscaped = false;

    private HorrorPlayerController player;
    private NavMeshAgent maniacAgent;

    void Start()
    {
        // Found once at start; if none exists, the chase steering and catch check are skipped.
        player = FindObjectOfType<HorrorPlayerController>();
        if (maniacObject != null)
        {
            // The pursuer is hidden at start; its agent reference is read while the object is
            // inactive.
            maniacObject.SetActive(false);
            maniacAgent = maniacObject.GetComponent<NavMeshAgent>();
        }
    }

    void Update()
    {
        if (isManiacChasing && maniacObject != null && !isEscaped)
        {
            if (maniacAgent != null && player != null)
            {
                maniacAgent.SetDestination(player.transform.position);
            }

            // Full 3D distance, with a catch at or below the threshold.
            if (player != null && Vector3.Distance(maniacObject.transform.position, player.transform.position) <= catchDistance)
            {
                GameOver();
            }
        }
    }

    public void CollectKey()
    {
        keysCollected++;
    }

    public void TryMoveShelf()
    {
        // The shelf moves and the pursuer spawns only once.
        if (isShelfMoved) return;

        isShelfMoved = true;

        if (shelfAnimator != null)
        {
            shelfAnimator.SetTrigger(shelfMoveTrigger);
        }

        StartCoroutine(SpawnManiacRoutine());
    }

    System.Collections.IEnumerator SpawnManiacRoutine()
    {
        // Ждем 1 секунду после начала сдвига стеллажа
        yield return new WaitForSeconds(1.0f);

        if (maniacObject != null && maniacStartPoint != null)
        {
            maniacObject.SetActive(true);
            if (maniacAgent != null)
            {
                // With an agent, Warp moves it instead of setting the transform directly.
                maniacAgent.Warp(maniacStartPoint.position);
            }
            else
            {
                maniacObject.transform.position = maniacStartPoint.position;
            }

            isManiacChasing = true;
        }
    }

    public void TryUnlockLock1()
    {
        if (keysCollected >= 1 && !isLock1Open)
        {
            keysCollected--;
            isLock1Open = true;
            if (lock1Object != null) lock1Object.SetActive(false);
        }
    }

    public void TryUnlockLock2()
    {
        if (keysCollected >= 1 && !isLock2Open)
        {
            keysCollected--;
            isLock2Open = true;
            if (lock2Object != null) lock2Object.SetActive(false);
        }
    }

    public void TryOpenDoor()
    {
        // All three conditions are required; otherwise the call does nothing.
        if (isLock1Open && isLock2Open && isShelfMoved)
        {
            isEscaped = true;
            isManiacChasing = false;

            if (maniacAgent != null)
            {
                maniacAgent.isStopped = true;
            }

            if (doorAnimator != null) doorAnimator.SetTrigger(doorOpenTrigger);

            LoadWinScene();
        }
    }

    private void LoadWinScene()
    {
        if (!string.IsNullOrEmpty(winSceneName))
        {
            SceneManager.LoadScene(winSceneName);
        }
        else
        {
            Debug.LogWarning("Имя сцены победы (winSceneName) не указано в инспекторе!");
        }
    }

    private void GameOver()
    {
        isManiacChasing = false;

        if (maniacAgent != null)
        {
            maniacAgent.isStopped = true;
        }

        // Reloads the active scene by build index, restarting the level.
        SceneManager.LoadScene(
            SceneManager.GetActiveScene().buildIndex
        );
    }
}
