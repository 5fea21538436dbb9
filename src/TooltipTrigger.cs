/*
 * Shows a localized hint through TooltipUI when a Player-tagged collider enters the trigger,
 * optionally after a delay and optionally only once. OnTriggerEnter starts ShowTooltipWithDelay.
 * That coroutine marks the hint as shown before it waits and keeps isWaiting set during the wait,
 * so re-entering during the delay does not queue a second hint.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class TooltipTrigger : MonoBehaviour
{
    [Header("Локализованное сообщение")]
    public LocalizedMessage tooltipMessage;

    [Tooltip("Таймер задержки перед показом подсказки (в секундах)")]
    public float delayBeforeShow = 0f;

    [Header("Настройки")]
    [Tooltip("Показывать подсказку только один раз?")]
    public bool showOnlyOnce = true;

    private bool hasBeenShown = false;
    /// <summary>
    /// Blocks new starts while a delayed hint is pending. This holds even when showOnlyOnce is off.
    /// </summary>
    private bool isWaiting = false;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (showOnlyOnce && hasBeenShown) return;
            if (isWaiting) return;

            StartCoroutine(ShowTooltipWithDelay());
        }
    }

    private System.Collections.IEnumerator ShowTooltipWithDelay()
    {
        isWaiting = true;

        if (showOnlyOnce)
        {
            // Marked before the delay, so leaving the zone during the wait does not cancel the
            // hint or allow another one.
            hasBeenShown = true;
        }

        // With no delay the coroutine does not yield, so the hint is shown during the
        // OnTriggerEnter call itself.
        if (delayBeforeShow > 0)
        {
            yield return new WaitForSeconds(delayBeforeShow);
        }

        if (TooltipUI.Instance != null)
        {
            TooltipUI.Instance.ShowTooltip(tooltipMessage);
        }
        else
        {
            Debug.LogWarning("TooltipUI.Instance не найден на сцене!");
        }

        isWaiting = false;
    }
}
