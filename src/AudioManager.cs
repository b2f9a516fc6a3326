/*
 * A MonoBehaviour that declares no fields or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;


public class AudioManager : MonoBehaviour
{
}
