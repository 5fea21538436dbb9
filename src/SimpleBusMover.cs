/*
 * Hides a bus model, waits startDelay seconds, then shows it and lets Update drive this object
 * toward targetPoint. The coroutine only flips canMove. Update eases the heading toward the target
 * on the horizontal plane and moves at a fixed speed. There is no arrival check, so Update keeps
 * running once the bus reaches the target, which it then holds.
 */
using UnityEngine;
using System.Collections;

public class SimpleBusMover : MonoBehaviour
{
    [Header("Движение")]
    public float moveSpeed = 10f;
    public float rotateSpeed = 5f;

    [Header("Точка назначения")]
    public Transform targetPoint;

    [Header("Настройки ожидания")]
    [Tooltip("Время в секундах, которое нужно подождать перед появлением и стартом движения")]
    public float startDelay = 30f;

    [Tooltip("Перетащи сюда дочерний 3D-объект автобуса (визуал), чтобы скрыть его на время ожидания")]
    public GameObject busVisualModel;

    /// <summary>
    /// Stays false until the wait ends, so Update skips all movement before then.
    /// </summary>
    private bool canMove = false;

    void Start()
    {
        // При старте сразу прячем модель автобуса, чтобы он не маячил на сцене
        if (busVisualModel != null)
        {
            busVisualModel.SetActive(false);
        }

        StartCoroutine(WaitAndStartBusRoutine());
    }

    IEnumerator WaitAndStartBusRoutine()
    {
        // Ждем указанное в инспекторе число секунд
        yield return new WaitForSeconds(startDelay);

        // По истечении времени показываем автобус
        if (busVisualModel != null)
        {
            busVisualModel.SetActive(true);
        }

        // Разрешаем движение в Update()
        canMove = true;
    }

    void Update()
    {
        if (!canMove || targetPoint == null)
            return;

        // Куда ехать
        Vector3 direction = (targetPoint.position - transform.position).normalized;
        // Keeps the heading level; the position itself still moves in full 3D through MoveTowards.
        direction.y = 0;

        // Поворот
        if (direction != Vector3.zero)
        {
            Quaternion targetRotation =
                Quaternion.LookRotation(direction);

            transform.rotation =
                Quaternion.Slerp(
                    transform.rotation,
                    targetRotation,
                    rotateSpeed * Time.deltaTime
                );
        }

        // Движение
        transform.position =
            Vector3.MoveTowards(
                transform.position,
                targetPoint.position,
                moveSpeed * Time.deltaTime
            );
    }
}
