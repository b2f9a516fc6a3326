/*
 * Page with several progress trees, showing one at a time. OpenTree hides all trees, shows the one
 * at the index and moves the highlight to the given selector.
 */
using UnityEngine;

public class BookProgressTreePage : BaseBookPage
{
    [SerializeField] private ProgressTree[] _progressTrees;
    [SerializeField] private ReputationLevelButton _startButton;

    private int _latOpenTreeIndex = -1;
    private ButtonSelector _currentSelector;

    public override void OpenPage()
    {
        base.OpenPage();
       
        // -1 means no tree has been opened, so the start button is pressed instead. Later opens
        // pass the same index, so OpenTree returns early and the last tree stays shown.
        if (_latOpenTreeIndex == -1)
            _startButton.OnButtonDown();
        else
            OpenTree(_latOpenTreeIndex, _currentSelector);
    }

    public void OpenTree(int index, ButtonSelector buttonSelector)
    {
        // Reopening the current tree does nothing, leaving the highlight as it is.
        if (index == _latOpenTreeIndex)
            return;

        if (_currentSelector != null)
            _currentSelector.SetSelecting(false);

        _currentSelector = buttonSelector;

        _latOpenTreeIndex = index;

        foreach (ProgressTree progressTree in _progressTrees)
            progressTree.gameObject.SetActive(false);

        _currentSelector.SetSelecting(true);
        // The index must lie within _progressTrees.
        _progressTrees[_latOpenTreeIndex].gameObject.SetActive(true);
    }
}
