/*
 * Moves an NPC toward a target point at a fixed speed after StartWalking is called, turning it
 * smoothly toward the target on the horizontal plane and cross-fading to a walk animation. When it
 * gets within 0.1 units, it stops and raises an arrival event.
 */
using UnityEngine;
using UnityEngine.Events;

public class NPCWalker : MonoBehaviour
{
    [Header("Настройки движения")]
    [Tooltip("Скорость ходьбы")]
    public float walkSpeed = 2.0f;
    
    [Tooltip("Скорость поворота к цели")]
    public float rotationSpeed = 5.0f;

    [Tooltip("Куда должен идти NPC? (Создай пустой объект на сцене и перетащи сюда)")]
    public Transform targetPoint;

    [Header("Анимация")]
    public Animator npcAnimator;
    
    [Tooltip("Название анимации ходьбы (State Name)")]
    public string walkAnimationName = "Walk";

    [Header("Событие по прибытию")]
    [Tooltip("Что произойдет, когда NPC дойдет до точки? (Например, отключить объект)")]
    public UnityEvent onDestinationReached; // Событие "По окончании"

    /// <summary>
    /// Gates Update; StartWalking sets it and arrival clears it, so the event fires once per walk.
    /// </summary>
    private bool isWalking = false;

    public void StartWalking()
    {
        // Without a target, walking never starts and Update leaves the NPC where it is.
        if (targetPoint == null)
        {
            Debug.LogWarning("У NPC не указана точка назначения (Target Point)!");
            return;
        }

        isWalking = true;

        // Запускаем анимацию ходьбы
        if (npcAnimator != null && !string.IsNullOrEmpty(walkAnimationName))
        {
            npcAnimator.CrossFade(walkAnimationName, 0.25f);
        }
    }

    void Update()
    {
        if (isWalking)
        {
            // Движение к цели
            transform.position = Vector3.MoveTowards(transform.position, targetPoint.position, walkSpeed * Time.deltaTime);

            // Плавный поворот корпуса к цели
            // Высчитываем направление ТОЛЬКО по горизонтали (Y = 0), чтобы NPC не валился назад
            Vector3 direction = (targetPoint.position - transform.position).normalized;
            // Zeroing Y after normalizing leaves a shorter horizontal vector, but LookRotation
            // only needs its direction.
            direction.y = 0; 

            // When the NPC is on the target or straight above or below it, the horizontal
            // direction is zero and there is nothing to face, so the turn is skipped.
            if (direction != Vector3.zero)
            {
                Quaternion targetRotation = Quaternion.LookRotation(direction);
                // Slerp by deltaTime times rotationSpeed eases the turn: at speed 5 and 60 fps,
                // each frame covers about a twelfth of the remaining angle.
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * rotationSpeed);
            }

            // Проверка: Дошел ли NPC до точки? (дистанция меньше 0.1 метра)
            if (Vector3.Distance(transform.position, targetPoint.position) < 0.1f)
            {
                // Clearing the flag before the invoke stops the event from firing again next
                // frame; a listener can still call StartWalking to begin a new walk.
                isWalking = false;
                
                // Отправляем сигнал в Unity
                onDestinationReached?.Invoke();
            }
        }
    }
}
