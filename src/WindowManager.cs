using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Opens and closes the game's windows. A window is a copy of a prefab with an IWindow component,
/// placed under the windows parent in priority order (the highest is on top) and joined to the
/// service locator. Opening and closing are written to the log.
/// </summary>
public class WindowManager : MonoBehaviour, IServiceLocatorComponent, ILogger
{
    /// <summary>
    /// Priority of the pause menu's windows, above every gameplay window.
    /// </summary>
    public const int PauseMenuBasePriority = 100;

    /// <summary>
    /// The HUD, hidden while the book is open.
    /// </summary>
    [SerializeField] private GameObject _mainCanvas;
    [SerializeField] private Transform _windowsParent;

    private readonly List<IWindow> _windows = new();

    public ServiceLocator MyServiceLocator { get; set; }
    public ObbeRelLogger.Logger Logger { get; set; }

    /// <summary>
    /// Creates an active copy of the window's prefab and returns it. Without a priority the
    /// window keeps its own.
    /// </summary>
    public GameObject CreateWindow(IWindow window, int? priority = null)
    {
        GameObject createdObject = Instantiate(window.MyObject, _windowsParent);
        IWindow createdWindow = (IWindow)createdObject.GetComponent(window.GetType());
        createdWindow.Manager = this;
        createdWindow.Priority = priority ?? window.Priority;
        _windows.Add(createdWindow);

        // A copy made after the start has its [ServiceLocatorComponent] members filled here.
        if (MyServiceLocator != null)
            MyServiceLocator.ConnectObject(createdObject.transform);

        createdObject.SetActive(true);
        SortWindows();
        Log($"Opened {window.MyObject.name}");
        return createdObject;
    }

    /// <summary>
    /// Closes an open window: it runs OnDeleteWindow, then its object is destroyed. A window not
    /// open here is ignored, so a window that closes itself from OnDeleteWindow closes once.
    /// </summary>
    public void DeleteWindow(IWindow window)
    {
        if (window == null || !_windows.Remove(window))
            return;

        if (window.MyObject != null)
            Log($"Closed {window.MyObject.name.Replace("(Clone)", string.Empty)}");

        window.OnDeleteWindow();
        if (window.MyObject != null)
            Destroy(window.MyObject);

        SortWindows();
    }

    public void ToggleMainCanvas(bool toggle)
    {
        if (_mainCanvas != null)
            _mainCanvas.SetActive(toggle);
    }

    /// <summary>
    /// Orders the windows by priority, newest last among equals; only the last one is on top.
    /// </summary>
    private void SortWindows()
    {
        _windows.RemoveAll(window => window.MyObject == null);
        List<IWindow> sorted = _windows.OrderBy(window => window.Priority).ToList();
        _windows.Clear();
        _windows.AddRange(sorted);

        for (int i = 0; i < _windows.Count; i++)
        {
            _windows[i].MyObject.transform.SetAsLastSibling();
            _windows[i].IsOnTop = i == _windows.Count - 1;
        }
    }

    private void Log(string message)
    {
        ((ILogger)this).TryRegisterLogger();
        Logger?.Log(ObbeRelLogger.LogType.Log, "Window Manager", this, message);
    }
}
