/*
 * Drives a bus toward a target point frame by frame, carrying the player along as a child, then
 * switches scene. BusRideRoutine turns the bus on the horizontal plane while moving it at a fixed
 * speed. It starts a fade once the bus is within fadeStartDistance, snaps the bus onto the target,
 * waits out the fade and an extra dark pause, and loads nextSceneName through SceneManager.
 * isMoving and fadeStarted are set once and never cleared, so each instance makes a single ride.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class BusDriveToLocation : MonoBehaviour
{
    [Header("Автобус")]
    public Transform bus;
    public Transform targetPoint;

    /// <summary>
    /// Units per second for MoveTowards. At 10 and 60 fps the bus advances about 0.17 units per
    /// frame.
    /// </summary>
    public float moveSpeed = 10f;
    /// <summary>
    /// Used as a per-second Slerp fraction, so the turn eases in instead of running at a fixed
    /// angular rate. At 5 and 60 fps each frame closes about 8% of the remaining angle.
    /// </summary>
    public float rotateSpeed = 5f;

    [Header("Переход")]
    [Tooltip("Название следующей сцены")]
    public string nextSceneName;

    [Tooltip("За сколько метров до точки начать затемнение")]
    public float fadeStartDistance = 8f;

    [Tooltip("Сколько ждать в черном экране")]
    public float blackScreenDelay = 1f;

    [Header("Игрок")]
    [Tooltip("Игрок будет прикреплен к автобусу")]
    public Transform player;

    /// <summary>
    /// Set when the routine begins and never reset, so later StartBusRide calls return early.
    /// </summary>
    private bool isMoving;
    private bool fadeStarted;

    void Start()
    {
        StartBusRide();
    }

    public void StartBusRide()
    {
        if(isMoving)
            return;

        if(bus == null)
        {
            Debug.LogError("Bus not assigned");
            return;
        }

        if(targetPoint == null)
        {
            Debug.LogError("Target Point not assigned");
            return;
        }

        StartCoroutine(BusRideRoutine());
    }

    IEnumerator BusRideRoutine()
    {
        isMoving = true;

        // ИГРОК САДИТСЯ В АВТОБУС
        if(player != null)
        {
            // Parenting makes the player follow the bus's moves and turns without any movement
            // code of its own.
            player.SetParent(bus);
        }

        // Stops within 0.3 units instead of waiting for exact equality. The snap after the loop
        // closes the rest of the gap.
        while(Vector3.Distance(bus.position,targetPoint.position) > 0.3f)
        {
            float distance =
                Vector3.Distance(bus.position,
                targetPoint.position);

            // Начало затемнения
            if(!fadeStarted &&
               distance <= fadeStartDistance)
            {
                fadeStarted = true;

                if(ScreenFader.Instance != null)
                {           
                    ScreenFader.Instance.FadeOut(-1f);
                }
            }

            Vector3 direction =
                (targetPoint.position - bus.position).normalized;

            // Flattening keeps the bus upright when the target is higher or lower. When the target
            // is straight above or below, the zero check skips the turn.
            direction.y = 0f;

            if(direction != Vector3.zero)
            {
                Quaternion targetRotation =
                    Quaternion.LookRotation(direction);

                bus.rotation =
                    Quaternion.Slerp(
                        bus.rotation,
                        targetRotation,
                        rotateSpeed * Time.deltaTime
                    );
            }

            bus.position = Vector3.MoveTowards(
                bus.position,
                targetPoint.position,
                moveSpeed * Time.deltaTime
            );

            yield return null;
        }

        bus.position = targetPoint.position;

        // ЖДЕМ ЗАТЕМНЕНИЕ
        if(ScreenFader.Instance != null)
        {
            // Counts from arrival, not from when the fade began, so the total dark time can exceed
            // the fade itself.
            yield return new WaitForSeconds(
                ScreenFader.Instance.fadeDuration
            );
        }

        // ЕЩЕ ЧУТЬ ТЕМНОТЫ
        yield return new WaitForSeconds(blackScreenDelay);

        // ПЕРЕХОД НА НОВУЮ СЦЕНУ
        if(!string.IsNullOrEmpty(nextSceneName))
        {
            // The load goes directly through SceneManager; the fade started during the approach is
            // the only one.
            SceneManager.LoadScene(nextSceneName);
        }
        else
        {
            Debug.LogError("Next Scene Name is empty");
        }
    }
}
