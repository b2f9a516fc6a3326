/*
 * A decorator that, when it starts, picks a random point with y 0 within _radius of (0, 0, 0) on
 * the XZ plane and stores it as Destination in its own data, where nodes below find it by walking
 * up parents. For example, radius 5 and a unit-circle sample of (0.2, -0.6) give (1, 0, -3).
 */
using UnityEngine;

/// <summary>
/// Feature node. Creates random destination for the child group.
/// </summary>
[CreateAssetMenu(fileName = "Node Random Destination", menuName = "ScriptableObjects/AI Behaviour/Node/Random Destination")]
public class NodeRandomDestination : NodeDecorator
{
    [SerializeField]
    private float _radius;

    protected override void OnStart()
    {
        Vector2 randomDestination = Random.insideUnitCircle * _radius;
        SetData(NodeDataType.Destination, new Vector3(randomDestination.x, 0f, randomDestination.y));
    }

    protected override void OnStop()
    {
        ClearData(NodeDataType.Destination);
    }

    protected override NodeState OnEvaluate()
    {
        return _child.Evaluate();
    }
}
