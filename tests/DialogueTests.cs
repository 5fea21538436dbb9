/*
 * xUnit checks of dialogue: NPCDialogueTrigger speakers started by a call, a click or proximity,
 * the DialogueManager panel with its typed lines and choice buttons, and the player losing and
 * regaining control and view. Each test builds its scene with Make and steps simulated time with
 * Engine.Run or Engine.Frame, so each assert reads the state at the time reached so far. The
 * conductor test also drives BusSequenceManager waypoints, hands off to the dialogue, returns
 * through onDialogueFinished, and uses a ScreenFader before the next scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using TMPro;
using Xunit;

public class DialogueTests
{
    [Fact]
    public void DialogueTypesLinesOffersChoicesRunsTheActionAndHandsControlAndCameraBack()
    {
        Make.Scene();
        HorrorPlayerController player = Make.Player(Vector3.zero);
        DialogueManager dialogues = Make.Dialogues();
        Animator body = new GameObject("OlegBody").AddComponent<Animator>();
        int keys = 0, finished = 0;
        const string greeting = "Привет, как дела у тебя сегодня?";
        NPCDialogueTrigger oleg = Make.Obj<NPCDialogueTrigger>(n =>
        {
            n.transform.position = new Vector3(3f, 0f, 3f);
            n.headTransform = n.transform;
            DialogueChoice fine = new DialogueChoice { choiceText = new LocalizedText { ru = "Нормально" }, nextNode = Make.Node("Олег", "Держи ключ."), customActionID = "GiveKey" };
            n.startingNode = Make.Node("Олег", greeting, fine);
            n.customActions = new[] { new DialogueAction { actionID = "GiveKey", onActionTriggered = new UnityEvent() } };
            n.customActions[0].onActionTriggered.AddListener(() => keys++);
            n.onDialogueFinished.AddListener(() => finished++);
            n.endAnimators = new[] { body };
            n.endAnimationName = "Sit";
        });
        Engine.Frame();

        oleg.TryStartDialogue();
        Engine.Run(0.1f);
        Assert.True(dialogues.dialoguePanel.activeSelf);
        Assert.Equal("Олег", dialogues.nameText.text);
        // After 0.1 s only part of the greeting is on screen, so the line is being typed out over
        // time.
        Assert.InRange(dialogues.dialogueText.text.Length, 2, 8);
        Assert.False(player.canControl);

        Make.Click();
        Engine.Frame();
        Make.Click();
        Engine.Run(0.05f);
        Assert.Equal(greeting, dialogues.dialogueText.text);
        Assert.Equal("Нормально", Make.Choice(dialogues, 0).GetComponentInChildren<TextMeshProUGUI>().text);
        Engine.Run(1f);
        // 45° is the heading from the player at the origin to Oleg's head at (3, 0, 3): atan2(3,
        // 3).
        Assert.InRange(Make.Yaw(player.transform), 44f, 46f);

        // The choice's customActionID "GiveKey" matches the DialogueAction, so its listener runs
        // at once, before any time passes.
        Make.Choice(dialogues, 0).onClick.Invoke();
        Assert.Equal(1, keys);
        Engine.Run(1f);
        Assert.Equal("Держи ключ.", dialogues.dialogueText.text);
        // The follow-up node lists no choices, yet one button is shown.
        Assert.Equal(1, dialogues.buttonsContainer.childCount);

        // Clicking the lone button ends the talk at once. The panel closes, onDialogueFinished
        // fires and the animator in endAnimators enters "Sit", all before time advances.
        Make.Choice(dialogues, 0).onClick.Invoke();
        Assert.False(dialogues.dialoguePanel.activeSelf);
        Assert.Equal(1, finished);
        Assert.True(body.GetCurrentAnimatorStateInfo(0).IsName("Sit"));
        Engine.Run(1.2f);
        Assert.True(player.canControl);
        // The view swings back to yaw 0, where it faced before the talk.
        Assert.InRange(Make.Yaw(player.transform), -1f, 1f);
    }

    [Fact]
    public void TurningToASecondSpeakerStillHandsBackControlAndTheFirstView()
    {
        Make.Scene();
        HorrorPlayerController player = Make.Player(Vector3.zero);
        DialogueManager dialogues = Make.Dialogues();
        NPCDialogueTrigger Speaker(float x) => Make.Obj<NPCDialogueTrigger>(n =>
        {
            n.transform.position = new Vector3(x, 0f, 3f);
            n.headTransform = n.transform;
            n.startingNode = Make.Node("Олег", "Привет");
        });
        NPCDialogueTrigger oleg = Speaker(3f), vera = Speaker(-3f);
        Engine.Frame();

        oleg.TryStartDialogue();
        Engine.Run(1.2f);
        vera.TryStartDialogue();
        Engine.Run(1.2f);
        // Vera at (-3, 0, 3) lies at atan2(-3, 3) = -45° from the origin.
        Assert.InRange(Make.Yaw(player.transform), -46f, -44f);

        dialogues.EndDialogue();
        Engine.Run(1.2f);
        Assert.True(player.canControl);
        // The view returns to yaw 0, as it was before Oleg's talk, not to the 45° it held when
        // Vera's talk began.
        Assert.InRange(Make.Yaw(player.transform), -1f, 1f);
    }

    [Fact]
    public void ConductorChecksBothPassengersFacesThePlayerTalksThenLeavesAndTheSceneFades()
    {
        Make.Scene("Part_3");
        Make.Player(new Vector3(3f, 0f, 6f));
        DialogueManager dialogues = Make.Dialogues();
        ScreenFader fader = Make.Fader(0.5f);
        Animator animator = new GameObject("ConductorBody").AddComponent<Animator>();
        NPCDialogueTrigger talk = Make.Obj<NPCDialogueTrigger>(n => n.startingNode = Make.Node("Кондуктор", "Билет!"), "Conductor");
        BusSequenceManager bus = Make.Obj<BusSequenceManager>(b =>
        {
            b.conductor = talk.transform;
            b.conductorAnimator = animator;
            b.waypointPassenger1 = Make.Point(0f, 2f);
            b.waypointPassenger2 = Make.Point(0f, 4f);
            b.waypointPlayer = Make.Point(0f, 6f);
            b.waypointExit = Make.Point(0f, -4f);
            b.moveSpeed = 4f;
            b.ticketCheckDuration = 0.5f;
            b.delayBeforeDialogue = 0.2f;
            b.dialogueTrigger = talk;
            b.delayBeforeSceneLoad = 0.5f;
            // This listener is what lets the conductor walk out once the talk closes.
            talk.onDialogueFinished.AddListener(b.OnDialogueEnded);
        });

        // The conductor's stops come in order: waypointPassenger1 at z 2, waypointPassenger2 at z
        // 4, then waypointPlayer at z 6. Each step is 2 units, 0.5 s at moveSpeed 4.
        Engine.Run(1.2f);
        Assert.InRange(Vector3.Distance(new Vector3(0f, 0f, 2f), talk.transform.position), 0f, 0.1f);
        Assert.InRange(Make.Yaw(talk.transform), 44f, 46f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Engine.Run(1.5f);
        Assert.InRange(Vector3.Distance(new Vector3(0f, 0f, 4f), talk.transform.position), 0f, 0.1f);
        Assert.InRange(Make.Yaw(talk.transform), -46f, -40f);
        Assert.False(dialogues.dialoguePanel.activeSelf);

        Engine.Run(2f);
        Assert.True(dialogues.dialoguePanel.activeSelf);
        Assert.InRange(Vector3.Distance(new Vector3(0f, 0f, 6f), talk.transform.position), 0f, 0.1f);
        // From (0, 0, 6) the player at (3, 0, 6) lies straight along +x, so the yaw is 90°.
        Assert.InRange(Make.Yaw(talk.transform), 87f, 91f);

        Engine.Run(0.5f);
        Make.Choice(dialogues, 0).onClick.Invoke();
        // From (0, 6) to the exit at (0, -4) is 10 units, 2.5 s at moveSpeed 4. So by 3.2 s the
        // conductor has arrived, the fade is under way and the scene has not yet changed.
        Engine.Run(3.2f);
        Assert.InRange(Vector3.Distance(new Vector3(0f, 0f, -4f), talk.transform.position), 0f, 0.1f);
        Assert.InRange(fader.fadeGroup.alpha, 0.1f, 0.9f);
        Assert.Equal("Part_3", SceneManager.GetActiveScene().name);
        Engine.Run(0.5f);
        // After delayBeforeSceneLoad of 0.5 s more, the active scene is no longer Part_3.
        Assert.Equal("Part_3 1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NpcTalksWhenClickedAndOnceWhenThePlayerComesClose()
    {
        Make.Scene();
        HorrorPlayerController player = Make.Player(Vector3.zero);
        DialogueManager dialogues = Make.Dialogues();
        Make.Obj<NPCDialogueTrigger>(n =>
        {
            n.transform.position = new Vector3(0f, 1.6f, 2f);
            n.startingNode = Make.Node("Олег", "Чего тебе?");
        });
        Make.Obj<NPCDialogueTrigger>(n =>
        {
            // Making this a trigger lets the Physics stub report overlaps with it as trigger
            // contacts.
            n.GetComponent<BoxCollider>().isTrigger = true;
            n.transform.position = new Vector3(10f, 0f, 0f);
            n.triggerOnClick = false;
            n.triggerOnProximity = true;
            n.startingNode = Make.Node("Сосед", "Стой!");
        });
        Engine.Frame();

        // The first NPC stands 2 units ahead of the player at eye height, (0, 1.6, 2), where the
        // click can reach it.
        Make.Click();
        Engine.Run(0.5f);
        Assert.Equal("Олег", dialogues.nameText.text);
        Make.Choice(dialogues, 0).onClick.Invoke();
        Engine.Run(1.5f);
        Assert.True(player.canControl);

        player.transform.position = new Vector3(10f, 0f, 0f);
        Engine.Run(0.5f);
        Assert.True(dialogues.dialoguePanel.activeSelf);
        Assert.Equal("Сосед", dialogues.nameText.text);
        Make.Choice(dialogues, 0).onClick.Invoke();
        player.transform.position = Vector3.zero;
        // After 1.5 s away and a return, the panel stays shut: proximity starts this talk only
        // once.
        Engine.Run(1.5f);
        player.transform.position = new Vector3(10f, 0f, 0f);
        Engine.Run(0.5f);
        Assert.False(dialogues.dialoguePanel.activeSelf);
    }
}
