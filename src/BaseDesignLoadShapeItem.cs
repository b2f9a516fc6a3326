/*
 * Base for a saved-layout list row. Loading closes the owning save/load window and deleting
 * destroys the row, and subclasses override both to act on the layout first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseDesignLoadShapeItem : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI _name;
    [SerializeField]
    protected Button _deleteButton;

    protected DesignSaveLoadUI _designSaveLoadShapeUI;

    protected void DisableDeleteButton()
    {
        _deleteButton.interactable = false;
    }
    
    public virtual void OnLoad()
    {
        _designSaveLoadShapeUI.CloseThisWindow();
    }
    
    public virtual void OnDelete()
    {
        Destroy(gameObject);
    }
}
