using UnityEngine;
using Xunit;

public class NpcTests
{
    [Fact]
    public void LightMakesTheNpcStandSayAPhraseAndFaceTheSwitchThenSitBackAndType()
    {
        Make.Scene();
        PlayerThoughtsSystem thoughts = Make.Thoughts();
        Animator animator = new GameObject("OlegBody").AddComponent<Animator>();
        NPCLightReaction oleg = Make.Obj<NPCLightReaction>(n =>
        {
            n.gameObject.AddComponent<BoxCollider>();
            n.animator = animator;
            n.npcTransform = n.transform;
            n.lightSwitchTarget = Make.Point(5f, 0f);
            n.standUpDuration = 0.5f;
            n.sitDownDuration = 0.5f;
            n.lightOffThoughts = new[] { Make.Thought("Кто выключил свет?") };
            n.lightOnThoughts = new[] { Make.Thought("Ну наконец-то.") };
        });
        Collider collider = oleg.GetComponent<Collider>();
        Engine.Frame();

        oleg.ToggleLightReaction();
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("standUP"));
        Assert.Equal("Кто выключил свет?", thoughts.thoughtText.text);
        Assert.False(collider.enabled);
        Engine.Run(2f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Assert.InRange(Make.Yaw(oleg.transform), 89f, 91f);

        oleg.ToggleLightReaction();
        Assert.Equal("Ну наконец-то.", thoughts.thoughtText.text);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("standDown"));
        Engine.Run(2f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Typing"));
        Assert.True(collider.enabled);
        Assert.Equal(0f, Make.Yaw(oleg.transform));
    }
}
