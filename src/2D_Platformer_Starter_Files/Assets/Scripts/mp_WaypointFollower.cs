/*
 * Moves the object through the waypoints in order at speed units per second, looping without end.
 */
using UnityEngine;

public class mp_WaypointFollower : MonoBehaviour
{
    [SerializeField] private GameObject[] waypoints;
    [SerializeField] private float speed = 2f;
    private int currentWaypointIndex;


    void Update()
    {
        // Coming within 0.1 units counts as arriving. The index then moves on, wrapping from the
        // last waypoint back to 0.
        if (Vector2.Distance(waypoints[currentWaypointIndex].transform.position, transform.position) < .1f)
        {
            currentWaypointIndex++;
            if (currentWaypointIndex == waypoints.Length)
            {
                currentWaypointIndex = 0;
            }
        }

        transform.position = Vector2.MoveTowards(transform.position,
            waypoints[currentWaypointIndex].transform.position,
            Time.deltaTime * speed);
    }
}
