/*
 * Checks language switching and task list text. Credits, the pause title, chat bubbles and a
 * visible tooltip must re-render as soon as LocalizationSystem changes language. The task list
 * must show progress, strike through finished tasks and list only active ones. Make.Message takes
 * its texts in the order RU, EN, ES, then two more with FR fifth, as the expected strings show.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class SystemsTests
{
    [Fact]
    public void CreditsTextIsInTheCurrentLanguageAndFollowsAChange()
    {
        Make.Scene("Credits");
        Make.Language(SupportedLanguage.EN);
        CreditsLocalizedText credits = Make.Obj<CreditsLocalizedText>(c => c.localizedMessage = Make.Message("Конец", "The End", "Fin", "Ende", "La Fin"));
        TextMeshProUGUI text = credits.GetComponent<TextMeshProUGUI>();
        Assert.Equal("The End", text.text);

        // No frame runs before the check, so the text updates inside SetLanguage.
        LocalizationSystem.Instance.SetLanguage(SupportedLanguage.FR);

        Assert.Equal("La Fin", text.text);
    }

    [Fact]
    public void ALanguageChangeReachesPauseTextsChatBubblesAndAShownTooltip()
    {
        Make.Scene();
        Make.Language(SupportedLanguage.RU);
        PauseMenu pause = Make.Obj<PauseMenu>(p => p.pauseTitleText = Make.Text("Title"));
        ChatBubbleUI bubble = Make.Obj<ChatBubbleUI>(b => b.messageText = Make.Text("Bubble"));
        TooltipUI tooltip = Make.Obj<TooltipUI>(t =>
        {
            t.tooltipText = Make.Text("Tooltip");
            t.canvasGroup = t.gameObject.AddComponent<CanvasGroup>();
        });
        Engine.Frame();
        bubble.Setup(Make.Message("Привет", "Hello", "Hola"));
        tooltip.ShowTooltip(Make.Message("Нажми E", "Press E", "Pulsa E"));
        Engine.Run(0.6f);
        // The pause title comes from PauseMenu itself, since the test gives it no text.
        Assert.Equal("Пауза", pause.pauseTitleText.text);
        Assert.Equal("Привет", bubble.messageText.text);

        LocalizationSystem.Instance.SetLanguage(SupportedLanguage.ES);

        Assert.Equal("Pausa", pause.pauseTitleText.text);
        Assert.Equal("Hola", bubble.messageText.text);
        // The tooltip has been visible for 0.6 s when the language changes, and its shown text
        // follows the change.
        Assert.Equal("Pulsa E", tooltip.tooltipText.text);
    }

    [Fact]
    public void ACountedTaskShowsItsProgressAndIsStruckThroughWhenDone()
    {
        Make.Scene();
        TaskManager tasks = Make.Tasks(Make.Task("trash", true, "Убрать мусор"));
        int collected = 0;
        TaskCounter counter = Make.Obj<TaskCounter>(c =>
        {
            c.taskIDToComplete = "trash";
            c.totalRequired = 3;
            c.onAllCollected.AddListener(() => collected++);
        });
        Engine.Frame();
        // The counter's progress is appended to the task name from the first frame on.
        Assert.Equal("Убрать мусор (0/3)", tasks.taskListText.text);

        counter.AddOne();
        counter.AddOne();
        Assert.Equal("Убрать мусор (2/3)", tasks.taskListText.text);
        Assert.Equal(0, collected);

        counter.AddOne();
        // Completion wraps the line in TextMeshPro <s> tags and fires onAllCollected once.
        Assert.Equal("<s>Убрать мусор (3/3)</s>", tasks.taskListText.text);
        Assert.True(tasks.IsTaskCompleted("trash"));
        Assert.Equal(1, collected);
    }

    [Fact]
    public void TaskListShowsOnlyActiveTasksAndIgnoresUnknownIds()
    {
        Make.Scene();
        Make.Language(SupportedLanguage.EN);
        TaskManager tasks = Make.Tasks(Make.Task("bag", true, "Найти рюкзак", "Find the backpack"), Make.Task("door", false, "Выйти", "Leave"));
        Engine.Frame();
        Assert.Equal("Find the backpack", tasks.taskListText.text);
        Assert.False(tasks.IsTaskActive("door"));

        // Completing an unknown id only logs a message naming that id, and no task or line
        // changes.
        string log = Make.Log(() => tasks.CompleteTask("nothing"));
        Assert.Contains("nothing", log);
        Assert.False(tasks.IsTaskCompleted("nothing"));
        Assert.Equal("Find the backpack", tasks.taskListText.text);

        tasks.ActivateTask("door");
        Assert.True(tasks.IsTaskActive("door"));
        // Activated tasks join the list one per line, in the current language.
        Assert.Equal("Find the backpack\nLeave", tasks.taskListText.text);
    }
}
