/*
 * Marks an object as usable by an AI and carries the same additional-operation settings as the
 * controllable marker. Unlike that marker, its properties are not serialized, so they do not
 * appear in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UsableByAI : MonoBehaviour, IServiceLocatorComponent, IUsableByAI<float>, IUsableByAI
{
    #region Properties
    public ServiceLocator MyServiceLocator { get; set; }
    public bool IsUsableByAI { get; set; }
    public bool HasAdditionalOperations { get; set; }
    public List<AdditionalOperation> AdditionalOperations { get; set; }
    #endregion

    #region Pubilc methods
    public void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, float valueToPass)
    {
        
    }
    
    public void Use(float valueToPass)
    {
        
    }
    #endregion
}
