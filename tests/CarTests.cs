/*
 * xUnit checks of the car hazards. Each test builds its scene with Make, advances simulated
 * seconds with Engine.Run or Engine.Frame, and judges the result by positions, yaw, played clips,
 * headlight state and the active scene. Two tests follow a CarSpotlightGame car set on corner,
 * start and end points and check when the game ends. The third spawns two TrafficCar copies from a
 * prefab on a square loop, with a parked car in the way. Later asserts depend on the time already
 * run, so the runs must keep their order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CarTests
{
    [Fact]
    public void CarCreepsOnlyInTheDarkSparesThePlayerInASafeZoneAndCatchesThemOutside()
    {
        Make.Scene("Street");
        HorrorPlayerController player = Make.Player(new Vector3(0f, 0f, 40f));
        Make.Zone<SafeZone>(new Vector3(0f, 1f, 40f), 4f);
        GameObject lights = new GameObject("Headlights");
        CarSpotlightGame car = Make.Obj<CarSpotlightGame>(c =>
        {
            c.cornerPoint = Make.Point(0f, 8f);
            c.startPoint = Make.Point(0f, 16f);
            c.endPoint = Make.Point(0f, 80f);
            c.headlightVisuals = new[] { lights };
            c.warningDuration = 0.5f;
            c.lightOnDuration = 1f;
            c.lightOffDuration = 1f;
            c.warningClip = Make.Clip("warning");
            c.brakeClip = Make.Clip("brake");
        });

        Engine.Run(2f);
        Assert.InRange(car.transform.position.z, 13f, 15f);
        Assert.True(Make.Played("brake"));
        Assert.False(lights.activeSelf);
        Engine.Run(1.5f);
        Assert.True(Make.Played("warning"));
        Assert.True(lights.activeSelf);
        float parked = car.transform.position.z;
        Engine.Run(0.6f);
        Assert.Equal(parked, car.transform.position.z);
        // The player at (0, 0, 40) stands inside the SafeZone centred at (0, 1, 40) with radius 4,
        // so the lit phase leaves the scene unchanged.
        Assert.Equal("Street", SceneManager.GetActiveScene().name);

        Engine.Run(1f);
        Assert.False(lights.activeSelf);
        Assert.InRange(car.transform.position.z - parked, 2.8f, 3.1f);

        player.transform.position = new Vector3(10f, 0f, 40f);
        Engine.Run(0.7f);
        Assert.True(lights.activeSelf);
        Assert.False(player.canControl);
        Engine.Run(0.8f);
        // The range brackets the heading from (10, 0, 40) toward a car near x 0, z 17: atan2(-10,
        // -23) ≈ -157°.
        Assert.InRange(Make.Yaw(player.transform), -165f, -145f);
        Engine.Run(3f);
        Assert.Equal("GameOverScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CarDashesStraightAtAPlayerStandingBesideIt()
    {
        Make.Scene("Street");
        // The player stands 4 units off the car's x = 0 line, near startPoint. The only SafeZone
        // is far off, at z 60.
        Make.Player(new Vector3(4f, 0f, 14f));
        Make.Zone<SafeZone>(new Vector3(0f, 1f, 60f), 2f);
        Make.Obj<CarSpotlightGame>(c =>
        {
            c.cornerPoint = Make.Point(0f, 8f);
            c.startPoint = Make.Point(0f, 16f);
            c.endPoint = Make.Point(0f, 80f);
            c.warningDuration = 0.5f;
        });

        Engine.Run(6f);
        Assert.Equal("GameOverScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TrafficCarsSpreadOnTheLoopDriveItStopBehindACarAndHonkAtThePlayer()
    {
        Make.Scene();
        Make.Player(new Vector3(14f, 0f, 20f));
        TrafficCar prefab = Engine.Prefab(new GameObject("Car")).AddComponent<TrafficCar>();
        prefab.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 2f);
        prefab.hornSource = prefab.gameObject.AddComponent<AudioSource>();
        prefab.hornClip = Make.Clip("horn");
        Make.Obj<BoxCollider>(c => c.gameObject.AddComponent<TrafficCar>(), "ParkedCar").transform.position = new Vector3(10f, 0f, 0f);
        Make.Obj<TrafficSpawner>(s =>
        {
            s.carPrefab = prefab;
            s.carCount = 2;
            s.path = new[] { Make.Point(0f, 0f), Make.Point(20f, 0f), Make.Point(20f, 20f), Make.Point(0f, 20f) };
            s.speed = 5f;
            s.waypointDistance = 0.5f;
            s.stopDistance = 4f;
        });
        Engine.Frame();
        // A 0.1 radius sphere at a loop corner finds the car standing there. The two copies start
        // on opposite corners.
        TrafficCar first = Physics.OverlapSphere(Vector3.zero, 0.1f)[0].GetComponent<TrafficCar>();
        TrafficCar second = Physics.OverlapSphere(new Vector3(20f, 0f, 20f), 0.1f)[0].GetComponent<TrafficCar>();
        // Each car faces its next waypoint. From (0, 0) toward (20, 0) is +x, yaw 90°. From (20,
        // 20) toward (0, 20) is −x, yaw −90°.
        Assert.Equal(90f, Make.Yaw(first.transform), 1);
        Assert.Equal(-90f, Make.Yaw(second.transform), 1);

        Engine.Run(3f);
        // At speed 5 the first car would reach x 15 in 3 s, but it holds near 6, which is the
        // parked car's x of 10 less stopDistance 4. The second car covers 15 units to x 5, and the
        // player at (14, 0, 20) stands on its stretch.
        Assert.InRange(first.transform.position.x, 5.9f, 6.2f);
        Assert.InRange(second.transform.position.x, 4.5f, 5.5f);
        Assert.True(Make.Played("horn"));

        Engine.Run(2f);
        Assert.InRange(first.transform.position.x, 5.9f, 6.2f);
        // In two more seconds the second car goes 5 units to the corner (0, 20), then 5 units
        // toward (0, 0), leaving it near z 15 with x ≈ 0.
        Assert.InRange(second.transform.position.z, 14f, 16f);
        Assert.InRange(second.transform.position.x, 0f, 0.5f);
    }
}
