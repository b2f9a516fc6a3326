/*
 * Runs the chocolate design mode: it spawns a base chocolate under _spawnPoint, opens a blocking
 * design window, and creates, clones, saves and loads the shapes placed on that base. Each added
 * shape is instantiated under the base's Content transform, given the default material and
 * registered with the UI, and an interactively created one is selected at once so the player drags
 * it. A running space cost checked against _maxSpaceCost limits how many shapes fit, and
 * RefreshBar is invoked after it changes; shapes hand their cost back when destroyed. _changed
 * marks unsaved edits and is cleared by Save and LoadShapes.
 */
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.InputSystem;
using DG.Tweening;
public class ChocolateDesignController : BaseDesignController
{
    [Space(10f)]
    [SerializeField] private ChocolateDesignUI _chocolateDesignUIPrefab;
    [SerializeField] private DesignBaseItem _spawnPrefab;
    [SerializeField] private Transform _spawnPoint;
    /// <summary>
    /// Added to the local position of each interactively spawned or cloned shape after its local y
    /// is set to zero.
    /// </summary>
    [SerializeField] private Vector3 _offset;
    [SerializeField] private Material _defaultMaterial;

    private ChocolateDesignUI _createdChocolateDesignUI;
    private DesignBaseItem _spawnedDesignObject;

    public DesignBaseItem SpawnedDesignObject => _spawnedDesignObject;
    private BaseChocolateShape _currentShape;

    /// <summary>
    /// Target yaw of the base object, accumulated by RotateDesignObject.
    /// </summary>
    private float _angle;

    private BlockingWindowOpener<ChocolateDesignUI> _windowOpener = new BlockingWindowOpener<ChocolateDesignUI>();

    protected override void CheckRay()
    {
        // Ray checks are skipped while the save/load shape panel exists.
        if (_createdChocolateDesignUI.CreatedChocolateDesignSaveLoadShapeUI != null) return;
        base.CheckRay();
    }

    public override void StartUse()
    {
        base.StartUse();
        // Each session starts from the first base chocolate in the manager's list, which must not
        // be empty.
        _currentShape = _designManager.BaseChocolates[0];
        SpawnDesignElement();
    }

    public void ChangeBaseShape(string newShapeGuid)
    {
        // An unknown guid keeps the current _currentShape and the old base object.
        BaseChocolateShape newShape = _designManager.BaseChocolates.FirstOrDefault(shape => shape.Guid == newShapeGuid);

        if (newShape == null)
            return;

        _currentShape = newShape;
       
        // The dropdown is synced here; the overload that takes a shape object skips this and does
        // no null check.
        _createdChocolateDesignUI.SetShapeDropDown(newShapeGuid);

        RestartDesignObject();
    }

    public void ChangeBaseShape(BaseChocolateShape newShape)
    {
        _currentShape = newShape;
        RestartDesignObject();
    }

    private void SpawnDesignElement()
    {
        // Replaces any previous base, which also destroys its child shapes and so runs their cost
        // refunds.
        if (_spawnedDesignObject != null) Destroy(_spawnedDesignObject.gameObject);
        _spawnedDesignObject = Instantiate(_currentShape.DesignPrefab, _spawnPoint.position, _spawnPoint.rotation);
        SetMaterial(_spawnedDesignObject.transform);
        _spawnedDesignObject.transform.SetParent(_spawnPoint);
        _spawnedDesignObject.transform.position = _spawnedDesignObject.transform.position;
        _angle = _spawnedDesignObject.transform.rotation.eulerAngles.y;
        // The ground plane used for mouse rays is set to the height of Content, where shapes sit.
        SetGroundHeight(_spawnedDesignObject.Content.transform.position.y);
    }

    public override void StopUse()
    {
        // Order: base teardown, clear the current element and selection, unblock the player, then
        // destroy the base object.
        base.StopUse();
        ClearCurrentElement();
        _selectedElement = null;
        _windowOpener.UnblockPlayer();
        Destroy(_spawnedDesignObject.gameObject);
    }

    public override void OnBack()
    {
        base.OnBack();
        _createdChocolateDesignUI.SwitchPanels(true);

        if (_createdChocolateDesignUI != null)
        {
            _createdChocolateDesignUI.OnBack();
        }
    }

    public override void ClearCurrentElement()
    {
        base.ClearCurrentElement();
        _createdChocolateDesignUI.SwitchPanels(true);
    }

    public override void SetCurrentElement(BaseDesignElement newElement)
    {
        base.SetCurrentElement(newElement);
        _createdChocolateDesignUI.SwitchPanels(false);
    }

    protected override BaseDesignElement SpawnCloneElement(BaseDesignElement elementToClone)
    {
        ChocolateDesignShape clonedDesignShape = elementToClone as ChocolateDesignShape;
       
        if (clonedDesignShape == null)
            return base.SpawnCloneElement(elementToClone);

        // Over budget the clone falls back to the base result: cost 2, current 7, max 8 gives 9 >
        // 8 and refuses, while current 6 gives exactly 8, which is allowed.
        if (clonedDesignShape.DesignShapeInfo.PlaceCost + _currentSpaceCost > _maxSpaceCost)
        {
            IsMaxSpace();
            return base.SpawnCloneElement(elementToClone);
        }
        // The cost is charged before instantiating.
        _currentSpaceCost += clonedDesignShape.DesignShapeInfo.PlaceCost;
        RefreshBar?.Invoke();

        ChocolateDesignShape spawned = Instantiate(clonedDesignShape.DesignShapeInfo.ShapePrefab,
                                    clonedDesignShape.transform.position,
                                    clonedDesignShape.transform.rotation);

        if (spawned == null)
            return base.SpawnCloneElement(elementToClone);

        SetMaterial(spawned.transform);
        spawned.transform.SetParent(_spawnedDesignObject.Content);
        // The clone starts at the original's world position, then gets local y 0 on Content plus
        // _offset, so it appears beside the original.
        spawned.transform.localPosition = new Vector3(spawned.transform.localPosition.x,
                                                                     0,
                                                                     spawned.transform.localPosition.z)
                                                                     + _offset;
        spawned.Initialize(clonedDesignShape.DesignShapeInfo, this);

        _createdChocolateDesignUI.SpawnElement(clonedDesignShape.DesignShapeInfo, spawned);

        _createdChocolateDesignUI.SwitchPanels(false);
        // Selecting from the UI warps the cursor onto the clone so it follows the mouse right
        // away.
        spawned.SelectThisElementFromUI();
        _changed = true;

        return spawned;
    }

    public override void CreateWindow()
    {
        if (_windowOpener == null) return;

        // Pause handlers are attached before the window opens so its start event reaches them;
        // DeleteWindow detaches them.
        _windowOpener.OnStart += PauseBegin;
        _windowOpener.OnEnd += PauseEnd;
        _windowOpener.OnOpenWindow(_chocolateDesignUIPrefab, out _createdChocolateDesignUI, new PlayerInputDesignState(_playerInputBlocker.InputManager));

        if (_createdChocolateDesignUI == null)
            return;

        // The window receives the exit-dialog callback, every shape type the manager offers, and
        // this controller.
        _createdChocolateDesignUI.InitializeWindow(CreateExitModalWindow,
                                                   _designManager.DesignShapesInfos,
                                                   this);
    }

    private void RestartDesignObject()
    {
        // The UI list is cleared before the base respawns, because the old base's shapes are
        // destroyed with it.
        _createdChocolateDesignUI.OnClear();
        SpawnDesignElement();
    }

    /// <summary>
    /// Starting at 0 with angle 90, the base tweens to yaw 90 over 0.5 s; a new call kills an
    /// unfinished tween and retargets from the accumulated angle.
    /// </summary>
    public override void RotateDesignObject(float angle)
    {
        _angle += angle;
        _spawnedDesignObject.transform.DOKill();
        _spawnedDesignObject.transform.DORotate(Vector3.up * _angle, 0.5f);
    }

    public override void DeleteWindow()
    {
        _windowOpener.OnStart -= PauseBegin;
        _windowOpener.OnEnd -= PauseEnd;
    }

    public void SpawnShape(DesignShapeInfo designShapeInfo)
    {
        // Refuses while another element is current; the budget check matches the cloning path.
        if (_currentElement != null) return;
        if (designShapeInfo.PlaceCost + _currentSpaceCost > _maxSpaceCost)
        {
            IsMaxSpace();
            return;
        }
        _currentSpaceCost += designShapeInfo.PlaceCost;
        RefreshBar?.Invoke();

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // The shape appears where the mouse ray meets the plane at _groundLevel, with the base's
        // rotation, then gets local y 0 on Content plus _offset.
        Plane groundPlane = new Plane(Vector3.up, _groundLevel);

        if (!groundPlane.Raycast(ray, out float distance))
        {
            return;
        }

        Vector3 point = ray.GetPoint(distance);

        _selectedElement = Instantiate(designShapeInfo.ShapePrefab, point,_spawnedDesignObject.transform.rotation);
        SetMaterial(_selectedElement.transform);
        _selectedElement.transform.SetParent(_spawnedDesignObject.Content);
        _selectedElement.transform.localPosition = new Vector3(_selectedElement.transform.localPosition.x,
                                                                     0,
                                                                     _selectedElement.transform.localPosition.z) 
                                                                     + _offset;

        if (!(_selectedElement is ChocolateDesignShape chocolateDesignShape))
            return;

        chocolateDesignShape.Initialize(designShapeInfo, this);

        _createdChocolateDesignUI.SpawnElement(designShapeInfo, chocolateDesignShape);

        _createdChocolateDesignUI.SwitchPanels(false);

        _selectedElement.SelectThisElementFromUI();

        _changed = true;
    }

    /// <summary>
    /// Only one renderer is changed: the model's own, or else the first one found in its children.
    /// A missing model, material or renderer leaves it untouched.
    /// </summary>
    private void SetMaterial(Transform model)
    {
        if (model == null)
            return;
        if (_defaultMaterial == null)
            return;

        Renderer materialRender = model.GetComponent<Renderer>();

        if (materialRender == null)
            materialRender = model.GetComponentInChildren<Renderer>();

        if (materialRender == null)
            return;

        materialRender.material = _defaultMaterial;
    }

    public override void Save(string shapeName)
    {
        ShapeLayoutSaveInfo shapeLayoutSave = new ShapeLayoutSaveInfo();
        shapeLayoutSave.ShapeName = shapeName;
        shapeLayoutSave.BaseGuid = _currentShape.Guid;
        shapeLayoutSave.BaseShapeType = _currentShape.ShapeType;

        // Iterates only direct children of Content; children without a ChocolateDesignShape are
        // skipped.
        foreach (Transform item in _spawnedDesignObject.Content)
        {
            ChocolateDesignShape chocolateDesignShape = item.GetComponent<ChocolateDesignShape>();

            if (chocolateDesignShape == null) continue;

            ShapeSaveInfo shapeSaveInfo = new ShapeSaveInfo(chocolateDesignShape);
            shapeLayoutSave.AddShape(shapeSaveInfo);
        }

        Logger?.Log(LogType.Log, "Chocolate Design Controller", this, $"Controller saved {shapeLayoutSave.ShapeName} layout", "", "Save");

        _designManager.AddShapeLayout(shapeLayoutSave);

        _changed = false;
    }

    /// <summary>
    /// A known base guid respawns the base, clearing the old shapes and UI; entries whose guid
    /// matches no shape type are skipped.
    /// </summary>
    public void LoadShapes(ShapeLayoutSaveInfo saveShapesInfo)
    {
        ChangeBaseShape(saveShapesInfo.BaseGuid);

        if (saveShapesInfo.Shapes != null && saveShapesInfo.Shapes.Count > 0)
        {
            foreach (ShapeSaveInfo shapeToLoad in saveShapesInfo.Shapes)
            {
                DesignShapeInfo chocolateShape = _designManager.DesignShapesInfos.FirstOrDefault(item => item.Guid == shapeToLoad.Guid);
                if (chocolateShape != null)
                {
                    ChocolateDesignShape spawnedDesignShape = Instantiate(chocolateShape.ShapePrefab);
                    SetMaterial(spawnedDesignShape.transform);

                    spawnedDesignShape.Initialize(chocolateShape, this);
                    spawnedDesignShape.transform.SetParent(_spawnedDesignObject.Content);
                    // Stored local position and rotation are restored exactly, with no _offset
                    // added.
                    spawnedDesignShape.transform.localPosition = shapeToLoad.Position.Vector3;
                    spawnedDesignShape.transform.localRotation = shapeToLoad.Rotation.Quaternion;

                    _createdChocolateDesignUI.SpawnElement(chocolateShape, spawnedDesignShape);

                    // Loaded costs are added without the _maxSpaceCost check, so a loaded layout
                    // can exceed the limit.
                    _currentSpaceCost += spawnedDesignShape.DesignShapeInfo.PlaceCost;
                }
            }
        }

        Logger?.Log(LogType.Log, "Chocolate Design Controller", this, $"Controller loaded {saveShapesInfo.ShapeName} layout", "", "LoadShapes");

        RefreshBar?.Invoke();
        _changed = false;
    }

    public void DeleteShapeFromSavedList(ShapeLayoutSaveInfo saveShapesInfo)
    {
        _designManager.RemoveShapeLayout(saveShapesInfo);
    }
}
