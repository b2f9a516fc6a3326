/*
 * Destroys each listed object as soon as this component wakes.
 */
using UnityEngine;

public class UIStartCleaner : MonoBehaviour {
    [SerializeField]
    private GameObject[] _objectsToRemove;

    private void Awake() {
        foreach(var item in _objectsToRemove) {
            Destroy(item);
        }
    }
}
