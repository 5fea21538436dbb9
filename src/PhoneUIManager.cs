/*
 * Drives the phone UI: Update toggles it with toggleKey, switches player control and slides
 * phoneRect toward the visible or hidden position. New messages arrive through the static
 * PhoneDataManager.OnMessageReceived event; HandleNewMessage queues pop-ups for incoming ones and
 * refreshes whichever screen is open. The contact list and a single chat room are switched through
 * activeContactID, and both are rebuilt from PhoneDataManager's data by destroying and
 * re-instantiating their children. ProcessPopups shows queued pop-ups one at a time, with
 * isShowingPopup keeping a single run going.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PhoneUIManager : MonoBehaviour
{
    [Header("Управление телефоном")]
    public KeyCode toggleKey = KeyCode.Tab;
    public float slideSpeed = 10f;
    /// <summary>
    /// Seconds a pop-up stays fully visible, not counting its fades or the 0.5 s gap after it.
    /// </summary>
    public float popupDuration = 4f; 

    [Header("Связь с Игроком")]
    [Tooltip("Перетащи сюда игрока, чтобы телефон отключал ему управление и показывал мышку")]
    public HorrorPlayerController playerController;

    public RectTransform phoneRect;
    public Vector2 hiddenPos;  // Высунут снизу
    public Vector2 visiblePos; // Поднят вверх

    [Header("Экраны внутри телефона")]
    public GameObject contactListScreen; // ЭКРАН 1: Список чатов
    public GameObject chatRoomScreen;    // ЭКРАН 2: Переписка

    [Header("Экран: Список контактов")]
    public Transform contactsContentParent; // Куда спавнить кнопки контактов
    public ContactButtonUI contactButtonPrefab;

    [Header("Экран: Комната Чата")]
    public TextMeshProUGUI currentChatNameText; // Заголовок КОНКРЕТНОГО чата
    public Transform chatContentParent;         // Куда спавнить пузыри сообщений
    public ChatBubbleUI incomingBubblePrefab;   // Белый
    public ChatBubbleUI outgoingBubblePrefab;   // Синий
    public ScrollRect chatScrollRect;

    [Header("Popup Уведомления (Верх экрана)")]
    public CanvasGroup popupGroup;
    public TextMeshProUGUI popupSenderText;
    public TextMeshProUGUI popupMessageText;
    [Tooltip("Максимальное количество символов во всплывающем уведомлении")]
    public int maxPopupLength = 40;
    public AudioSource audioSource;
    public AudioClip notificationSound;

    private bool isPhoneOpen = false;
    /// <summary>
    /// Empty while the list screen is shown; HandleNewMessage refreshes the chat room only when
    /// this equals the incoming contact ID.
    /// </summary>
    private string activeContactID = ""; // К какому чату сейчас открыт доступ

    // Переменные для очереди всплывающих уведомлений
    private Queue<string> popupQueue = new Queue<string>();
    /// <summary>
    /// True while ProcessPopups runs, so HandleNewMessage starts a run only when none is going;
    /// OnDisable clears it because StopAllCoroutines ends the run early.
    /// </summary>
    private bool isShowingPopup = false;

    void Start()
    {
        if (phoneRect != null) phoneRect.anchoredPosition = hiddenPos;
        if (popupGroup != null) popupGroup.alpha = 0;
        // Deferred by 0.1 s; if PhoneDataManager.Instance is still null then, RefreshContactList
        // returns and the list stays empty until the next refresh.
        Invoke(nameof(ShowContactListScreen), 0.1f);
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the static event from calling this
        // manager while it is disabled.
        PhoneDataManager.OnMessageReceived += HandleNewMessage;
        // Очередь, прерванная выключением, показывается дальше
        if (popupQueue.Count > 0) StartCoroutine(ProcessPopups());
    }

    void OnDisable()
    {
        PhoneDataManager.OnMessageReceived -= HandleNewMessage;
        // Выключение останавливает показ уведомлений: снимаем флаг и прячем попап
        StopAllCoroutines();
        isShowingPopup = false;
        if (popupGroup != null) popupGroup.alpha = 0;
    }

    void Update()
    {
        // Если телефон открыт, а игрок включил диалог - закрываем телефон
        if (isPhoneOpen && playerController != null && playerController.isInDialogue)
        {
            // Only the flag flips; the slide below moves the phone away, and SetControlState is
            // not called here.
            isPhoneOpen = false;
        }

        // Открытие телефона
        if (Input.GetKeyDown(toggleKey))
        {
            // Если сейчас идет диалог — запрещаем открывать телефон
            if (playerController != null && playerController.isInDialogue)
            {
                // Returning from Update also skips this frame's slide step.
                return; // Игнорируем нажатие Tab
            }

            isPhoneOpen = !isPhoneOpen;

            if (playerController != null)
            {
                // Player control is off while the phone is open and back on when it closes.
                playerController.SetControlState(!isPhoneOpen);
            }

            if (isPhoneOpen)
            {
                // Rebuilds the list on opening only; whichever screen was active last stays
                // active.
                RefreshContactList();
            }
        }

        // Анимация выезда телефона
        if (phoneRect != null)
        {
            Vector2 targetPos = isPhoneOpen ? visiblePos : hiddenPos;
            // Lerp by deltaTime * slideSpeed covers a fixed share of the remaining distance each
            // frame, so the motion eases out: at 60 fps and speed 10, about 17% per frame.
            phoneRect.anchoredPosition = Vector2.Lerp(phoneRect.anchoredPosition, targetPos, Time.deltaTime * slideSpeed);
        }
    }

    // ==========================================
    // ЛОГИКА УВЕДОМЛЕНИЙ И ЭКРАНОВ
    // ==========================================
    
    void HandleNewMessage(string contactID)
    {
        if (PhoneDataManager.Instance == null) return;
        // Reads the newest message of the chat that changed; outgoing messages skip the pop-up but
        // still refresh open screens.
        ChatSession session = PhoneDataManager.Instance.allChats[contactID];
        if (session.messages.Count == 0) return;

        ChatMessage lastMsg = session.messages[session.messages.Count - 1];

        // Добавляем в очередь только входящие сообщения (от !isMine)
        if (!lastMsg.isMine)
        {
            popupQueue.Enqueue(contactID);
            if (!isShowingPopup)
            {
                StartCoroutine(ProcessPopups());
            }
        }

        // Если открыт список чатов, обновляем его, чтобы подвинулся наверх
        if (isPhoneOpen && contactListScreen != null && contactListScreen.activeSelf)
        {
            RefreshContactList();
        }

        // Если мы СЕЙЧАС смотрим в этот чат, обновляем переписку прямо здесь!
        if (isPhoneOpen && chatRoomScreen != null && chatRoomScreen.activeSelf && activeContactID == contactID)
        {
            RefreshChatRoom();
        }
    }

    // ==========================================
    // ЛОГИКА НАВИГАЦИИ ПО ЭКРАНАМ
    // ==========================================

    public void ShowContactListScreen()
    {
        if (contactListScreen != null) contactListScreen.SetActive(true);
        if (chatRoomScreen != null) chatRoomScreen.SetActive(false);
        activeContactID = "";
        RefreshContactList();
    }

    public void OpenChatRoom(string contactID)
    {
        activeContactID = contactID;

        if (contactListScreen != null) contactListScreen.SetActive(false);
        if (chatRoomScreen != null) chatRoomScreen.SetActive(true);

        RefreshChatRoom();
    }

    void RefreshContactList()
    {
        if (PhoneDataManager.Instance == null || contactsContentParent == null) return;

        // Counting down from the last child keeps indices valid while destroying.
        for (int i = contactsContentParent.childCount - 1; i >= 0; i--) Destroy(contactsContentParent.GetChild(i).gameObject);

        // Список чатов сортируем по времени, чтобы свежие были сверху
        var sortedChats = PhoneDataManager.Instance.allChats.Values.OrderByDescending(chat => chat.lastUpdateTick);
        
        // OrderByDescending puts the highest lastUpdateTick first, and its stable sort keeps
        // dictionary order for ties.
        foreach (var chat in sortedChats)
        {
            if (contactButtonPrefab != null)
            {
                ContactButtonUI btn = Instantiate(contactButtonPrefab, contactsContentParent);
                // Each button receives its chat session and this manager.
                btn.Setup(chat, this);
            }
        }
    }

    void RefreshChatRoom()
    {
        if (PhoneDataManager.Instance == null || chatContentParent == null) return;

        for (int i = chatContentParent.childCount - 1; i >= 0; i--) Destroy(chatContentParent.GetChild(i).gameObject);

        // Returns after clearing, so an unknown or empty ID leaves an empty chat room with the
        // previous title.
        if (!PhoneDataManager.Instance.allChats.ContainsKey(activeContactID)) return;
        ChatSession session = PhoneDataManager.Instance.allChats[activeContactID];

        if (currentChatNameText != null) currentChatNameText.text = session.contactDisplayName;

        foreach (var msg in session.messages)
        {
            ChatBubbleUI prefab = msg.isMine ? outgoingBubblePrefab : incomingBubblePrefab;
            if (prefab != null) Instantiate(prefab, chatContentParent).Setup(msg.messageText);
        }

        // StartCoroutine needs an active object, hence the check.
        if (gameObject.activeInHierarchy) StartCoroutine(ScrollToBottom());
    }

    /// <summary>
    /// Waits two frames so new bubbles get laid out, forces a canvas update, then sets position 0,
    /// which is the bottom of a ScrollRect.
    /// </summary>
    IEnumerator ScrollToBottom()
    {
        yield return null;
        yield return null;
        Canvas.ForceUpdateCanvases();
        if (chatScrollRect != null) chatScrollRect.verticalNormalizedPosition = 0f;
    }

    // === ЛОГИКА ОЧЕРЕДИ ВСПЛЫВАЮЩИХ УВЕДОМЛЕНИЙ ===
    IEnumerator ProcessPopups()
    {
        isShowingPopup = true;

        while (popupQueue.Count > 0)
        {
            // Entries whose chat is missing at display time are dropped without a pop-up.
            string contactID = popupQueue.Dequeue();
            
            // Проверяем, что данные чата существуют
            if (PhoneDataManager.Instance == null || !PhoneDataManager.Instance.allChats.ContainsKey(contactID))
            {
                continue;
            }

            ChatSession session = PhoneDataManager.Instance.allChats[contactID];

            // Reads the chat's newest message at display time, not at the moment the entry was
            // queued.
            ChatMessage lastMsg = session.messages[session.messages.Count - 1];

            // 1. Заполняем данные
            if (popupSenderText != null) popupSenderText.text = session.contactDisplayName;
            
            // Обрезаем текст, если он слишком длинный
            if (popupMessageText != null)
            {
                string fullText = lastMsg.messageText.GetText(LocalizationSystem.Instance.currentLanguage);
                // Cuts to maxPopupLength characters and appends three dots: with 40, a
                // 50-character text shows its first 40 plus "...".
                if (fullText.Length > maxPopupLength)
                {
                    popupMessageText.text = fullText.Substring(0, maxPopupLength) + "..."; // Обрезка с троеточием
                }
                else
                {
                    popupMessageText.text = fullText;
                }
            }

            // 2. Звук уведомления
            if (audioSource != null && notificationSound != null)
            {
                audioSource.PlayOneShot(notificationSound);
            }

            // 3. Постепенное появление (FadeIn)
            if (popupGroup != null)
            {
                while (popupGroup.alpha < 0.99f)
                {
                    // At 5 per second a fade from 0 takes about 0.2 s; the loop stops just under
                    // full and then snaps to 1.
                    popupGroup.alpha += Time.deltaTime * 5f;
                    yield return null;
                }
                popupGroup.alpha = 1f;
            }

            // 4. Висим на экране
            yield return new WaitForSeconds(popupDuration);

            // 5. Плавное скрытие (FadeOut)
            if (popupGroup != null)
            {
                // Same rate downward; the loop stops just above zero and then snaps to 0.
                while (popupGroup.alpha > 0.01f)
                {
                    popupGroup.alpha -= Time.deltaTime * 5f;
                    yield return null;
                }
                popupGroup.alpha = 0f;
            }

            // 6. Крошечная пауза перед следующим уведомлением в очереди
            yield return new WaitForSeconds(0.5f); 
        }

        // Reached only when the queue is empty; entries added during a wait are picked up by the
        // same loop.
        isShowingPopup = false;
    }
}
