/*
 * A MonoBehaviour with empty Start and Update callbacks.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;

public class PlayerLocationChecker : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
