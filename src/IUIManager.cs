/*
 * Adds, removes and queries overlay UI objects, and toggles the UI map.
 */
using UnityEngine;

public interface IUIManager
{
    void EnableUIMap(bool state);
    bool IsOverlayUIOpen();
    void AddOverlayUI(GameObject uiOverlay);
    void RemoveOverlayUI(GameObject uiOverlay);
    void RemoveLastOverlayUI();
    GameObject GetActiveOverlayUI();
}
