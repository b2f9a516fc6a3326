using SaveSystem;
using UnityEngine;

[RequireComponent(typeof(GoToScene))]
public class BackToMenu : MonoBehaviour
{
    private GoToScene _goToScene;

    void Start()
    {
        // RequireComponent makes sure this lookup finds one before Update first runs.
        _goToScene = GetComponent<GoToScene>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            // The factory is left, so it is saved first.
            FindObjectOfType<SaveManager>()?.Save();
            _goToScene.LoadScene();
        }
    }
}
