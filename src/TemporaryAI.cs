/*
 * Makes a RichAI agent wander: whenever it has no path, or is within 0.1 units of its goal, it
 * picks a new destination.
 */
using Pathfinding;
using UnityEngine;

public class TemporaryAI : MonoBehaviour
{
    [SerializeField] private RichAI _richAI;

    private void Update()
    {
        if (_richAI.pathPending)
        {
            return;
        }

        if (_richAI.hasPath)
        {
            if (_richAI.remainingDistance < .1f)
            {
                FindNewDestination();
            }
        }
        else
        {
            FindNewDestination();
        }
    }

    private void FindNewDestination()
    {
        // insideUnitCircle gives a point within radius 1, mapped onto the XZ plane, so each new
        // goal is at most one unit from the current position.
        Vector2 randomPoint = Random.insideUnitCircle;
        _richAI.destination = transform.position + new Vector3(randomPoint.x, 0, randomPoint.y);
    }
}
