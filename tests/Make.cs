using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is global, as Unity's is: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds scenes as Unity's scene loading does (../shared/STANDIN.md) and plays the player's input.
static class Make
{
    // A fresh engine in the named level, with PlayerPrefs in a new temp file.
    public static void Scene(string name = "Level")
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt"));
        Engine.Reset();
        SceneManager.LoadScene(name);
        Engine.Frame();
    }

    // An object with T: inactive while its fields are set, then activated, so Awake and OnEnable see them.
    public static T Obj<T>(Action<T> setup = null, string name = null) where T : Component
    {
        GameObject go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    public static T Under<T>(Component parent, string name) where T : Component
    {
        T component = new GameObject(name).AddComponent<T>();
        component.transform.SetParent(parent.transform, false);
        return component;
    }

    // A trigger zone: T with a trigger BoxCollider of that size at center.
    public static T Zone<T>(Vector3 center, float size, Action<T> setup = null) where T : Component => Obj<T>(z =>
    {
        BoxCollider box = z.GetComponent<BoxCollider>() ?? z.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = Vector3.one * size;
        z.transform.position = center;
        setup?.Invoke(z);
    });

    public static TextMeshProUGUI Text(string name = "Text") => new GameObject(name).AddComponent<TextMeshProUGUI>();

    public static Transform Point(float x, float z)
    {
        Transform point = new GameObject("Point").transform;
        point.position = new Vector3(x, 0f, z);
        return point;
    }

    public static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false);

    public static bool Played(string clip) => AudioSource.playLog.Any(c => c.name == clip);

    // Texts in the order RU, EN, ES, DE, FR.
    public static LocalizedMessage Message(params string[] texts) => new LocalizedMessage
    {
        translations = texts.Select((t, i) => new LocalizedTranslation { language = (SupportedLanguage)i, text = t }).ToArray()
    };

    public static LocalizedThought Thought(string ru) => new LocalizedThought
    {
        translations = new[] { new ThoughtTranslation { language = SupportedLanguage.RU, text = ru } }
    };

    // The task list on screen, with these tasks.
    public static TaskManager Tasks(params GameTask[] tasks) => Obj<TaskManager>(t =>
    {
        t.taskListText = Text("Tasks");
        t.tasks = new List<GameTask>(tasks);
    });

    public static GameTask Task(string id, bool active, params string[] texts) => new GameTask { taskID = id, isActive = active, taskDescription = Message(texts) };

    public static LocalizationSystem Language(SupportedLanguage language) => Obj<LocalizationSystem>(l => l.currentLanguage = language);

    public static PlayerThoughtsSystem Thoughts() => Obj<PlayerThoughtsSystem>(t => t.thoughtText = Text("Thought"));

    public static ScreenFader Fader(float duration) => Obj<ScreenFader>(f =>
    {
        f.fadeGroup = f.gameObject.AddComponent<CanvasGroup>();
        f.fadeDuration = duration;
    });

    // The player tagged Player, with its camera (MainCamera) as a child and PlayerInteraction.
    public static HorrorPlayerController Player(Vector3 position) => Obj<HorrorPlayerController>(p =>
    {
        p.tag = "Player";
        p.transform.position = position;
        p.playerCamera = Under<Camera>(p, "Camera");
        p.playerCamera.tag = "MainCamera";
        p.playerCamera.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        p.gameObject.AddComponent<PlayerInteraction>().playerCamera = p.playerCamera;
    }, "Player");

    // The dialogue window, with its choice button prefab (a Button with a label).
    public static DialogueManager Dialogues() => Obj<DialogueManager>(d =>
    {
        d.dialoguePanel = new GameObject("DialoguePanel");
        d.nameText = Text("Name");
        d.dialogueText = Text("Line");
        d.buttonsContainer = new GameObject("Choices").transform;
        d.choiceButtonPrefab = Engine.Prefab(new GameObject("Choice"));
        d.choiceButtonPrefab.AddComponent<Button>();
        Text("Label").transform.SetParent(d.choiceButtonPrefab.transform);
    });

    public static DialogueNode Node(string speaker, string line, params DialogueChoice[] choices)
    {
        DialogueNode node = ScriptableObject.CreateInstance<DialogueNode>();
        node.characterName = new LocalizedText { ru = speaker };
        node.dialogueText = new LocalizedText { ru = line };
        node.choices = choices;
        return node;
    }

    public static Button Choice(DialogueManager dialogues, int index) => dialogues.buttonsContainer.GetChild(index).GetComponent<Button>();

    public static void Click()
    {
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
    }

    public static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Frame();
        Input.SetKey(key, false);
    }

    // What the game wrote to the console while action ran.
    public static string Log(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return log.ToString();
    }

    public static float Yaw(Transform t) => Mathf.DeltaAngle(0f, t.eulerAngles.y);
}
