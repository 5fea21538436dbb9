using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ContactButtonUI : MonoBehaviour
{
    public TextMeshProUGUI contactNameText;
    public TextMeshProUGUI lastMessagePreviewText;
    public Button openChatButton;

    [Header("Настройки текста")]
    [Tooltip("Максимальное количество символов для превью сообщения")]
    public int maxPreviewLength = 20; 

    private string myContactID;

    /// <summary>
    /// Fills one contact row; safe to call repeatedly because old click listeners are cleared
    /// first.
    /// </summary>
    public void Setup(ChatSession session, PhoneUIManager uiManager) 
    {
        myContactID = session.contactID;

        contactNameText.text = session.contactDisplayName;
        
        // An empty chat gets an empty preview.
        lastMessagePreviewText.text = "";
        if (session.messages.Count > 0)
        {
            // Получаем полный текст сообщения на текущем языке
            LocalizedMessage lastMsg = session.messages[session.messages.Count - 1].messageText;
            // The preview is taken once in the current language and is not refreshed on a later
            // language change.
            string preview = lastMsg.GetText(LocalizationSystem.Instance.currentLanguage);
            
            // Логика обрезания текста
            if (preview.Length > maxPreviewLength)
            {
                // Сохраняем первые maxPreviewLength символов и добавляем многоточие
                lastMessagePreviewText.text = preview.Substring(0, maxPreviewLength) + "...";
            }
            else
            {
                // Если сообщение короткое, выводим его полностью
                lastMessagePreviewText.text = preview;
            }
        }

        // Without clearing, re-running Setup on a reused button would open the chat several times
        // per click.
        openChatButton.onClick.RemoveAllListeners();
        openChatButton.onClick.AddListener(() => {
            // Captures the stored ID rather than the session, so the click looks the chat up by ID
            // at that moment.
            uiManager.OpenChatRoom(myContactID);
        });
    }
}
