/*
 * Chooses which ladder end a climber heads for from their current height.
 */
using UnityEngine;

public class LadderMiddle : MonoBehaviour
{
    [SerializeField]
    private Waypoint upperWaypoint;
    [SerializeField]
    private Waypoint lowerWaypoint;

    public Waypoint GetTargetWaypoint(float currentHeight)
    {
        // With the lower end at y 0, a height of 0.5 or less gets the upper waypoint; any other
        // height gets the lower one.
        if (currentHeight <= lowerWaypoint.transform.position.y + 0.5f)
        {
            return upperWaypoint;
        }
        else if (currentHeight >= upperWaypoint.transform.position.y - 0.5f)
        {
            return lowerWaypoint;
        }
        
        return lowerWaypoint;
    }
}
