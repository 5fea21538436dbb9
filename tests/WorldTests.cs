/*
 * Covers scripted world objects that act on their own over time. They are the ending move with
 * rising credits and a menu load, an NPC walking to a point, a bus that appears after a delay,
 * flashing police lights, a generated UI shadow and a held item that sways with the mouse. Each
 * test runs the clock and compares positions, colours or scene names with the values the component
 * should reach.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    [Fact]
    public void EndingMovesTheObjectRaisesTheCreditsAndLoadsTheMenuAfterTheDelay()
    {
        Make.Scene("Ending");
        RectTransform credits = Make.Text("Credits").GetComponent<RectTransform>();
        MoveAndLoadMenu ending = Make.Obj<MoveAndLoadMenu>(m =>
        {
            m.target = Make.Point(0f, 10f);
            m.creditsText = credits;
        });

        // By 4.9 s the object has reached its target and the credits have risen to about 245, but
        // the menu loads only between 4.9 and 5.1 s.
        Engine.Run(4.9f);
        Assert.Equal(new Vector3(0f, 0f, 10f), ending.transform.position);
        Assert.InRange(credits.anchoredPosition.y, 240f, 250f);
        Assert.Equal("Ending", SceneManager.GetActiveScene().name);

        Engine.Run(0.2f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WalkerWalksToItsPointAndReportsArrivalOnce()
    {
        Make.Scene();
        int arrived = 0;
        Animator animator = new GameObject("Body").AddComponent<Animator>();
        NPCWalker walker = Make.Obj<NPCWalker>(w =>
        {
            w.targetPoint = Make.Point(4f, 0f);
            w.npcAnimator = animator;
            w.onDestinationReached.AddListener(() => arrived++);
        });
        Engine.Run(1f);
        // The walker stays where it is until StartWalking is called.
        Assert.Equal(Vector3.zero, walker.transform.position);

        walker.StartWalking();
        Engine.Run(1f);
        // It walks at about 2 units per second with the Walk state playing.
        Assert.InRange(walker.transform.position.x, 1.9f, 2.1f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"));
        Assert.Equal(0, arrived);

        Engine.Run(2f);
        Assert.InRange(walker.transform.position.x, 3.9f, 4f);
        // It ends at or just short of x 4 and reports arrival once.
        Assert.Equal(1, arrived);
    }

    [Fact]
    public void LateBusStaysHiddenForItsDelayThenShowsAndDrives()
    {
        Make.Scene();
        GameObject model = new GameObject("BusModel");
        SimpleBusMover bus = Make.Obj<SimpleBusMover>(b =>
        {
            b.startDelay = 2f;
            b.targetPoint = Make.Point(0f, 50f);
            b.busVisualModel = model;
            model.transform.SetParent(b.transform);
        });

        Engine.Run(1.9f);
        // For the 2 s startDelay the model stays hidden and the bus does not move.
        Assert.False(model.activeSelf);
        Assert.Equal(Vector3.zero, bus.transform.position);

        Engine.Run(1.1f);
        Assert.True(model.activeSelf);
        // One second after the delay the model shows, and the bus has covered 8 to 10.5 units.
        Assert.InRange(bus.transform.position.z, 8f, 10.5f);
    }

    [Fact]
    public void SirensSwapBlueAndRedEmissionSummingToMaxIntensity()
    {
        Make.Scene();
        MeshRenderer blue = new GameObject("Blue").AddComponent<MeshRenderer>();
        MeshRenderer red = new GameObject("Red").AddComponent<MeshRenderer>();
        Make.Obj<PoliceSirens>(s =>
        {
            s.blueLightRenderer = blue;
            s.redLightRenderer = red;
            // With flashSpeed π, the samples at 0.5 s and 1.5 s land on the blue peak and then the
            // red peak.
            s.flashSpeed = Mathf.PI;
        });

        Engine.Run(0.5f);
        Color b = blue.material.GetColor("_EmissionColor"), r = red.material.GetColor("_EmissionColor");
        Assert.True(blue.material.IsKeywordEnabled("_EMISSION"));
        Assert.InRange(b.b, 2.9f, 3f);
        // At each sample the two emissions add up to 3, so one colour dims as the other brightens.
        Assert.InRange(b.b + r.r, 2.999f, 3.001f);

        Engine.Run(1f);
        b = blue.material.GetColor("_EmissionColor");
        r = red.material.GetColor("_EmissionColor");
        Assert.InRange(r.r, 2.9f, 3f);
        Assert.InRange(b.b + r.r, 2.999f, 3.001f);
    }

    [Fact]
    public void AutoShadowAddsAShadowUnderTheImageAndRemovesItWhenDisabled()
    {
        Make.Scene();
        Sprite sprite = new Sprite();
        GameObject label = new GameObject("Label");
        SimpleAutoShadow shadow = Make.Obj<SimpleAutoShadow>(s =>
        {
            s.GetComponent<Image>().sprite = sprite;
            label.transform.SetParent(s.transform);
        });

        // The shadow is inserted as the first child, ahead of the existing label.
        Transform child = shadow.transform.GetChild(0);
        Image image = child.GetComponent<Image>();
        Assert.Equal("AutoShadow_Object", child.name);
        Assert.Equal(new Vector2(0f, -4f), child.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(Vector2.zero, child.GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(new Vector3(1.05f, 1.05f, 1f), child.localScale);
        Assert.Same(sprite, image.sprite);
        // The shadow reuses the sprite, sits 4 units lower, is scaled by 1.05, is 30% opaque and
        // ignores raycasts.
        Assert.Equal(0.3f, image.color.a);
        Assert.False(image.raycastTarget);

        shadow.enabled = false;

        // Disabling the component removes the shadow at once, leaving only the label.
        Assert.Null(shadow.transform.Find("AutoShadow_Object"));
        Assert.Equal(1, shadow.transform.childCount);
    }

    [Fact]
    public void HeldItemLagsTheMouseAndComesBack()
    {
        Make.Scene();
        // This start position is the rest point the item must return to.
        ItemSway item = Make.Obj<ItemSway>(i => i.transform.localPosition = new Vector3(0.3f, -0.2f, 0.5f));
        Engine.Frame();

        Input.SetAxis("Mouse X", 1f);
        Engine.Run(0.5f);
        // A Mouse X of 1 pushes the item about 0.015 to 0.02 to the left and turns it 3 to 4
        // degrees.
        Assert.InRange(item.transform.localPosition.x, 0.28f, 0.285f);
        Assert.InRange(item.transform.localEulerAngles.y, 3f, 4f);

        Input.SetAxis("Mouse X", 0f);
        Engine.Run(2f);
        // Two seconds without mouse input bring both position and rotation back to rest.
        Assert.Equal(new Vector3(0.3f, -0.2f, 0.5f), item.transform.localPosition);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, item.transform.localRotation), 1);
    }
}
