/*
 * Makes a held item lag behind the mouse. Each frame, the raw mouse delta is turned into a clamped
 * offset in the opposite direction plus a clamped tilt. Position lerps and rotation slerps toward
 * the starting pose plus these offsets, so the item settles back when the mouse stops.
 */
using UnityEngine;

public class ItemSway : MonoBehaviour
{
    [Header("Отставание по позиции")]
    public float moveAmount = 0.02f;       // Насколько предмет сдвигается при повороте
    public float maxMoveAmount = 0.06f;    // Максимальный лимит смещения
    public float moveSmoothness = 6f;      // Плавность возврата в центр

    [Header("Отставание по вращению")]
    public float rotationAmount = 4f;      // Насколько предмет поворачивается (градусы)
    public float maxRotationAmount = 5f;   // Максимальный угол наклона
    public float rotationSmoothness = 12f; // Плавность возврата вращения

    private Vector3 initialPosition;
    private Quaternion initialRotation;

    void Start()
    {
        // The starting local pose, captured once; every sway offset is applied on top of it.
        initialPosition = transform.localPosition;
        initialRotation = transform.localRotation;
    }

    void Update()
    {
        // Получаем ввод мыши напрямую
        float mouseX = Input.GetAxisRaw("Mouse X");
        float mouseY = Input.GetAxisRaw("Mouse Y");

        // 1. ЭФФЕКТ ОТСТАВАНИЯ ПОЗИЦИИ
        float movePosX = Mathf.Clamp(mouseX * moveAmount, -maxMoveAmount, maxMoveAmount);
        float movePosY = Mathf.Clamp(mouseY * moveAmount, -maxMoveAmount, maxMoveAmount);
        
        // Negated so the item trails opposite to the look; mouse X 5 gives 0.1, clamped to 0.06,
        // so x moves by −0.06.
        Vector3 targetPosition = new Vector3(-movePosX, -movePosY, 0);
        transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition + initialPosition, Time.deltaTime * moveSmoothness);

        // 2. ЭФФЕКТ ОТСТАВАНИЯ ВРАЩЕНИЯ
        float moveRotY = Mathf.Clamp(mouseX * rotationAmount, -maxRotationAmount, maxRotationAmount);
        float moveRotX = Mathf.Clamp(mouseY * rotationAmount, -maxRotationAmount, maxRotationAmount);

        // The yaw offset is also applied as roll on Z.
        Quaternion targetRotation = Quaternion.Euler(new Vector3(
            initialRotation.eulerAngles.x + moveRotX, 
            initialRotation.eulerAngles.y + moveRotY, 
            initialRotation.eulerAngles.z + moveRotY)
        );

        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, Time.deltaTime * rotationSmoothness);
    }
}
