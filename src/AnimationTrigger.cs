using UnityEngine;

// Убеждаемся, что на объекте есть коллайдер (это делается автоматически при перетаскивании в Inspector, 
// но если пишешь вручную - лучше добавить атрибут RequireComponent)
[RequireComponent(typeof(Collider))]
public class AnimationTrigger : MonoBehaviour
{
    [Header("Цели для анимации")]
    [Tooltip("Сюда перетащи объекты, у которых есть компонент Animator")]
    public Animator[] targetAnimators;

    [Tooltip("Точное название анимации (State Name из Animator)")]
    public string animationName;

    [Header("Настройки")]
    [Tooltip("Должен ли этот триггер сработать только один раз?")]
    public bool triggerOnce = true;

    [Header("Звук при срабатывании")]
    public AudioSource audioSource;
    public AudioClip triggerSound;
    [Range(0f, 1f)]
    public float soundVolume = 1f;

    /// <summary>
    /// Set on every player entry, but only consulted when triggerOnce is true, so toggling
    /// triggerOnce later still sees past entries.
    /// </summary>
    private bool hasTriggered = false;

    /// <summary>
    /// Runs before any trigger event, so a missing AudioSource is added only when there is a clip
    /// to play; with neither, sound is skipped in OnTriggerEnter.
    /// </summary>
    private void Awake()
    {
        // Если аудио источник не назначен вручную, ищем его на этом же объекте или создаем новый
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();

            if (audioSource == null && triggerSound != null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
                // A freshly added AudioSource would otherwise keep its default playOnAwake; the
                // clip is only ever played through PlayOneShot.
                audioSource.playOnAwake = false;
            }
        }
    }

    // Событие: кто-то вошел в зону коллайдера
    private void OnTriggerEnter(Collider other)
    {
        // Срабатываем только если в зону зашел Игрок
        if (other.CompareTag("Player"))
        {
            // Проверяем, не сработал ли триггер ранее (если включена галочка)
            if (triggerOnce && hasTriggered) return;

            // Sound plays even when no animator or animation name is set, so the trigger can be
            // used as a pure sound zone.
            if (audioSource != null && triggerSound != null)
            {
                audioSource.PlayOneShot(triggerSound, soundVolume);
            }

            // Проходимся по всем назначенным аниматорам и проигрываем анимацию
            foreach (Animator anim in targetAnimators)
            {
                // Empty animator slots and an empty state name are skipped per animator rather
                // than aborting the loop.
                if (anim != null && !string.IsNullOrEmpty(animationName))
                {
                    // Запускаем анимацию по названию состояния
                    anim.Play(animationName);
                }
            }

            // Запоминаем, что триггер отработал
            hasTriggered = true;
        }
    }
}
