/*
 * Places a 2-unit trigger zone at Inside and moves objects in and out of it to check each zone
 * type. The types are a scene exit, a one-shot thought, a delayed tooltip, an animation with a
 * sound and a tag-filtered event. Most of these zones fire once. The tests move the entering
 * object out and back in to show that nothing repeats.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TriggerTests
{
    /// <summary>
    /// Lies within the 2-unit radius of every zone placed here, while Vector3.zero lies outside.
    /// </summary>
    static readonly Vector3 Inside = new Vector3(0f, 0f, 5f);

    [Fact]
    public void ExitZoneLoadsItsSceneForThePlayerOnly()
    {
        Make.Scene("Level_01");
        Make.Zone<LevelTransition>(Inside, 2f, t => t.sceneName = "Level_02");
        HorrorPlayerController player = Make.Player(Vector3.zero);
        GameObject crate = new GameObject("Crate");
        crate.AddComponent<BoxCollider>();

        // A crate with a collider enters but does not count, so the scene stays Level_01.
        crate.transform.position = Inside;
        Engine.Run(0.2f);
        Assert.Equal("Level_01", SceneManager.GetActiveScene().name);

        player.transform.position = Inside;
        Engine.Frame();
        Assert.Equal("Level_02", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ThoughtZoneShowsItsThoughtOnceAndIsGone()
    {
        Make.Scene();
        PlayerThoughtsSystem thoughts = Make.Thoughts();
        ThoughtTrigger zone = Make.Zone<ThoughtTrigger>(Inside, 2f, t => t.triggerThought = Make.Thought("Здесь кто-то был."));
        HorrorPlayerController player = Make.Player(Vector3.zero);
        Engine.Frame();
        Assert.Equal("", thoughts.thoughtText.text);

        player.transform.position = Inside;
        Engine.Frame();
        Assert.Equal("Здесь кто-то был.", thoughts.thoughtText.text);
        // Unity's == treats the destroyed zone as null, so the thought zone removes itself after
        // one use.
        Assert.True(zone == null);
        Engine.Run(4.1f);
        // The shown thought clears by itself within 4.1 s.
        Assert.Equal("", thoughts.thoughtText.text);
    }

    [Fact]
    public void TooltipZoneFadesTheTextInAfterTheDelayHoldsItAndFadesOutOnce()
    {
        Make.Scene();
        Make.Language(SupportedLanguage.EN);
        TooltipUI tooltip = Make.Obj<TooltipUI>(t =>
        {
            t.tooltipText = Make.Text("Tooltip");
            t.canvasGroup = t.gameObject.AddComponent<CanvasGroup>();
            t.displayDuration = 1f;
        });
        Make.Zone<TooltipTrigger>(Inside, 2f, t =>
        {
            t.tooltipMessage = Make.Message("Нажми Tab", "Press Tab");
            t.delayBeforeShow = 0.5f;
        });
        HorrorPlayerController player = Make.Player(Vector3.zero);
        Engine.Frame();

        player.transform.position = Inside;
        Engine.Run(0.4f);
        // Nothing shows before the 0.5 s delay has passed.
        Assert.Equal(0f, tooltip.canvasGroup.alpha);
        Engine.Run(0.4f);
        Assert.Equal("Press Tab", tooltip.tooltipText.text);
        // At 0.8 s the text is set and the alpha is partway through its fade-in.
        Assert.InRange(tooltip.canvasGroup.alpha, 0.3f, 0.9f);
        Engine.Run(0.8f);
        Assert.Equal(1f, tooltip.canvasGroup.alpha);
        Engine.Run(1f);
        // After the 1 s displayDuration hold, the tooltip fades back out to 0.
        Assert.Equal(0f, tooltip.canvasGroup.alpha);

        player.transform.position = Vector3.zero;
        Engine.Frame();
        player.transform.position = Inside;
        // Entering again later shows nothing, so the zone fires only once.
        Engine.Run(1.5f);
        Assert.Equal(0f, tooltip.canvasGroup.alpha);
    }

    [Fact]
    public void AnimationZonePlaysTheStateAndTheSoundOnce()
    {
        Make.Scene();
        Animator door = new GameObject("Door").AddComponent<Animator>();
        Animator lamp = new GameObject("Lamp").AddComponent<Animator>();
        Make.Zone<AnimationTrigger>(Inside, 2f, t =>
        {
            t.targetAnimators = new[] { door, lamp };
            t.animationName = "Slam";
            t.triggerSound = Make.Clip("slam");
        });
        HorrorPlayerController player = Make.Player(Vector3.zero);
        Engine.Frame();

        player.transform.position = Inside;
        Engine.Frame();
        Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("Slam"));
        Assert.True(lamp.GetCurrentAnimatorStateInfo(0).IsName("Slam"));
        // A single play for two animators shows that the sound plays once per trigger, not once
        // per animator.
        Assert.Single(AudioSource.playLog);

        player.transform.position = Vector3.zero;
        Engine.Frame();
        player.transform.position = Inside;
        Engine.Frame();
        Assert.Single(AudioSource.playLog);
    }

    [Fact]
    public void TagTriggerFiresItsEventOnceForItsTagOnly()
    {
        Make.Scene();
        int fired = 0;
        // The zone has no tag set: the untagged cat is ignored, and the object tagged NPC fires
        // the zone.
        Make.Zone<SimpleTrigger>(Inside, 2f, t => t.onTriggerEnter.AddListener(() => fired++));
        GameObject cat = new GameObject("Cat");
        cat.AddComponent<SphereCollider>();
        GameObject npc = new GameObject("Neighbour") { tag = "NPC" };
        npc.AddComponent<CharacterController>();

        cat.transform.position = Inside;
        Engine.Frame();
        Assert.Equal(0, fired);

        npc.transform.position = Inside;
        Engine.Frame();
        npc.transform.position = Vector3.zero;
        Engine.Frame();
        npc.transform.position = Inside;
        Engine.Frame();
        // Leaving and entering again does not fire the event a second time.
        Assert.Equal(1, fired);
    }
}
