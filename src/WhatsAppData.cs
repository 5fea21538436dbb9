/*
 * Holds the phone's chat data: serializable message and session records, preloaded history set in
 * the inspector, and a persistent singleton that keeps chats keyed by contact ID. Preloaded chats
 * are built once in Awake. Received and sent messages share one path that creates a missing
 * session, appends the message and stamps the session with a rising tick. Each new message then
 * raises a static event carrying the contact ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ChatMessage
{
    public bool isMine;
    public LocalizedMessage messageText;
}

[Serializable]
public class ChatSession
{
    public string contactID;
    public string contactDisplayName;
    public List<ChatMessage> messages = new List<ChatMessage>();
    /// <summary>
    /// The manager's counter value at this chat's last change; a higher value means more recent.
    /// </summary>
    public long lastUpdateTick;
}

[Serializable]
public class PreloadedMessageData
{
    [Tooltip("Это сообщение отправлено ИГРОКОМ? (Будет справа)")]
    public bool isSentByPlayer;
    public LocalizedMessage messageText;
}

[Serializable]
public class PreloadedChatData
{
    public string contactID = "friend";
    public string contactName = "Друг";
    public PreloadedMessageData[] pastMessages;
}

public class PhoneDataManager : MonoBehaviour
{
    public static PhoneDataManager Instance;
    public Dictionary<string, ChatSession> allChats = new Dictionary<string, ChatSession>();

    [Header("История до начала игры")]
    [Tooltip("Здесь можно настроить диалоги, которые уже будут в телефоне на момент старта игры.")]
    public PreloadedChatData[] preloadedChats;

    /// <summary>
    /// Shared by preloading and new messages, so ticks keep rising across both.
    /// </summary>
    private long globalTickCounter = 0;
    public static event Action<string> OnMessageReceived;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Only the first instance survives scene loads; later copies destroy themselves, so
            // the preloaded history is added only once.
            DontDestroyOnLoad(gameObject);
            LoadPreloadedChats(); 
        }
        else Destroy(gameObject);
    }

    private void LoadPreloadedChats()
    {
        foreach (var preload in preloadedChats)
        {
            // Preload entries with the same contactID merge into one session that keeps the first
            // entry's display name.
            if (!allChats.ContainsKey(preload.contactID))
            {
                allChats[preload.contactID] = new ChatSession 
                { 
                    contactID = preload.contactID, 
                    contactDisplayName = preload.contactName 
                };
            }

            foreach (var msgData in preload.pastMessages)
            {
                allChats[preload.contactID].messages.Add(new ChatMessage
                {
                    isMine = msgData.isSentByPlayer,
                    messageText = msgData.messageText
                });
            }
            
            // Ticks follow the array order: with three preloaded chats, the last one gets tick 3
            // and counts as the most recent.
            globalTickCounter++;
            allChats[preload.contactID].lastUpdateTick = globalTickCounter;
        }
    }

    public void ReceiveMessage(string contactID, string contactName, LocalizedMessage message)
    {
        AddMessageToDatabase(contactID, contactName, message, false);
        OnMessageReceived?.Invoke(contactID);
    }

    public void SendPlayerMessage(string contactID, string contactName, LocalizedMessage message)
    {
        AddMessageToDatabase(contactID, contactName, message, true);
        OnMessageReceived?.Invoke(contactID);
    }

    private void AddMessageToDatabase(string id, string name, LocalizedMessage msg, bool isMine)
    {
        // A new contact takes the given name; for an existing contact the name argument is
        // ignored.
        if (!allChats.ContainsKey(id))
        {
            allChats[id] = new ChatSession { contactID = id, contactDisplayName = name };
        }
        allChats[id].messages.Add(new ChatMessage { isMine = isMine, messageText = msg });
        
        globalTickCounter++;
        allChats[id].lastUpdateTick = globalTickCounter;
    }
}
