/*
 * Builds a phone UI and a chat store from plain objects, then drives them through key presses,
 * button clicks and message calls. Phone fills in every field the UI reads, including the contact
 * and bubble prefabs. Chats seeds the store with preloaded conversations, and Bubble reads back
 * the text of one shown message. The first test follows one session in order: open with Tab, read
 * the contact list, open a chat, receive messages with popups, close the phone, then receive again
 * after the phone object is disabled and re-enabled. The second test covers a zone that sends a
 * timed sequence of messages.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhoneTests
{
    // The phone UI as the scene holds it, with its contact and bubble prefabs.
    public static PhoneUIManager Phone(HorrorPlayerController player) => Make.Obj<PhoneUIManager>(p =>
    {
        // Opening and closing the phone passes control away from this player and back, which the
        // tests read through canControl.
        p.playerController = player;
        p.phoneRect = new GameObject("Phone").AddComponent<RectTransform>();
        // The slide-in check expects the phone to rise from this y of -500 to about 0.
        p.hiddenPos = new Vector2(0f, -500f);
        p.contactListScreen = new GameObject("ContactList");
        p.chatRoomScreen = new GameObject("ChatRoom");
        p.contactsContentParent = new GameObject("Contacts").transform;
        p.chatContentParent = new GameObject("Messages").transform;
        p.currentChatNameText = Make.Text("ChatName");
        p.chatScrollRect = new GameObject("Scroll").AddComponent<ScrollRect>();
        p.popupGroup = new GameObject("Popup").AddComponent<CanvasGroup>();
        p.popupSenderText = Make.Text("Sender");
        p.popupMessageText = Make.Text("PopupText");
        // Popup text is cut to this many characters plus "...": "Завтра можеш" is the first 12
        // characters of the boss message.
        p.maxPopupLength = 12;
        // Each popup stays up about one second, so a second queued popup appears only after the
        // first one ends.
        p.popupDuration = 1f;
        p.audioSource = p.gameObject.AddComponent<AudioSource>();
        p.notificationSound = Make.Clip("ping");

        p.contactButtonPrefab = Engine.Prefab(new GameObject("Contact")).AddComponent<ContactButtonUI>();
        p.contactButtonPrefab.contactNameText = Make.Under<TextMeshProUGUI>(p.contactButtonPrefab, "Name");
        p.contactButtonPrefab.lastMessagePreviewText = Make.Under<TextMeshProUGUI>(p.contactButtonPrefab, "Preview");
        p.contactButtonPrefab.openChatButton = p.contactButtonPrefab.gameObject.AddComponent<Button>();
        p.incomingBubblePrefab = Engine.Prefab(new GameObject("Incoming")).AddComponent<ChatBubbleUI>();
        p.incomingBubblePrefab.messageText = Make.Under<TextMeshProUGUI>(p.incomingBubblePrefab, "Text");
        p.outgoingBubblePrefab = Engine.Prefab(new GameObject("Outgoing")).AddComponent<ChatBubbleUI>();
        p.outgoingBubblePrefab.messageText = Make.Under<TextMeshProUGUI>(p.outgoingBubblePrefab, "Text");
    });

    public static PhoneDataManager Chats(params PreloadedChatData[] chats) => Make.Obj<PhoneDataManager>(d => d.preloadedChats = chats);

    /// <summary>
    /// The index follows sibling order under the message parent, so 0 is the oldest bubble shown.
    /// </summary>
    public static string Bubble(PhoneUIManager phone, int index) => phone.chatContentParent.GetChild(index).GetComponent<ChatBubbleUI>().messageText.text;

    [Fact]
    public void PhoneOpensWithTabListsChatsNewestFirstShowsAChatAndPopsUpIncomingMessages()
    {
        Make.Scene();
        Make.Language(SupportedLanguage.RU);
        HorrorPlayerController player = Make.Player(Vector3.zero);
        Chats(
            new PreloadedChatData { contactID = "mom", contactName = "Мама", pastMessages = new[] { new PreloadedMessageData { messageText = Make.Message("Сынок, не забудь купить хлеб") } } },
            new PreloadedChatData { contactID = "friend", contactName = "Друг", pastMessages = new[] { new PreloadedMessageData { isSentByPlayer = true, messageText = Make.Message("Йо") } } });
        PhoneUIManager phone = Phone(player);
        // Lets start-up run before the first key press.
        Engine.Run(0.2f);

        Make.Press(KeyCode.Tab);
        Assert.False(player.canControl);
        Engine.Run(1f);
        // After one second the phone has slid up from hiddenPos to within 5 units of y 0.
        Assert.InRange(phone.phoneRect.anchoredPosition.y, -5f, 0f);
        Transform contacts = phone.contactsContentParent;
        Assert.Equal(2, contacts.childCount);
        // The chat listed second in the preloaded data comes first here, so the list puts the
        // later chat on top.
        ContactButtonUI friend = contacts.GetChild(0).GetComponent<ContactButtonUI>(), mom = contacts.GetChild(1).GetComponent<ContactButtonUI>();
        Assert.Equal("Друг", friend.contactNameText.text);
        Assert.Equal("Йо", friend.lastMessagePreviewText.text);
        // The preview keeps the first 20 characters and adds "...", while the short "Йо" is shown
        // whole.
        Assert.Equal("Сынок, не забудь куп...", mom.lastMessagePreviewText.text);

        mom.openChatButton.onClick.Invoke();
        Engine.Frame();
        Assert.True(phone.chatRoomScreen.activeSelf);
        Assert.False(phone.contactListScreen.activeSelf);
        Assert.Equal("Мама", phone.currentChatNameText.text);
        Assert.Equal("Сынок, не забудь купить хлеб", Bubble(phone, 0));

        // The boss chat is neither preloaded nor open, so it only raises a popup, while the mom
        // message goes into the open chat.
        PhoneDataManager.Instance.ReceiveMessage("boss", "Начальник", Make.Message("Завтра можешь не приходить"));
        PhoneDataManager.Instance.ReceiveMessage("mom", "Мама", Make.Message("Где ты?"));
        Engine.Frame();
        Assert.Equal("Начальник", phone.popupSenderText.text);
        Assert.Equal("Завтра можеш...", phone.popupMessageText.text);
        Assert.True(Make.Played("ping"));
        // Only the mom message adds a bubble to the open chat, so it holds the old message plus
        // "Где ты?".
        Assert.Equal(2, phone.chatContentParent.childCount);
        Assert.Equal("Где ты?", Bubble(phone, 1));
        Engine.Run(0.5f);
        // Halfway through the one-second popup, it is fully visible.
        Assert.Equal(1f, phone.popupGroup.alpha);

        // When the boss popup ends, the queued mom popup follows, and each received message has
        // played the ping once.
        Engine.Run(1.6f);
        Assert.Equal("Мама", phone.popupSenderText.text);
        Assert.Equal("Где ты?", phone.popupMessageText.text);
        Assert.Equal(2, AudioSource.playLog.FindAll(c => c.name == "ping").Count);

        Make.Press(KeyCode.Tab);
        Assert.True(player.canControl);

        // Toggling the object checks that popups still appear after the component has been
        // disabled and enabled again.
        phone.gameObject.SetActive(false);
        phone.gameObject.SetActive(true);
        PhoneDataManager.Instance.ReceiveMessage("boss", "Начальник", Make.Message("Ау"));
        Engine.Run(0.5f);
        Assert.Equal("Ау", phone.popupMessageText.text);
    }

    [Fact]
    public void MessageZoneSendsItsMessagesInOrderThenThoughtTasksAndEventAndIsGone()
    {
        Make.Scene();
        HorrorPlayerController player = Make.Player(Vector3.zero);
        PhoneDataManager chats = Chats();
        PlayerThoughtsSystem thoughts = Make.Thoughts();
        TaskManager tasks = Make.Tasks(Make.Task("read", true, "Прочитать"), Make.Task("go", false, "Идти домой"));
        // Counts onSequenceFinished calls, which must come to exactly one.
        int finished = 0;
        MessageTrigger zone = Make.Zone<MessageTrigger>(new Vector3(0f, 0f, 5f), 2f, m =>
        {
            // Each item waits 0.5 s after the one before, so the messages land about 0.5, 1.0 and
            // 1.5 s after entry, and the thought follows 0.5 s later.
            m.messageSequence = new[]
            {
                new MessageSequenceItem { messageText = Make.Message("Ты где?"), delayBeforeSend = 0.5f },
                new MessageSequenceItem { isSentByPlayer = true, messageText = Make.Message("Иду"), delayBeforeSend = 0.5f },
                new MessageSequenceItem { fromAnotherContact = true, specificContactID = "unknown", specificContactName = "Неизвестный", messageText = Make.Message("Я тебя вижу"), delayBeforeSend = 0.5f }
            };
            m.triggerThoughtAfter = true;
            m.delayBeforeThought = 0.5f;
            m.thoughtToPlay = Make.Thought("Кто это?");
            m.taskToActivate = "go";
            m.taskToComplete = "read";
            m.onSequenceFinished.AddListener(() => finished++);
        });
        Engine.Frame();

        // Moving the player into the 2-unit zone at z 5 starts the sequence.
        player.transform.position = new Vector3(0f, 0f, 5f);
        Engine.Run(0.4f);
        Assert.Empty(chats.allChats);
        Engine.Run(0.2f);
        // The zone names no contact, yet the first message lands in the chat "mom", named "Мама".
        Assert.Equal("Мама", chats.allChats["mom"].contactDisplayName);
        Assert.Single(chats.allChats["mom"].messages);
        Engine.Run(0.5f);
        Assert.True(chats.allChats["mom"].messages[1].isMine);
        // A fromAnotherContact item goes to its own contact, and that chat does not exist until
        // its message arrives.
        Assert.False(chats.allChats.ContainsKey("unknown"));
        Engine.Run(0.5f);
        Assert.Equal("Я тебя вижу", chats.allChats["unknown"].messages[0].messageText.GetText(SupportedLanguage.RU));
        Assert.Equal(0, finished);

        Engine.Run(0.5f);
        Assert.Equal("Кто это?", thoughts.thoughtText.text);
        Assert.True(tasks.IsTaskActive("go"));
        Assert.True(tasks.IsTaskCompleted("read"));
        Assert.Equal(1, finished);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the zone
        // removed itself after finishing.
        Assert.True(zone == null);
    }
}
