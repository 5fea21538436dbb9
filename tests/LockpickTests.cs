/*
 * Plays the lockpick minigame by reading the needle angle frame by frame and clicking when it is
 * near the target or far from it. The test checks hit sounds, needle direction and speed after a
 * hit, the win after three hits, a loss on a miss, and that the panel and player control return
 * after each round.
 */
using UnityEngine;
using Xunit;

public class LockpickTests
{
    [Fact]
    public void HitsSpeedUpAndReverseTheNeedleRequiredHitsWinAndAMissLoses()
    {
        Make.Scene();
        HorrorPlayerController player = Make.Player(Vector3.zero);
        int won = 0, lost = 0;
        LockpickMinigame game = Make.Obj<LockpickMinigame>(g =>
        {
            g.minigamePanel = new GameObject("LockPanel");
            g.indicatorLine = new GameObject("Needle").AddComponent<RectTransform>();
            g.visualTargetZone = new GameObject("Target").AddComponent<RectTransform>();
            g.hitTolerance = 30f;
            g.hitSound = Make.Clip("hit");
            g.onMinigameWin.AddListener(() => won++);
            g.onMinigameLose.AddListener(() => lost++);
        });
        Engine.Frame();
        // Removes indicatorVisualOffset so the needle compares directly with the target zone's
        // angle.
        float Needle() => game.indicatorLine.localEulerAngles.z - game.indicatorVisualOffset;
        // DeltaAngle wraps to -180..180, so a needle at 350 and a target at 10 are 20 apart, not
        // 340.
        float Off() => Mathf.Abs(Mathf.DeltaAngle(Needle(), game.visualTargetZone.localEulerAngles.z));
        // The signed angle moved in one frame: its sign gives the direction and its size gives the
        // speed.
        float Step()
        {
            float before = Needle();
            Engine.Frame();
            return Mathf.DeltaAngle(before, Needle());
        }

        game.StartMinigame();
        Assert.True(game.minigamePanel.activeSelf);
        Assert.False(player.canControl);
        float firstStep = Step();
        for (int hits = 1; hits <= 3; hits++)
        {
            Engine.Run(0.3f);
            // Steps until the needle is within 5 degrees of the target, well inside the 30-degree
            // tolerance. The 1000-frame cap keeps the loop finite.
            for (int frame = 0; frame < 1000 && Off() > 5f; frame++) Engine.Frame();
            Make.Click();
            Assert.Equal(hits, AudioSource.playLog.FindAll(c => c.name == "hit").Count);
            if (hits == 1)
            {
                float step = Step();
                Assert.True(step * firstStep < 0f);
                // The first hit must reverse the needle (a negative product) and speed it up about
                // 1.3 times: a 2-degree first step gives a new step between 2.58 and 2.62.
                Assert.InRange(Mathf.Abs(step), Mathf.Abs(firstStep) * 1.29f, Mathf.Abs(firstStep) * 1.31f);
            }
        }
        Engine.Run(1f);
        Assert.Equal(1, won);
        Assert.False(game.minigamePanel.activeSelf);
        Assert.True(player.canControl);

        game.StartMinigame();
        Engine.Run(0.3f);
        // Waits until the needle is over 60 degrees off, twice the tolerance, so the click is a
        // clear miss.
        for (int frame = 0; frame < 1000 && Off() < 60f; frame++) Engine.Frame();
        Make.Click();
        Engine.Run(1f);
        Assert.Equal(1, lost);
        Assert.Equal(1, won);
        Assert.False(game.minigamePanel.activeSelf);
        Assert.True(player.canControl);
    }
}
