/*
 * Game-over popup that the manager may not close. Its exit button hides the open page and loads
 * the main menu.
 */
using UnityEngine;

[System.Serializable]
public class PopUpGameOver : PopUp
{
    [SerializeField] private LoadingWindow _loadingWindow;

    private void OnEnable()
    {
        CanBeClosedByManager = false;
    }

    public override void OnDeleteWindow() {
        //Не удалять из менеджера до выхода из ГО
    }

    public override void OnExitButton()
    {
        pages[_currentPage].SetActive(false);
        _loadingWindow.OnMainMenuLoad();
    }
}
