/*
 * Invokes a UnityEvent when a collider tagged targetTag enters this trigger, either once or on
 * every entry depending on triggerOnlyOnce.
 */
using UnityEngine;
using UnityEngine.Events;

public class SimpleTrigger : MonoBehaviour
{
    [Header("Настройки триггера")]
    [Tooltip("Кто должен коснуться триггера? (Например: NPC)")]
    public string targetTag = "NPC"; 
    
    [Tooltip("Срабатывать только один раз?")]
    public bool triggerOnlyOnce = true;

    [Header("События")]
    public UnityEvent onTriggerEnter;

    private bool hasTriggered = false;

    private void OnTriggerEnter(Collider other)
    {
        if (triggerOnlyOnce && hasTriggered)
            return;

        if (other.CompareTag(targetTag))
        {
            // Set on every match, but read only when triggerOnlyOnce is true.
            hasTriggered = true;
            onTriggerEnter?.Invoke();
        }
    }
}
