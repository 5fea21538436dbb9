using UnityEngine;

/// <summary>
/// Uses a counter across all zones, so leaving one overlapping zone does not clear the safe state
/// while the player is still inside another.
/// </summary>
public class SafeZone : MonoBehaviour
{
    // Статическое поле, к которому может обратиться любая другая машина в игре мгновенно
    public static bool IsPlayerSafe = false;

    private static int zonesEntered = 0;
    // Сколько из этих входов пришлось на эту зону
    private int enteredHere = 0;

    /// <summary>
    /// Every zone resets the shared state when it wakes, so a new scene never keeps a stale flag
    /// from the last one.
    /// </summary>
    private void Awake()
    {
        // Сбрасываем состояние при создании зоны
        IsPlayerSafe = false;
        zonesEntered = 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Безопасным считается объект с тегом Player или с CharacterController
        if (other.CompareTag("Player") || other.GetComponent<CharacterController>() != null)
        {
            zonesEntered++;
            enteredHere++;
            IsPlayerSafe = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Засчитываем выход строго для тех же объектов
        if (other.CompareTag("Player") || other.GetComponent<CharacterController>() != null)
        {
            zonesEntered--;
            enteredHere--;
            // Clamped at zero so extra exits cannot push the count negative.
            if (zonesEntered <= 0)
            {
                zonesEntered = 0;
                IsPlayerSafe = false;
            }
        }
    }

    private void OnDisable()
    {
        // При отключении зоны снимаем только её входы; игрок в другой зоне остаётся в безопасности
        zonesEntered -= enteredHere;
        enteredHere = 0;
        if (zonesEntered <= 0)
        {
            zonesEntered = 0;
            IsPlayerSafe = false;
        }
    }
}
