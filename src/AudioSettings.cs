using UnityEngine;

/// <summary>
/// In global-namespace scripts, this name is picked over UnityEngine.AudioSettings.
/// </summary>
public class AudioSettings : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
