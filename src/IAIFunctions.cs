/*
 * Default methods that add and remove AI function types on the inherited RequiredFunctions list.
 * Adding skips types already present, and removing skips absent ones. The list overloads apply the
 * single-item versions one element at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface IAIFunctions : IRequiredAIFunctions
{
    public List<AIFunctionType> UpdateRequiredFeatures();
    public void AddRequiredFeatures(AIFunctionType requiredFeature)
    {
        // The Contains check keeps each function type in the list at most once.
        if(RequiredFunctions.Contains(requiredFeature)) return;
        RequiredFunctions.Add(requiredFeature);
    }

    public void RemoveRequiredFeatures(AIFunctionType requiredFeature)
    {
        if(!RequiredFunctions.Contains(requiredFeature)) return;
        RequiredFunctions.Remove(requiredFeature);
    }

    public void AddRequiredFeatures(List<AIFunctionType> requiredFeatures)
    {
        foreach(AIFunctionType functionType in requiredFeatures) AddRequiredFeatures(functionType);
    }

    public void RemoveRequiredFeatures(List<AIFunctionType> requiredFeatures)
    {
        foreach(AIFunctionType functionType in requiredFeatures) RemoveRequiredFeatures(functionType);
    }
}
