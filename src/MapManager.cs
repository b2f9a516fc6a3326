/*
 * Shows or hides a map object and a map debugger from keyboard input polled each frame in
 * CustomUpdate. Pressing N opens the map, shows the cursor and allows zooming, and pressing it
 * again reverses all three. D toggles the debugger only while the map is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapManager : MonoBehaviour, IManager, IServiceLocatorComponent, IAwake, IUpdateable, IStartable
{
    [SerializeField] private GameObject _seampleMap;
    
    [SerializeField] private GameObject _mapDebugger;
    
    private bool _exampleMapEnabled;
    private bool _mapDebuggerEnabled;
    
    
    [ServiceLocatorComponent(true)]private CursorManager _cursorManager;

    public bool CanZoom { get; private set; }

    #region IServiceLocatorComponent implementation

    public ServiceLocator MyServiceLocator { get; set; }

    #endregion

    #region IManager implementation
    
    public bool Enabled => true;
    #endregion
    
    #region IAwake implementation
    
    public void CustomAwake()
    {
        // The map starts hidden, matching _exampleMapEnabled starting false, so the first N press
        // opens it.
        _seampleMap.SetActive(false);
    }

    public void CustomStart()
    {
    }

    public void CustomReset()
    {
    }
    #endregion
    
    #region IUpdateable implementation

    public void CustomUpdate()
    {
        ToggleMapVisibility();
        ToggleMapDebuggerVisibility();
    }

    #endregion

    /// <summary>
    /// GetKeyDown is true only on the frame the key goes down, so holding N toggles the map once.
    /// </summary>
    private void ToggleMapVisibility()
    {
        // If th player is not pressing the key, return
        if (!Input.GetKeyDown(KeyCode.N)) return;
        
        if (!_exampleMapEnabled)
        {
            _seampleMap.SetActive(true);
            _cursorManager.ActivateCursor();
            CanZoom = true;
        }
        else
        {
            _seampleMap.SetActive(false);
            _cursorManager.DeactivateCursor();
            CanZoom = false;
        }
        
        _exampleMapEnabled = !_exampleMapEnabled; // Toggle the value
    }
    
    private void ToggleMapDebuggerVisibility()
    {
        // CanZoom doubles as the map-open flag, so D does nothing while the map is hidden.
        if (!CanZoom) return;
        
        // If th player is not pressing the key, return
        if (!Input.GetKeyDown(KeyCode.D)) return;
        
        if (!_mapDebuggerEnabled)
        {
            _mapDebugger.SetActive(true);
        }
        else
        {
            _mapDebugger.SetActive(false);
        }
        
        _mapDebuggerEnabled = !_mapDebuggerEnabled; // Toggle the value
    }
}
