/*
 * Tests the NPC's reaction to a light switch, a delivery scene with three endings, and an escape
 * room with a maniac. Delivery and EscapeRoom each build their scene's objects; the tests then
 * move the player, run seconds, and check animator states, positions, control, sounds and the
 * active scene. Each delivery ending starts from a fresh Make.Scene.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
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

        // Light off: the NPC stands up, says the first phrase and disables its collider.
        oleg.ToggleLightReaction();
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("standUP"));
        Assert.Equal("Кто выключил свет?", thoughts.thoughtText.text);
        Assert.False(collider.enabled);
        Engine.Run(2f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        // The switch at (5, 0, 0) lies along +x from the origin, so facing it gives a yaw of about
        // 90.
        Assert.InRange(Make.Yaw(oleg.transform), 89f, 91f);

        oleg.ToggleLightReaction();
        Assert.Equal("Ну наконец-то.", thoughts.thoughtText.text);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("standDown"));
        Engine.Run(2f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Typing"));
        Assert.True(collider.enabled);
        // Light on: the NPC sits back down to Typing, its collider returns, and its yaw goes back
        // to 0.
        Assert.Equal(0f, Make.Yaw(oleg.transform));
    }

    // The delivery scene: the player at the origin, the courier coming from z = 20 by z = 15.
    static DeliveryEventController Delivery(out HorrorPlayerController player, out DialogueManager dialogues, out Animator courierBody)
    {
        // Locals p and body exist because a lambda cannot capture out parameters.
        HorrorPlayerController p = player = Make.Player(Vector3.zero);
        dialogues = Make.Dialogues();
        Make.Fader(0.3f);
        Animator body = courierBody = new GameObject("CourierBody").AddComponent<Animator>();
        NPCDialogueTrigger courier = Make.Obj<NPCDialogueTrigger>(n =>
        {
            n.transform.position = new Vector3(0f, 0f, 20f);
            n.startingNode = Make.Node("Курьер", "Ваш заказ.");
        }, "Courier");
        DeliveryEventController delivery = Make.Obj<DeliveryEventController>(d =>
        {
            d.player = p;
            d.npcTransform = courier.transform;
            d.npcAnimator = body;
            d.dialogueTrigger = courier;
            d.waypoints = new[] { Make.Point(0f, 15f) };
            // runBackZone sits 10 units behind the player and secretEscapeZone 10 units to the
            // side, each a 4-unit trigger cube.
            d.runBackZone = Make.Zone<BoxCollider>(new Vector3(0f, 1f, -10f), 4f);
            d.secretEscapeZone = Make.Zone<BoxCollider>(new Vector3(10f, 1f, 0f), 4f);
            d.blockerCar = Make.Point(20f, -10f);
            d.carStopPoint = Make.Point(2f, -10f);
            d.hitHeadSound = Make.Clip("hit");
            d.sceneAfterHit = "Hospital";
            d.sceneAfterEscape = "Yard";
        });
        Engine.Frame();
        delivery.StartDeliveryEvent();
        return delivery;
    }

    [Fact]
    public void DeliveryEndsInTalkCatchOrEscapeByWhereThePlayerGoes()
    {
        Make.Scene("Delivery");
        DeliveryEventController delivery = Delivery(out HorrorPlayerController player, out DialogueManager dialogues, out Animator body);
        Engine.Run(3f);
        Assert.InRange(delivery.npcTransform.position.z, 17.5f, 18.5f);
        Engine.Run(8f);
        Assert.True(dialogues.dialoguePanel.activeSelf);
        // Untouched, the courier walks in and stops at z of about 2, 2 units short of the player,
        // and the dialogue opens.
        Assert.InRange(delivery.npcTransform.position.z, 1.9f, 2.1f);

        Make.Scene("Delivery");
        delivery = Delivery(out player, out dialogues, out body);
        Engine.Run(2.5f);
        // Putting the player in runBackZone makes the courier run and brings out the blocker car.
        player.transform.position = new Vector3(0f, 0f, -10f);
        Engine.Run(1f);
        Assert.True(delivery.blockerCar.gameObject.activeSelf);
        Assert.True(body.GetCurrentAnimatorStateInfo(0).IsName("Run"));
        Engine.Run(5f);
        // The car ends exactly on carStopPoint, then the punch plays, the hit sounds and control
        // is taken.
        Assert.Equal(new Vector3(2f, 0f, -10f), delivery.blockerCar.position);
        Assert.True(body.GetCurrentAnimatorStateInfo(0).IsName("Punch"));
        Assert.True(Make.Played("hit"));
        Assert.False(player.canControl);
        Engine.Run(1f);
        Assert.Equal("Hospital", SceneManager.GetActiveScene().name);

        Make.Scene("Delivery");
        delivery = Delivery(out player, out dialogues, out body);
        Engine.Run(2.5f);
        // The secret zone takes control within one frame and never shows the car. The Yard load
        // follows after the 0.3 s fader.
        player.transform.position = new Vector3(10f, 0f, 0f);
        Engine.Frame();
        Assert.False(player.canControl);
        Assert.False(delivery.blockerCar.gameObject.activeSelf);
        Engine.Run(0.4f);
        Assert.Equal("Yard", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The maniac starts maniacDistance units along +z from the player at the origin.
    /// </summary>
    static SimpleEscapeManager EscapeRoom(float maniacDistance)
    {
        Make.Scene("EscapeRoom");
        Make.Player(Vector3.zero);
        NavMeshAgent maniac = new GameObject("Maniac").AddComponent<NavMeshAgent>();
        return Make.Obj<SimpleEscapeManager>(m =>
        {
            m.lock1Object = new GameObject("Lock1");
            m.lock2Object = new GameObject("Lock2");
            m.doorAnimator = new GameObject("Door").AddComponent<Animator>();
            m.shelfAnimator = new GameObject("Shelf").AddComponent<Animator>();
            m.maniacObject = maniac.gameObject;
            m.maniacStartPoint = Make.Point(0f, maniacDistance);
            m.winSceneName = "Win";
        });
    }

    [Fact]
    public void EscapeRoomKeysOpenLocksTheShelfFreesTheManiacAndTheDoorWinsUnlessCaught()
    {
        SimpleEscapeManager room = EscapeRoom(30f);
        Engine.Frame();
        Assert.False(room.maniacObject.activeSelf);
        room.TryUnlockLock1();
        Assert.True(room.lock1Object.activeSelf);
        room.CollectKey();
        room.CollectKey();
        // Two collected keys open both locks, but TryOpenDoor wins only after the shelf has moved.
        room.TryUnlockLock1();
        room.TryUnlockLock2();
        room.TryOpenDoor();
        Engine.Frame();
        Assert.False(room.lock1Object.activeSelf);
        Assert.False(room.lock2Object.activeSelf);
        Assert.Equal("EscapeRoom", SceneManager.GetActiveScene().name);

        room.TryMoveShelf();
        Assert.True(room.shelfAnimator.GetBool("Move"));
        Engine.Run(1.1f);
        Assert.True(room.maniacObject.activeSelf);
        Engine.Run(1f);
        // Released about 1.1 s after the shelf moves, the maniac closes in from z = 30 to 26..27
        // within 1 s.
        Assert.InRange(room.maniacObject.transform.position.z, 26f, 27f);
        room.TryOpenDoor();
        Assert.True(room.doorAnimator.GetBool("Open"));
        Engine.Frame();
        Assert.Equal("Win", SceneManager.GetActiveScene().name);

        // Starting 5 units away, the maniac reaches the player. The scene reloads under the same
        // name, and the destroyed manager then compares equal to null.
        room = EscapeRoom(5f);
        Engine.Frame();
        room.TryMoveShelf();
        Engine.Run(1.5f);
        Assert.True(room != null);
        Engine.Run(1f);
        Assert.Equal("EscapeRoom", SceneManager.GetActiveScene().name);
        Assert.True(room == null);
    }
}
