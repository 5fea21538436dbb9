/*
 * Each test builds a fresh scene with a player at the origin and one interactable placed in front
 * of the camera by Thing. It advances one frame, clicks or presses keys, and checks counters,
 * thoughts, the task list, sounds, scene names and fader alpha. The tests cover plain use, a
 * backpack pickup that moves the task list on, a door locked by a task, an object that must be
 * knocked on first, an object gated by two tasks, and a knock trigger that hands over to a real
 * door. Timed checks pair the durations set in setup with the seconds passed to Engine.Run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class InteractTests
{
    // The player stands at the origin looking along +z; the thing is in front of the camera.
    static readonly Vector3 InReach = new Vector3(0f, 1.6f, 2f);

    /// <summary>
    /// Builds the component inside Make.Obj's inactive phase, so the collider and position are in
    /// place before Awake and OnEnable run. The caller's setup runs last, so it can add more
    /// components or override the position. The camera sits at local (0, 1.6, 0), so InReach is 2
    /// units straight ahead at eye height.
    /// </summary>
    static T Thing<T>(System.Action<T> setup = null) where T : Component => Make.Obj<T>(t =>
    {
        t.gameObject.AddComponent<BoxCollider>();
        t.transform.position = InReach;
        setup?.Invoke(t);
    });

    [Fact]
    public void ClickOrEUsesEveryEnabledInteractableInReachButNotWithoutControl()
    {
        Make.Scene();
        HorrorPlayerController player = Make.Player(Vector3.zero);
        int used = 0, disabledUsed = 0;
        // The second InteractableObject shares the first one's GameObject and collider but is
        // disabled, so a hit on that collider must reach only the enabled one.
        InteractableObject thing = Thing<InteractableObject>(i =>
        {
            i.playPlayerPickupAnim = false;
            i.onInteract.AddListener(() => used++);
            InteractableObject off = i.gameObject.AddComponent<InteractableObject>();
            off.onInteract.AddListener(() => disabledUsed++);
            off.enabled = false;
        });
        // One frame lets the new objects start before any input arrives.
        Engine.Frame();

        Make.Click();
        Make.Press(KeyCode.E);
        // A click and an E press each count once, giving 2, while the disabled component stays at
        // 0.
        Assert.Equal(2, used);
        Assert.Equal(0, disabledUsed);

        // Control is restored before the next click, so the last check tests distance alone.
        player.SetControlState(false);
        Make.Click();
        player.SetControlState(true);
        // At z = 4 the object is 4 units ahead, out of reach, so used stays at 2.
        thing.transform.position = new Vector3(0f, 1.6f, 4f);
        Make.Click();
        Assert.Equal(2, used);
    }

    [Fact]
    public void BackpackCompletesItsTaskActivatesTheNextSaysAThoughtAndIsGone()
    {
        Make.Scene();
        Make.Player(Vector3.zero);
        PlayerThoughtsSystem thoughts = Make.Thoughts();
        // Only the first task starts active, so the list shows just its line until the pickup.
        TaskManager tasks = Make.Tasks(Make.Task("find_backpack", true, "Найти рюкзак"), Make.Task("escape_door", false, "Выбраться"));
        InteractableBackpack backpack = Thing<InteractableBackpack>(b => b.thoughtWhenPicked = Make.Thought("Вот он."));
        Engine.Frame();
        Assert.Equal("Найти рюкзак", tasks.taskListText.text);

        Make.Click();
        Engine.Frame();
        // The completed task is wrapped in <s> strike tags, and the next task, now active, follows
        // on a new line.
        Assert.Equal("<s>Найти рюкзак</s>\nВыбраться", tasks.taskListText.text);
        Assert.Equal("Вот он.", thoughts.thoughtText.text);
        // Unity's overloaded == treats a destroyed object as null, so this checks the backpack was
        // destroyed.
        Assert.True(backpack == null);
    }

    [Fact]
    public void LevelDoorIsLockedUntilItsTaskIsDoneThenLoadsItsScene()
    {
        // Starting in Level_01 lets the test tell the door's target, Level_02, apart from the
        // current scene.
        Make.Scene("Level_01");
        Make.Player(Vector3.zero);
        PlayerThoughtsSystem thoughts = Make.Thoughts();
        TaskManager tasks = Make.Tasks(Make.Task("find_backpack", true, "Найти рюкзак"));
        Thing<InteractableDoor>(d => d.lockedThought = Make.Thought("Без рюкзака не пойду."));
        Engine.Frame();

        Make.Click();
        Engine.Frame();
        Assert.Equal("Без рюкзака не пойду.", thoughts.thoughtText.text);
        Assert.Equal("Level_01", SceneManager.GetActiveScene().name);

        // No frame passes after this click, so the load and the cursor unlock are expected within
        // the click's own frame.
        tasks.CompleteTask("find_backpack");
        Make.Click();
        Assert.Equal("Level_02", SceneManager.GetActiveScene().name);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void ObjectKnocksFirstThenTogglesPlaysFadesInAndOutAndSaysItsThought()
    {
        Make.Scene();
        Make.Player(Vector3.zero);
        PlayerThoughtsSystem thoughts = Make.Thoughts();
        ScreenFader fader = Make.Fader(0.3f);
        GameObject lamp = new GameObject("Lamp");
        Animator door = new GameObject("DoorHinge").AddComponent<Animator>();
        int used = 0;
        Thing<InteractableObject>(i =>
        {
            i.requireKnockFirst = true;
            i.knockSound = Make.Clip("knock");
            i.knockResponseDelay = 0.5f;
            i.olegResponseThought = Make.Thought("Да-да, заходите!");
            i.objectsToToggle = new[] { lamp };
            i.animatorsToToggle = new[] { door };
            i.successSound = Make.Clip("open");
            i.triggerThought = true;
            i.thoughtOnSuccess = Make.Thought("Тут темно.");
            i.triggerScreenFade = true;
            i.blackScreenDuration = 0.5f;
            i.onInteract.AddListener(() => used++);
        });
        Engine.Frame();

        // The first click only knocks; the second lands inside the 0.5 s response delay and must
        // not use the object.
        Make.Click();
        Assert.True(Make.Played("knock"));
        Make.Click();
        Assert.Equal(0, used);
        Engine.Run(0.5f);
        Assert.Equal("Да-да, заходите!", thoughts.thoughtText.text);

        Engine.Run(1.6f);
        Make.Click();
        Assert.Equal(1, used);
        Assert.True(Make.Played("open"));
        // A new GameObject starts active, so the toggle switches the lamp off, while the hinge
        // animator gets IsOpen set.
        Assert.False(lamp.activeSelf);
        Assert.True(door.GetBool("IsOpen"));
        Assert.Equal("Тут темно.", thoughts.thoughtText.text);
        // With a 0.3 s fade and 0.5 s of black, the screen is expected to be fully black at 0.5 s.
        // At 1.2 s it should be clear again, after the fade back that ends near 1.1 s.
        Engine.Run(0.5f);
        Assert.Equal(1f, fader.fadeGroup.alpha);
        Engine.Run(0.7f);
        Assert.Equal(0f, fader.fadeGroup.alpha);
    }

    [Fact]
    public void ObjectGatesOnAnActiveThenACompletedTaskThenFadesAndLoads()
    {
        Make.Scene("Level_01");
        Make.Player(Vector3.zero);
        PlayerThoughtsSystem thoughts = Make.Thoughts();
        ScreenFader fader = Make.Fader(0.3f);
        // talk starts inactive and key starts active but not done, so the first click fails on the
        // active-task check.
        TaskManager tasks = Make.Tasks(Make.Task("talk", false, "Поговорить"), Make.Task("key", true, "Найти ключ"));
        int used = 0;
        Thing<InteractableObject>(i =>
        {
            i.playPlayerPickupAnim = false;
            i.requireActiveTaskID = "talk";
            i.thoughtIfPremature = Make.Thought("Мне это сейчас не нужно.");
            i.requireCompletedTaskID = "key";
            i.thoughtIfLocked = Make.Thought("Заперто.");
            i.lockedSound = Make.Clip("locked");
            i.triggerScreenFade = true;
            i.loadSceneAfterFade = true;
            i.sceneToLoad = "Basement";
            i.onInteract.AddListener(() => used++);
        });
        Engine.Frame();

        Make.Click();
        Assert.Equal("Мне это сейчас не нужно.", thoughts.thoughtText.text);
        // A premature click plays nothing at all, not even the locked sound.
        Assert.Empty(AudioSource.playLog);

        tasks.ActivateTask("talk");
        Make.Click();
        Assert.Equal("Заперто.", thoughts.thoughtText.text);
        Assert.True(Make.Played("locked"));
        // With talk active but key not done, the object shows the locked thought and sound, and
        // onInteract is not raised.
        Assert.Equal(0, used);

        tasks.CompleteTask("key");
        Make.Click();
        Assert.Equal(1, used);
        // onInteract is raised at the click, but the load waits for the 0.3 s fade: still Level_01
        // at 0.2 s, Basement by 0.4 s.
        Engine.Run(0.2f);
        Assert.Equal("Level_01", SceneManager.GetActiveScene().name);
        Engine.Run(0.2f);
        Assert.Equal("Basement", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void KnockOnTheDoorGetsAReplyThenTheRealDoorOpensOnTheNextClick()
    {
        Make.Scene();
        Make.Player(Vector3.zero);
        PlayerThoughtsSystem thoughts = Make.Thoughts();
        Animator hinge = new GameObject("DoorHinge").AddComponent<Animator>();
        // The knock trigger and the real door share one GameObject. The door itself has no sounds
        // and only opens the hinge, so any sound in the log comes from the knock.
        Thing<DoorKnockTrigger>(k =>
        {
            k.knockSound = Make.Clip("knock");
            k.responseDelay = 1f;
            k.olegResponseThought = Make.Thought("Да-да, заходите!");
            k.realDoorInteractable = k.gameObject.AddComponent<InteractableObject>();
            k.realDoorInteractable.playPlayerPickupAnim = false;
            k.realDoorInteractable.animatorsToToggle = new[] { hinge };
        });
        Engine.Frame();

        Make.Click();
        Assert.True(Make.Played("knock"));
        Engine.Run(0.5f);
        // This click lands inside the 1 s response delay: the hinge stays shut and no second knock
        // is logged.
        Make.Click();
        Assert.False(hinge.GetBool("IsOpen"));
        Assert.Single(AudioSource.playLog);
        // The total of 0.5 + 0.6 = 1.1 s passes the 1 s delay, so the reply thought shows.
        Engine.Run(0.6f);
        Assert.Equal("Да-да, заходите!", thoughts.thoughtText.text);

        Make.Click();
        Assert.True(hinge.GetBool("IsOpen"));
        // The click after the reply is handled by the real door; it opens the hinge and adds no
        // sound.
        Assert.Single(AudioSource.playLog);
    }
}
