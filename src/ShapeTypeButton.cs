/*
 * On click, looks up the design UI through the service locator and asks it to switch to this
 * button's configured shape type; nothing happens if the lookup finds none.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShapeTypeButton : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private ChocolateDesignShapeType _shapeType;
    
    private ChocolateDesignUI _designUI;
    
    public ServiceLocator MyServiceLocator { get; set; }
    public ChocolateDesignShapeType ShapeType => _shapeType;

    public void OnClick()
    {
        MyServiceLocator.TryGetServiceLocatorComponent<ChocolateDesignUI>(out _designUI, false, true);
        if (_designUI != null)
        {
            _designUI.ChangeShapeType(_shapeType);
        }
    }
    
}
