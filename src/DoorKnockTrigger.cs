using UnityEngine;
using System.Collections;

/// <summary>
/// Stands in for the door until the player knocks, then hands interaction to the real door script.
/// </summary>
public class DoorKnockTrigger : MonoBehaviour, IInteractable
{
    [Header("Настройки звука стука")]
    public AudioClip knockSound;
    [Range(0f, 1f)]
    public float knockVolume = 1f;

    [Header("Настройки ответа Олега")]
    [Tooltip("Задержка в секундах перед тем, как Олег ответит")]
    public float responseDelay = 2f;
    
    [Tooltip("Ассет мысли с фразой: '(За дверью) Да-да, заходите!'")]
    public LocalizedThought olegResponseThought;

    [Header("Ссылка на скрипт открытия двери")]
    [Tooltip("Перетащи сюда компонент InteractableObject, который висит на этой же двери")]
    public InteractableObject realDoorInteractable;

    private AudioSource audioSource;
    private bool hasKnocked = false;

    private void Start()
    {
        // Ищем или создаем аудиоисточник на объекте двери
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        // В самом начале отключаем настоящую дверь, чтобы её нельзя было открыть до стука
        if (realDoorInteractable != null)
        {
            // Disabled here so the door cannot be opened before the knock; it is enabled again
            // only at the end of KnockSequence.
            realDoorInteractable.enabled = false;
        }
    }

    // Метод, который вызывается при взаимодействии игрока с дверью
    public void Interact()
    {
        if (hasKnocked) return; // Если игрок уже постучал, игнорируем повторные клики
        // Set before the coroutine starts, so clicks during the response delay do not start a
        // second knock.
        hasKnocked = true;

        StartCoroutine(KnockSequence());
    }

    private IEnumerator KnockSequence()
    {
        // 1. Проигрываем звук стука на двери
        if (knockSound != null)
        {
            audioSource.PlayOneShot(knockSound, knockVolume);
        }

        // 2. Ждем заданное время (пока Олег встает)
        yield return new WaitForSeconds(responseDelay);

        // 3. Выводим мысль Олега, который отвечает с той стороны
        if (PlayerThoughtsSystem.Instance != null && olegResponseThought.translations != null && olegResponseThought.translations.Length > 0)
        {
            PlayerThoughtsSystem.Instance.ShowThought(olegResponseThought);
        }

        // 4. Разрешаем открыть дверь: включаем настоящий скрипт двери
        if (realDoorInteractable != null)
        {
            // Re-enabled even when the response thought could not be shown, so the door can never
            // stay locked.
            realDoorInteractable.enabled = true;
        }

        // 5. Отключаем триггер стука, чтобы он больше не мешал
        this.enabled = false;
    }
}
