using SaveSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading screen shown while the game goes back to the main menu; the factory is saved first.
/// </summary>
public class LoadingWindow : MonoBehaviour
{
    [SerializeField] private GameObject _loadingScreen;
    [SerializeField] private string _mainMenuSceneName = "MainMenu";

    public void OnMainMenuLoad()
    {
        if (_loadingScreen != null)
            _loadingScreen.SetActive(true);

        FindObjectOfType<SaveManager>()?.Save();
        SceneManager.LoadScene(_mainMenuSceneName);
    }
}
