/*
 * Seeds the behaviour tree's root node with robot data that child nodes read by NodeDataType key:
 * the interaction distance, optional NPC info and, when the controller has them, the pathfinding
 * agent, its transform and its Seeker.
 */
using Pathfinding;
using UnityEngine;

[CreateAssetMenu(fileName = "Robot Behaviour", menuName = "ScriptableObjects/AI Behaviour/Behaviour Tree/Robot Behaviour")]
public class RobotBehaviour : BehaviourTree
{
    [SerializeField] float _minInteractionDistance = 0.1f;
    [SerializeField] RichAI _richAI;
    [SerializeField] NPCInfo _robotNpcInfo;

    protected override void Initialize(bool clearCommands = true)
    {
        base.Initialize(clearCommands);

        _rootNode.SetData(NodeDataType.MinInteractionDistance, _minInteractionDistance);

        if (_robotNpcInfo != null)
            _rootNode.SetData(NodeDataType.NpcInfo, _robotNpcInfo);

        // Each later step returns at the first missing piece, so the distance and NPC info are set
        // even without a controller or agent.
        if (_controller == null) return;

        _richAI = _controller.GetComponent<RichAI>();

        if (_richAI == null) return;

        _rootNode.SetData(NodeDataType.RichAI, _richAI);
        _rootNode.SetData(NodeDataType.AITransform, _richAI.transform);
        var seeker = _richAI.GetComponent<Seeker>();

        if (seeker == null) return;

        _rootNode.SetData(NodeDataType.Seeker, seeker);
    }
}
