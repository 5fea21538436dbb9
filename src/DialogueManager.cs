/*
 * Runs a branching, localized conversation window. StartDialogue opens the panel, either turns the
 * player toward the NPC's head or disables player control, then passes the first node to ShowNode.
 * ShowNode cancels any typing in progress, removes old buttons, picks the current language and
 * starts TypeSentence, which reveals the line letter by letter and then builds one button per
 * choice. A button runs the NPC's custom action, then shows the next node or calls EndDialogue,
 * which hides the panel, notifies the NPC and restores player control. Update and TypeSentence
 * share isTyping and skipClicks, so clicks made during typing speed it up or skip it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class DialogueManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. NPC triggers reach the manager through this field and do nothing
    /// while it is null.
    /// </summary>
    public static DialogueManager Instance;

    [Header("Настройки")]
    public float typeSpeed = 0.02f;

    [Header("Звук печатания")]
    public AudioSource audioSource;
    public AudioClip typeSound;
    /// <summary>
    /// The sound plays on every Nth non-space letter. With 2, it plays on letters 2, 4, 6 and so
    /// on.
    /// </summary>
    [Tooltip("Через сколько букв проигрывать звук (чтобы не раздражал)")]
    public int typeSoundFrequency = 2;
    [Range(0f, 1f)] public float typeSoundVolume = 0.5f;

    [Header("Ссылки на UI")]
    public GameObject dialoguePanel;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI dialogueText;
    public Transform buttonsContainer;
    public GameObject choiceButtonPrefab;

    private NPCDialogueTrigger currentNPC;
    /// <summary>
    /// Holds the buttons built for the current node, so ClearButtons can destroy them before the
    /// next node or at the end.
    /// </summary>
    private List<GameObject> activeButtons = new List<GameObject>();
    private bool isTyping;
    /// <summary>
    /// TypeSentence resets it to 0 for each sentence. A value of 1 halves the letter delay, and 2
    /// or more prints the rest of the sentence at once.
    /// </summary>
    private int skipClicks; // Счетчик кликов во время печатания

    private void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);

        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            // An AudioSource is always present after this, so the typing sound only needs a clip.
            if (audioSource == null) audioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    private void Start()
    {
        dialoguePanel.SetActive(false);
    }

    // Слушаем клики глобально по всей игре
    private void Update()
    {
        if (isTyping)
        {
            // Clicks are counted only while a sentence is printing.
            if (Input.GetMouseButtonDown(0))
            {
                skipClicks++; // Считаем каждый клик мыши
            }
        }
    }

    public void StartDialogue(DialogueNode startNode, NPCDialogueTrigger npc, Transform npcHead = null)
    {
        currentNPC = npc;
        dialoguePanel.SetActive(true);

        HorrorPlayerController player = FindObjectOfType<HorrorPlayerController>();
        if (player != null)
        {
            if (npcHead != null)
            {
                // With a head transform the player controller is told to look at it. Without one,
                // controls are simply switched off. EndDialogue calls SetControlState(true) in
                // both cases.
                player.StartDialogueLookAt(npcHead);
            }
            else
            {
                player.SetControlState(false);
            }
        }

        ShowNode(startNode);
    }

    public void ShowNode(DialogueNode node)
    {
        // Stops the previous TypeSentence, so it cannot keep writing into the text box or add its
        // buttons after the new node starts.
        StopAllCoroutines();
        ClearButtons();

        // Russian is used when there is no localization system in the scene.
        SupportedLanguage currentLang = SupportedLanguage.RU;
        if (LocalizationSystem.Instance != null)
        {
            currentLang = LocalizationSystem.Instance.currentLanguage;
        }

        // Берем только имя из ноды (голос мы выбираем глобально в каждой букве)
        nameText.text = node.characterName.GetText(currentLang);

        // The choices travel with the coroutine, so buttons appear only after the line has
        // finished typing.
        StartCoroutine(TypeSentence(node.dialogueText.GetText(currentLang), node.choices, currentLang));
    }

    // Печать с двойным скоростным ускорением
    IEnumerator TypeSentence(string sentence, DialogueChoice[] choices, SupportedLanguage lang)
    {
        isTyping = true;
        skipClicks = 0; // Сбрасываем счетчик в самом начале печатания новой фразы

        dialogueText.text = "";
        int charCount = 0;

        foreach (char letter in sentence.ToCharArray())
        {
            // Проверка двойного клика - мгновенно дописываем текст и выходим из цикла
            if (skipClicks >= 2)
            {
                // The skip path still falls through to ShowChoices after the loop.
                dialogueText.text = sentence;
                break;
            }

            dialogueText.text += letter;

            // Spaces are neither counted nor voiced. With frequency 2, "ab c" plays the sound only
            // on "b".
            if (letter != ' ' && typeSound != null && audioSource != null)
            {
                charCount++;
                if (charCount % typeSoundFrequency == 0)
                {
                    // Each sound gets a random pitch between 0.9 and 1.1. The pitch stays set on
                    // the shared AudioSource afterwards.
                    audioSource.pitch = Random.Range(0.9f, 1.1f);
                    audioSource.PlayOneShot(typeSound, typeSoundVolume);
                }
            }

            // Бег ПО ОДНОМУ клику (без возможности ускорить до максимума, но заметно быстрее)
            float currentDelay = skipClicks == 1 ? (typeSpeed / 2f) : typeSpeed;

            // With typeSpeed 0.02, one click makes each letter wait 0.01 s. The click count is
            // read once per letter, so a click takes effect from the next letter.
            yield return new WaitForSeconds(currentDelay);
        }

        // Оба способа (разгон через буквы или двойной клик) заканчиваются здесь
        isTyping = false;
        ShowChoices(choices, lang);
    }

    void ShowChoices(DialogueChoice[] choices, SupportedLanguage lang)
    {
        // A node with no choices gets a single "..." button with no next node and no action, so
        // clicking it ends the dialogue.
        if (choices == null || choices.Length == 0)
        {
            CreateButton("...", null, "");
            return;
        }

        foreach (DialogueChoice choice in choices)
        {
            CreateButton(choice.choiceText.GetText(lang), choice.nextNode, choice.customActionID);
        }
    }

    private void CreateButton(string text, DialogueNode nextNode, string actionID)
    {
        // The prefab needs a TextMeshProUGUI in its children and a Button on its root.
        GameObject btnObj = Instantiate(choiceButtonPrefab, buttonsContainer);
        activeButtons.Add(btnObj);

        TextMeshProUGUI textComp = btnObj.GetComponentInChildren<TextMeshProUGUI>();
        textComp.text = text;

        Button btnComp = btnObj.GetComponent<Button>();
        btnComp.onClick.AddListener(() => OnChoiceSelected(nextNode, actionID));
    }

    private void OnChoiceSelected(DialogueNode nextNode, string actionID)
    {
        // The action runs before navigation, so its event fires even when the choice closes the
        // dialogue.
        if (!string.IsNullOrEmpty(actionID) && currentNPC != null)
        {
            currentNPC.TriggerCustomAction(actionID);
        }

        if (nextNode != null)
        {
            ShowNode(nextNode);
        }
        else
        {
            EndDialogue();
        }
    }

    private void ClearButtons()
    {
        foreach (GameObject btn in activeButtons)
        {
            Destroy(btn);
        }
        activeButtons.Clear();
    }

    public void EndDialogue()
    {
        StopAllCoroutines();
        ClearButtons();
        dialoguePanel.SetActive(false);

        // The NPC is notified before currentNPC is cleared. It then plays its end sound and
        // animations and raises its finished event.
        if (currentNPC != null)
        {
            currentNPC.OnDialogueEnded();
        }

        currentNPC = null;

        HorrorPlayerController player = FindObjectOfType<HorrorPlayerController>();
        if (player != null)
        {
            player.SetControlState(true);
        }
    }
}
