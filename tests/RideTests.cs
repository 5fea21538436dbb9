/*
 * Runs the two scripted rides that end a level. One is a bus that carries the player to a point
 * and loads the next scene behind a fade. The other is a timed transition that shows two thoughts
 * before fading out. Each test checks its timings against the active scene name and the fader's
 * alpha.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RideTests
{
    [Fact]
    public void BusCarriesThePlayerToThePointFadesNearItAndLoadsTheNextScene()
    {
        Make.Scene("Part_2");
        ScreenFader fader = Make.Fader(0.5f);
        // Make.Point takes x then z, so the player starts one unit to the side of the bus.
        Transform player = Make.Point(1f, 0f);
        Transform bus = Make.Point(0f, 0f);
        Make.Obj<BusDriveToLocation>(b =>
        {
            b.bus = bus;
            b.targetPoint = Make.Point(0f, 20f);
            b.player = player;
            b.nextSceneName = "Part_4";
            b.blackScreenDelay = 0.5f;
        });

        Engine.Run(1f);
        Assert.Same(bus, player.parent);
        // The player is parented to the bus and rides with it at about 10 units per second,
        // keeping its sideways offset.
        Assert.InRange(player.position.z, 9f, 10.5f);
        Assert.Equal(1f, player.position.x, 3);
        Assert.Equal(0f, fader.fadeGroup.alpha);

        Engine.Run(0.5f);
        Assert.InRange(fader.fadeGroup.alpha, 0.1f, 0.9f);
        Engine.Run(1f);
        Assert.Equal(new Vector3(0f, 0f, 20f), bus.position);
        Assert.Equal(1f, fader.fadeGroup.alpha);
        Assert.Equal("Part_2", SceneManager.GetActiveScene().name);
        // The bus arrives fully faded by 2.5 s, and the load waits for the 0.5 s blackScreenDelay,
        // landing by 3.1 s.
        Engine.Run(0.6f);
        Assert.Equal("Part_4", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TimedRideShowsBothThoughtsOnTimeThenFadesAndLoads()
    {
        Make.Scene("Part_3 1");
        PlayerThoughtsSystem thoughts = Make.Thoughts();
        ScreenFader fader = Make.Fader(0.5f);
        Make.Obj<AutoSceneTransition>(a =>
        {
            a.travelThought = Make.Thought("Долго еще ехать...");
            a.thoughtDelay = 0.5f;
            a.secondTravelThought = Make.Thought("Кажется, приехали.");
            a.secondThoughtDelay = 1f;
            a.delayDuration = 1.5f;
        });

        Engine.Run(0.4f);
        Assert.Equal("", thoughts.thoughtText.text);
        Engine.Run(0.2f);
        Assert.Equal("Долго еще ехать...", thoughts.thoughtText.text);
        Engine.Run(0.5f);
        // The second thought is up by 1.1 s, so its 1 s delay is not added after the first
        // thought's 0.5 s.
        Assert.Equal("Кажется, приехали.", thoughts.thoughtText.text);
        Engine.Run(0.7f);
        Assert.InRange(fader.fadeGroup.alpha, 0.1f, 0.9f);
        Assert.Equal("Part_3 1", SceneManager.GetActiveScene().name);
        Engine.Run(0.3f);
        // The fade runs from about 1.5 s, and Part_4 loads by 2.1 s even though the test names no
        // scene.
        Assert.Equal("Part_4", SceneManager.GetActiveScene().name);
    }
}
