using UnityEngine;

/// <summary>
/// Lets the player use what the camera looks at: a left click or E calls Interact on every enabled
/// IInteractable of the collider hit within reach.
/// </summary>
public class PlayerInteraction : MonoBehaviour
{
    [Header("Взаимодействие")]
    [Tooltip("Камера игрока, из центра которой идет луч")]
    public Camera playerCamera;
    [Tooltip("Дальность взаимодействия в метрах")]
    public float interactDistance = 3f;

    private HorrorPlayerController playerController;

    private void Start()
    {
        playerController = GetComponent<HorrorPlayerController>();
    }

    private void Update()
    {
        if (!Input.GetMouseButtonDown(0) && !Input.GetKeyDown(KeyCode.E)) return;

        // Без управления (диалог, телефон, пауза, мини-игра) клики по предметам не работают
        if (playerController != null && !playerController.canControl) return;

        RaycastHit hit;
        if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out hit, interactDistance))
        {
            foreach (MonoBehaviour behaviour in hit.collider.GetComponents<MonoBehaviour>())
            {
                // Выключенный скрипт (например, дверь до стука) не срабатывает
                if (behaviour.enabled && behaviour is IInteractable interactable)
                {
                    interactable.Interact();
                }
            }
        }
    }
}
