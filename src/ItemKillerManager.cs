/*
 * A trigger volume that handles whatever leaves it. The player is faded out, moved to a spawn
 * point and faded back in, with gravity zeroed and blocked until then. Items whose visual is not
 * on the Hand layer are stopped and snapped back to a respawn point. Each such item raises a
 * counter: reaching the configured threshold grants a stat, sends an achievement notice and clears
 * the counter; otherwise a restarted timer coroutine clears it later. Both paths send
 * notifications, and items also queue a non-mandatory popup.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using DG.Tweening;
using I2.Loc;

/// <summary>
/// An item killer
/// </summary>
public class ItemKillerManager : MonoBehaviour, ILogger, IServiceLocatorComponent
{
    [ServiceLocatorComponent(true)] private NotificationsSystem _notifications;
    [ServiceLocatorComponent(true)] private PlayerManager _playerManager;
    [ServiceLocatorComponent(true)] private FadeOutInManager _fadeManager;
    [ServiceLocatorComponent(true)] private PopUpManager _popUpManager;
    [ServiceLocatorComponent(true)] private PlayerSpawnPoint _playerSpawnPoint;
    [ServiceLocatorComponent(true)] private StatsManager _statsManager;
    [SerializeField] private Transform _respawnPoint;
    [SerializeField] private LocalizedString _notificationText;
    [SerializeField] private LocalizedString _notificationTextAchievement;
    [SerializeField] private LocalizedString _notificationTextPlayer;
    [SerializeField] private NPCInfo _nugatInfo;
    [SerializeField] private PopUp _garbagePopup;
    [SerializeField] private ActionStat _achievementActionStat;
    [SerializeField] private int _throwedItemsToAchievement;
    [SerializeField] private int _throwedItemsResetTimer;
    private Coroutine _throwedCoroutine;
    private int _throwedItems;
    
    [field: ServiceLocatorComponent(true)] public ObbeRelLogger.Logger Logger { get; set; }
    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Register logger on start
    /// </summary>
    void Start()
    {
        (this as ILogger).TryRegisterLogger();
    }

    /// <summary>
    /// Reset the player or items when one exits it
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // A Player-tagged collider that is not a CharacterController is ignored, since
            // ResetPlayerPosition needs one.
            if(other is not CharacterController) return;
            ResetPlayerPosition(other as CharacterController);
        }
        else if (other.TryGetComponent<ItemServiceLocator>(out var item))
        {
            if (!item.TryGetServiceLocatorComponent<VisualItemService>(out var visualItem, searchRecursively: true))
                return;
            // Items whose visual object sits on the Hand layer are skipped.
            if (visualItem.gameObject.layer == LayerMask.NameToLayer("Hand"))
                return;
            if (item.TryGetComponent<Rigidbody>(out var rb))
            {
                // Clearing velocity keeps the item from carrying its fall speed after the
                // teleport.
                rb.velocity = Vector3.zero;
            }

            // A zero-duration tween moves the item at once.
            item.transform.DOMove(_respawnPoint.position, 0);
            _throwedItems++;
            // With a threshold of 5, the fifth counted item grants the stat and sets the count
            // back to 0, while the first four each restart the reset timer. With a threshold of 0
            // or less, every item takes this branch.
            if (_throwedItems >= _throwedItemsToAchievement)
            {
                _statsManager.AddStat(_achievementActionStat);
                _notifications.SendSideNotification(_notificationTextAchievement, NotificationType.Warning, _nugatInfo);
                _throwedItems = 0;
            }
            else
            {
                // Restarting the coroutine means the count is cleared only after
                // _throwedItemsResetTimer seconds pass without another item arriving below the
                // threshold.
                if(_throwedCoroutine != null) StopCoroutine(_throwedCoroutine);
                _throwedCoroutine = StartCoroutine(ThrowItemsReset());
                _notifications.SendSideNotification(_notificationText, NotificationType.Warning, _nugatInfo);
            }
            
            _popUpManager.AddPopUpToBlockingQueue(_garbagePopup, doDirectly: false, mandatory:false);
        }
    }

    /// <summary>
    /// Reset player position with fade in and fade out
    /// </summary>
    /// <param name="characterController">the player</param>
    public void ResetPlayerPosition(CharacterController characterController)
    {
        if (characterController == null) return;
        // The controller stays disabled until the fade-in callback, so the transform can be set
        // directly.
        characterController.enabled = false;
        _fadeManager.StartFadingOutAction(() =>
        {
            // The player is placed half a unit above the spawn point with identity rotation.
            characterController.transform.SetPositionAndRotation(_playerSpawnPoint.transform.position + Vector3.up * 0.5f, Quaternion.identity);
            _fadeManager.StartFadingInAction(() =>
            {
                if (_playerManager.LocalPlayer.TryGetServiceLocatorComponent<GravityCharacterController>(out var gravityController))
                {
                    gravityController.SetBlockGravity(false);
                }
                characterController.enabled = true;
                _notifications.SendSideNotification(_notificationTextPlayer, NotificationType.Warning, _nugatInfo);
                Logger?.Log(LogType.Warning,  "Item Killer", this,
                    $"Player position after respawn: {_playerManager.LocalPlayer.transform.position}");
            });
        });
        Logger?.Log(LogType.Warning,  "Item Killer", this,
            $"Player fell off the map");

        // Gravity is zeroed and blocked here. The fade-in callback lifts the block once the player
        // has been moved.
        if (_playerManager.LocalPlayer.TryGetServiceLocatorComponent<GravityCharacterController>(out var gravity))
        {
            gravity.SetGravity(0);
            gravity.SetBlockGravity(true);
        }
    }

    /// <summary>
    /// after a certain time, reset the actual number of items throwed
    /// </summary>
    IEnumerator ThrowItemsReset()
    {
        // The whole-second int setting is used as the wait time.
        yield return new WaitForSeconds(_throwedItemsResetTimer);
        _throwedItems = 0;
    }
}
