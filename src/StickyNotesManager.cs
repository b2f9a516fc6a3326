/*
 * Creates a sticky-note window through the WindowManager from a serialized prefab, fills it with
 * recipe steps and values, and can later delete it. Each SetNote call stores the new note in one
 * field and replaces any earlier reference, so DeleteNote acts only on the most recent note.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StickyNotesManager : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    [ServiceLocatorComponent(true, false)]
    private WindowManager _windowManager;
    [SerializeField] private StickyNoteUI _stickyNoteUIPrefab;

    /// <summary>
    /// Holds only the latest note created by either SetNote overload, and is null until the first
    /// call.
    /// </summary>
    private StickyNoteUI _createdStickyNoteUI;

    public void SetNote(List<RecipeBookStep> steps, int amountValue, float sliderValue)
    {
        _createdStickyNoteUI =
            _windowManager.CreateWindow(_stickyNoteUIPrefab, 0).GetComponent<StickyNoteUI>();


        if (_createdStickyNoteUI != null)
        {
            _createdStickyNoteUI.SetNote(this, steps, amountValue, sliderValue);
        }
    }

    public void SetNote(List<RecipeBookStep> steps, int amountValue, float sliderValue, float temperingTemperature, float cristalizeTemperature)
    {
        _createdStickyNoteUI =
            _windowManager.CreateWindow(_stickyNoteUIPrefab, 0).GetComponent<StickyNoteUI>();


        if (_createdStickyNoteUI != null)
        {
            _createdStickyNoteUI.SetNote(this, steps, amountValue, sliderValue, temperingTemperature, cristalizeTemperature);
        }
    }

    public void Rebuild(RectTransform recipeRectTransform)
    {
        StartCoroutine(RebuildCoroutine(recipeRectTransform));
    }

    private void RebuildLayout(RectTransform rectTransform)
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    /// <summary>
    /// Waits one frame with yield return null before forcing the rebuild. The coroutine runs on
    /// this component, so disabling or destroying it cancels a pending rebuild.
    /// </summary>
    IEnumerator RebuildCoroutine(RectTransform rectTransform)
    {
        yield return null;

        RebuildLayout(rectTransform);
    }

    public void DeleteNote()
    {
        if (_createdStickyNoteUI == null) return;

        _windowManager.DeleteWindow(_createdStickyNoteUI);
    }
}
