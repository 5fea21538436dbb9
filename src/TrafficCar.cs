/*
 * Moves a car around a looping list of waypoints, halting behind other TrafficCar objects and
 * honking when the player is ahead. Setup supplies the path and tuning; until it is called, path
 * is null and Update does nothing. Each frame first refreshes the blocked and playerAhead flags
 * with sphere checks. It then steers and moves toward the current waypoint, advances the index,
 * and lets HandleHorn run its cooldown.
 */
using UnityEngine;
using System.Collections;

public class TrafficCar : MonoBehaviour
{
    [Header("Horn")]
    public AudioSource hornSource;
    public AudioClip hornClip;

    public float hornDistance = 6f;
    /// <summary>
    /// Seconds between honk bursts while the player stays ahead. hornTimer starts at 0, so the
    /// first burst fires on the first frame the player is seen.
    /// </summary>
    public float hornCooldown = 4f;

    private float hornTimer;
    private bool playerAhead;

    Transform[] path; int index; float moveSpeed; float turnSpeed; float waypointDistance; float minDistance; bool blocked;

    public void Setup(Transform[] newPath,int startIndex,float speed,float rotateSpeed,float distance,float stopDistance)
    {
        // distance is the radius for reaching a waypoint. stopDistance is both the search radius
        // and the blocking distance in DetectCars.
        path=newPath; index=startIndex; moveSpeed=speed; turnSpeed=rotateSpeed; waypointDistance=distance; minDistance=stopDistance;
    }

    void Update()
    {
        if (path==null || path.Length==0) return;
        DetectCars();
        DetectPlayer();

        Transform p=path[index];
        Vector3 dir=(p.position-transform.position).normalized;
        if (dir!=Vector3.zero)
        {
            Quaternion rot=Quaternion.LookRotation(dir);
            // The direction is not flattened, so the car also pitches toward waypoints at other
            // heights.
            transform.rotation=Quaternion.Slerp(transform.rotation,rot,turnSpeed*Time.deltaTime);
        }

        if(!blocked) transform.position=Vector3.MoveTowards(transform.position,p.position,moveSpeed*Time.deltaTime);
        // Wraps to 0 after the last point, so the path loops: with four points the order is 0, 1,
        // 2, 3, 0. A blocked car already within range still advances its index.
        if (Vector3.Distance(transform.position,p.position)<waypointDistance){index++;if(index>=path.Length)index=0;}

        HandleHorn();
    }

    void DetectCars()
    {
        blocked=false;
        Collider[] hits=Physics.OverlapSphere(transform.position,minDistance);
        // Only other TrafficCar colliders inside a 35-degree cone ahead count. The distance test
        // uses the other car's pivot, so a collider that touches the sphere with its pivot farther
        // out does not block.
        foreach(var h in hits){if(h.gameObject==gameObject)continue;if(h.GetComponent<TrafficCar>()==null)continue;Vector3 dir=(h.transform.position-transform.position).normalized;float angle=Vector3.Angle(transform.forward,dir);if(angle>=35f)continue;if(Vector3.Distance(transform.position,h.transform.position)<minDistance){blocked=true;break;}}
    }

    void DetectPlayer()
    {
        playerAhead=false;

        Collider[] hits =
            Physics.OverlapSphere(transform.position,hornDistance);

        foreach(Collider c in hits)
        {
            if(!c.CompareTag("Player"))
                continue;

            Vector3 dir =
                (c.transform.position - transform.position).normalized;

            float angle =
               Vector3.Angle(transform.forward,dir);

            // Uses the same 35-degree cone ahead as the car check.
            if(angle < 35f)
            {
                playerAhead = true;
                break;
            }
        }
    }

    void HandleHorn()
    {
        if (!playerAhead)
            return;

        // Counts down only while the player is ahead, so time spent elsewhere does not shorten the
        // cooldown.
        hornTimer -= Time.deltaTime;

        if(hornTimer > 0)
            return;

        hornTimer = hornCooldown;

        StartCoroutine(HornRoutine());
    }

    IEnumerator HornRoutine()
    {
        if (hornSource == null || hornClip == null)
            yield break;

        // The upper bound is exclusive, giving 2, 3 or 4 beeps.
        int beeps = Random.Range(2, 5);

        for(int i = 0;i < beeps;i++)
        {
            // Set on the shared source and left at the last random value after the burst.
            hornSource.pitch =
                Random.Range(0.95f,1.05f);

            hornSource.PlayOneShot(hornClip);

            yield return new WaitForSeconds(
                Random.Range(0.25f,0.45f)
            );
        }
    }
}
