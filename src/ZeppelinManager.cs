/*
 * Flies two zeppelins with DOTween sequences: the shop zeppelin goes to the manufacture point, and
 * the order zeppelin goes to a DeliveryBalloon's products holder. Each outbound trip runs only
 * while its busy flag is false and sets it, and this class never clears those public flags. Going
 * out moves horizontally, pauses a second and then descends; going back closes, climbs to the
 * StartPos height and heads for the back point, after which ZeppelinFlewAway resets and hides the
 * zeppelin. A separate countdown, begun by StartParcelCount, makes ShopManager spawn the parcel if
 * it isn't taken in time.
 */
using System.Collections;
using DG.Tweening;
using ObbeRelLogger;
using UnityEngine;
using LogType = ObbeRelLogger.LogType;

public class ZeppelinManager : MonoBehaviour, IServiceLocatorComponent, ILogger
{
    #region Service Locator

    [ServiceLocatorComponent]
    private ShopManager _shopManager;

    #endregion

    #region Serialize Fields

    /// <summary>
    /// Seconds for each horizontal leg before scaling: with 10 and a multiplier of 0.5 a leg takes
    /// 5 seconds.
    /// </summary>
    [SerializeField] private float _flightTime;
    /// <summary>
    /// Counted against an int loop, so 3.5 gives four one-second waits.
    /// </summary>
    [SerializeField] private float _timeToTakeParcel;
    /// <summary>
    /// Only read through OrderZeppelinPosY; this class doesn't use it for any movement.
    /// </summary>
    [SerializeField] private float _orderZeppelinPosY;

    [SerializeField] private Transform _shopDropPoint;

    [SerializeField] private Transform _zeppelinManufacturePoint;

    [SerializeField] private Transform _zeppelinBackPoint;

    [SerializeField] private Zeppelin _shopZeppelin;
    [SerializeField] private Zeppelin _orderZeppelin;

    #endregion

    #region Private Fields

    private DeliveryBalloon _orderDeliveryBaloon;
    private float _speedMultiplier = 1f;

    private Coroutine _timeToTakeParcelCounter;
    [field: ServiceLocatorComponent] public Logger Logger { get; set; } = null;

    #endregion

    #region Public Properties

    public ServiceLocator MyServiceLocator { get; set; }
    public bool ShopZeppelinIsBusy = false;
    public bool OrderZeppelinIsBusy = false;
    /// <summary>
    /// Polled by TimeToTakeParcelCounter; both parcel flags are cleared when the shop zeppelin
    /// departs.
    /// </summary>
    public bool ParcelIsTaken = false;
    public bool ParcelIsReadyToTake = false;

    public Transform ShopDropPoint => _shopDropPoint;

    public DeliveryBalloon OrderDeliveryBaloon => _orderDeliveryBaloon;

    public float OrderZeppelinPosY => _orderZeppelinPosY;

    #endregion

    #region MonoBehaviours

    void Start()
    {
        ((ILogger)this).TryRegisterLogger();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The open trigger fires only after the zeppelin has descended, because openWait is true.
    /// </summary>
    public void ShopZeppelinGoToManufacture()
    {
        if (ShopZeppelinIsBusy)
            return;

        ParcelIsTaken = false;
        ParcelIsReadyToTake = false;
        ShopZeppelinIsBusy = true;
        ZeppelinGoToManufacture(_shopZeppelin, _zeppelinManufacturePoint, "ShopOpen", true);
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, $"{_shopZeppelin.name} go to Manufacture");
    }

    public void ShopZeppelinGoBack()
    {
        ZeppelinGoBack(_shopZeppelin);
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, $"{_shopZeppelin.name} go back");
    }

    public void OrderZeppelinGoToManufacture(DeliveryBalloon orderPoint)
    {
        if (OrderZeppelinIsBusy)
            return;

        OrderZeppelinIsBusy = true;
        // The balloon must be set first because the flight targets its ProductsHolder.
        SetOrderPoint(orderPoint);
        ZeppelinGoToManufacture(_orderZeppelin, _orderDeliveryBaloon.ProductsHolder, "OrderOpen", false);
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, $"{_orderZeppelin.name} go to Manufacture");
    }

    public void OrderZeppelinGoBack()
    {
        ZeppelinGoBack(_orderZeppelin, false);
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, $"{_orderZeppelin.name} go back");
    }

    /// <summary>
    /// The descent lasts as many seconds as the height gap in units, e.g. 12 units take 12 seconds,
    /// and the speed multiplier does not affect it; the gap is measured from where the zeppelin is
    /// when the trip starts.
    /// </summary>
    private void ZeppelinGoToManufacture(Zeppelin currentZeppelin, Transform deliveryPoint, string triggerName,
        bool openWait)
    {
        currentZeppelin.gameObject.SetActive(true);
        currentZeppelin.PlayAudio();
        currentZeppelin.OnStartZeppelin();
        float zeppelinHeight = Mathf.Abs(currentZeppelin.transform.position.y - deliveryPoint.position.y);
        currentZeppelin.TogglePropellersAnimation(true);

        Logger?.Log(LogType.Log, "Zeppelin Manager", this, $"{currentZeppelin.name} start \"Go to manufacture\" sequence");
        var sequence = DG.Tweening.DOTween.Sequence();
        // Join runs the Z move alongside the X move, so both axes arrive together.
        sequence
            .Append(currentZeppelin.transform.DOMoveX(deliveryPoint.position.x, _flightTime * _speedMultiplier)
                .SetEase(Ease.OutQuad))
            .Join(currentZeppelin.transform.DOMoveZ(deliveryPoint.position.z, _flightTime * _speedMultiplier)
                .SetEase(Ease.OutQuad));

        // With openWait false the open trigger fires right after the horizontal leg, before the
        // one-second pause and the descent.
        if (!openWait)
            sequence.AppendCallback(() => StartAnimation(currentZeppelin, triggerName));

        sequence.AppendInterval(1);

        // Append returns the sequence, so this SetEase and OnComplete act on the whole sequence
        // rather than on the descent, and ZeppelinArrived runs when everything appended has
        // played.
        sequence
            .Append(currentZeppelin.transform.DOMoveY(deliveryPoint.position.y, zeppelinHeight))
            .SetEase(Ease.InOutQuad)
            .OnComplete(() => ZeppelinArrived(currentZeppelin));

        if(openWait)
            sequence.AppendCallback(() => StartAnimation(currentZeppelin, triggerName));

    }

    /// <summary>
    /// Both branches climb and fly back. With changePosY true, closing, a 2-second wait, a 5-second
    /// climb and the flight run one after another. With false, the wait comes before closing and
    /// the climb and flight run together.
    /// </summary>
    private void ZeppelinGoBack(Zeppelin currentZeppelin, bool changePosY = true)
    {
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, $"{currentZeppelin.name} start \"Go back\" sequence");
        var sequence = DG.Tweening.DOTween.Sequence();
        if (changePosY)
        {
            sequence.AppendCallback(() => StartAnimation(currentZeppelin, "Close"));
            sequence.AppendInterval(2);
            sequence.Append(currentZeppelin.transform.DOMoveY(currentZeppelin.StartPos.y, 5)
                .SetEase(Ease.InOutQuad));
            sequence.Append(currentZeppelin.transform.DOMove(_zeppelinBackPoint.position, _flightTime * _speedMultiplier)
                    .SetEase(Ease.InQuad))
                .OnComplete(() => ZeppelinFlewAway(currentZeppelin));
            return;
        }
        
        sequence.AppendInterval(2);
        sequence.AppendCallback(() => StartAnimation(currentZeppelin, "Close"));
        sequence.Append(currentZeppelin.transform.DOMoveY(currentZeppelin.StartPos.y, 5)
            .SetEase(Ease.InOutQuad));
        sequence.Join(currentZeppelin.transform.DOMove(_zeppelinBackPoint.position, _flightTime * _speedMultiplier)
                .SetEase(Ease.InQuad))
            .OnComplete(() => ZeppelinFlewAway(currentZeppelin));
        
    }

    private void StartAnimation(Zeppelin currentZeppelin, string triggerName)
    {
        currentZeppelin.StartOpenAnimation(triggerName);
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, $"{currentZeppelin.name} start animation ({triggerName})");
    }

    private void ZeppelinArrived(Zeppelin currentZeppelin)
    {
        currentZeppelin.ZeppelinArrived();
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, $"{currentZeppelin.name} arrived");
    }

    private void ZeppelinFlewAway(Zeppelin currentZeppelin)
    {
        // Snapping back to StartPos makes the next trip begin from the same spot.
        currentZeppelin.transform.position = currentZeppelin.StartPos;
        currentZeppelin.TogglePropellersAnimation(false);
        currentZeppelin.gameObject.SetActive(false);
        currentZeppelin.ZeppelinFlewAway();
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, $"{currentZeppelin.name} flew away");
    }

    /// <summary>
    /// Stopping any earlier countdown first means a new call restarts the full wait instead of
    /// running two.
    /// </summary>
    public void StartParcelCount()
    {
        StopParcelCount();

        ParcelIsReadyToTake = true;
        _timeToTakeParcelCounter = StartCoroutine(TimeToTakeParcelCounter());
    }

    /// <summary>
    /// Neither the coroutine field nor ParcelIsReadyToTake is reset here.
    /// </summary>
    public void StopParcelCount()
    {
        if (_timeToTakeParcelCounter != null)
            StopCoroutine(_timeToTakeParcelCounter);
    }

    /// <summary>
    /// ParcelIsTaken is checked before each wait, never after the last one. With 3 the checks fall
    /// at 0, 1 and 2 seconds, so a parcel taken during the final second still triggers the spawn at
    /// 3 seconds.
    /// </summary>
    private IEnumerator TimeToTakeParcelCounter()
    {
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, "Parcel counter start...");
        for (int progress = 0; progress < _timeToTakeParcel; progress++)
        {
            if (ParcelIsTaken)
            {
                Logger?.Log(LogType.Log, "Zeppelin Manager", this, "Player collected parcel");
                yield break;
            }
            yield return new WaitForSeconds(1);
        }
        _shopManager.SpawnParcel(false);
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, "Parcel dropped automatically");
    }

    private void SetOrderPoint(DeliveryBalloon newPosition)
    {
        _orderDeliveryBaloon = newPosition;
    }

    /// <summary>
    /// The balloon reference is kept afterwards, so another call collects from the same balloon
    /// again.
    /// </summary>
    public void CollectOrder()
    {
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, "Order Zeppelin try collect order...");
        if (_orderDeliveryBaloon == null)
            return;
        _orderDeliveryBaloon.CollectOrder();
        OrderZeppelinGoBack();
        Logger?.Log(LogType.Log, "Zeppelin Manager", this, "Order collected!");
    }

    /// <summary>
    /// Scales only the horizontal legs of sequences started after the call; a larger value makes
    /// them slower.
    /// </summary>
    public void SetSpeedMultiplier(float multiplier)
    {
        _speedMultiplier = multiplier;
    }

    #endregion
    public void Initialize()
    {
        _shopZeppelin.transform.position = _shopZeppelin.StartPos;
        _orderZeppelin.transform.position = _orderZeppelin.StartPos;
        
        // The shop zeppelin stays visible only while shop orders exist; the order zeppelin is
        // always hidden.
        if (_shopManager.ShopOrders.Count <= 0)
            _shopZeppelin.gameObject.SetActive(false);
        _orderZeppelin.gameObject.SetActive(false);

    }
}
