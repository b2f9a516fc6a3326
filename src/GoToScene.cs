/*
 * Loads a scene by name, either the one set in the inspector or one passed in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToScene : MonoBehaviour
{
    [SerializeField] private string SceneName;
    
    public void LoadScene()
    {
        LoadScene(SceneName);
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
