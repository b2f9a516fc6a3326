/*
 * Opens one window from a prefab through WindowManager at pause-menu priority. Further requests
 * are ignored while the previously created window object still exists.
 */
using UnityEngine;

public class WindowCreator : MonoBehaviour, IServiceLocatorComponent {

    [ServiceLocatorComponent]
    private WindowManager _windowManager;
    [SerializeField]
    private GameObject _window;
    public ServiceLocator MyServiceLocator { get; set; }
    private GameObject _currentWindow; 

    public void CreateWindow() {
        // Unity's null check becomes true once the window is destroyed, which allows a new one.
        if(_currentWindow != null) {
            return;
        }
        if(_window.TryGetComponent(out IWindow window)) {
            _currentWindow = _windowManager.CreateWindow(window, WindowManager.PauseMenuBasePriority);
        }
    }
}
