/*
 * Generic behaviour-tree task that calls Use on an IUsableByAI<T> target with a value fixed at
 * setup, and plays a use animation when it starts. SetupNode must run before each run, because
 * OnStop clears the target and the setup flag.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Use Item", menuName = "ScriptableObjects/AI Behaviour/Task/Use Item")]
public class TaskUseItem<T> : NodeTask
{
    AIInteraction _aiInteraction;
    IUsableByAI<T> _usableByAI;
    T _valueToPass;

    public void SetupNode(T valueToPass, AIAnimationType animationType, IUsableByAI usableByAI, bool canInterruptByFail = true, List<AIFunctionType> requiredFeatures = null)
    {
        _valueToPass = valueToPass;
        // The as-cast gives null when the target does not implement IUsableByAI<T>, which later
        // makes evaluation return Failure.
        _usableByAI = usableByAI as IUsableByAI<T>;
        _canInterruptByFailure = canInterruptByFail;
        _animationType = animationType;

        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;

        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
        _aiInteraction = new AIInteraction(_behaviourTree.Controller.MyServiceLocator);
        if (TryGetRootData<AIController>(NodeDataType.AIController, out var controller))
            controller.ChangeAnimation(_animationType == AIAnimationType.None ? AIAnimationType.UseMachine : _animationType);
    }

    protected override void OnStop()
    {
        _usableByAI = null;
        _aiInteraction = null;
        _isInitializedByNodeCreator = false;
    }

    protected override NodeState OnEvaluate()
    {
        if (_usableByAI == null)
            return NodeState.Failure;

        if (_aiInteraction == null)
            return NodeState.Failure;

        _usableByAI.Use(_valueToPass);
        return NodeState.Success;
    }
}
