/*
 * Defines what WindowManager needs from a window: priority, closing, cursor and crosshair flags.
 * Deleting is handled by default through the window's manager.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

public interface IWindow {

    public WindowManager Manager { get; set; }
    public GameObject MyObject { get; }
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; }
    public bool IsOnTop { get; set; }
    public bool ShouldActivateCursor { get; set; }
    public bool ShouldDeactivateCrosshair { get; set; }
    /// <summary>
    /// Manager must be assigned before this is called; a null Manager throws.
    /// </summary>
    public void DeleteWindow() {
        Manager.DeleteWindow(this);
    }
    public void OnDeleteWindow() { /*DEFAULT IMPLEMENTATION*/ }
}
