/*
 * Grows and lifts a delivery balloon with DOTween, then hands it to the zeppelin manager for
 * pickup. StartDelivery stores the callback, plays a random sound and runs a two-stage tween. When
 * the tween finishes, the animator switches to idle and the zeppelin manager is asked to fetch
 * this balloon. CollectOrder then fires the stored callback and destroys the balloon three seconds
 * later.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class DeliveryBalloon : MonoBehaviour, IServiceLocatorComponent, IPlayAudio, ILogger
{
    [ServiceLocatorComponent]
    private ZeppelinManager _zepppelinManager;

    [SerializeField]
    private Transform _baloon;
    [SerializeField]
    private Transform _productsHolder;
    [SerializeField]
    private float _baloonScale;
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private AudioPlayer _audioPlayer;
    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private AudioStorage _audioStorage;

    /// <summary>
    /// Set by StartDelivery and invoked by CollectOrder. If CollectOrder runs first it is still
    /// null, and the null-conditional call then does nothing.
    /// </summary>
    private UnityAction _onCollectDelivery;

    public ServiceLocator MyServiceLocator { get; set; }
    public Transform ProductsHolder { get { return _productsHolder; } }
    [field: ServiceLocatorComponent] public ObbeRelLogger.Logger Logger { get; set; }

    private void Start()
    {
        ((ILogger)this).TryRegisterLogger();
    }
    
    public void StartDelivery(UnityAction onCollectDelivery)
    {
        Logger?.Log(LogType.Log, "Delivery Balloon", this, $"Balloon start delivery");
        _onCollectDelivery = onCollectDelivery;
        ((IPlayAudio)this).PlayOneShotWithAudioSourceSetting(_audioPlayer, _audioSource, _audioStorage.GetRandomAudioEventVariant());
        Sequence sequence = DOTween.Sequence();

        // The first stage joins three tweens: X and Z scale over 4 seconds and a 1.5-unit rise
        // over 1 second. The next Append starts only after the 4-second scale has finished.
        sequence.Append(_baloon.DOScaleX(_baloonScale, 4).SetEase(Ease.OutQuad));
        sequence.Join(_baloon.DOScaleZ(_baloonScale, 4).SetEase(Ease.OutQuad));
        sequence.Join(transform.DOMoveY(transform.position.y + 1.5f, 1).SetEase(Ease.OutQuad));
        // Append returns the sequence, so OnComplete applies to the whole sequence. Idle and the
        // zeppelin request therefore start after the 5-second climb to the zeppelin's height,
        // about 9 seconds after the start.
        sequence.Append(transform.DOMoveY(_zepppelinManager.OrderZeppelinPosY, 5).SetEase(Ease.InOutQuad)).OnComplete(() => { _animator.SetBool("Idle", true); _zepppelinManager.OrderZeppelinGoToManufacture(this); });
    }

    public void CollectOrder()
    {
        _onCollectDelivery?.Invoke();
        Logger?.Log(LogType.Log, "Delivery Balloon", this, $"Zeppelin collect balloon");
        Destroy(gameObject, 3);
    }
}
