/*
 * Reacts to items thrown at Nougat. When an item that is not on the Hand layer, has a
 * non-kinematic Rigidbody and moves fast enough enters the trigger, its velocity is zeroed and a
 * hit is counted. Each hit below the target sends a random warning notification and restarts a
 * timer that resets the count. Reaching the target records an achievement stat and sends the
 * achievement notification instead.
 */
using I2.Loc;
using UnityEngine;

public class NougatDamageReceiver : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent] [SerializeField] private NotificationsSystem _notifications;
    [ServiceLocatorComponent] [SerializeField] private StatsManager _statsManager;
    [SerializeField] private LocalizedString[] _notificationText;
    [SerializeField] private LocalizedString _notificationTextAchievement;
    [SerializeField] private NPCInfo _nugatInfo;
    [SerializeField] private float _velocityTreshold;
    [SerializeField] private ActionStat _achievementActionStat;
    [SerializeField] private int _throwedItemsToAchievement;
    [SerializeField] private int _throwedItemsResetTimer;

    private Coroutine _throwedCoroutine;
    
    private int _throwedItems = 0;

    public ServiceLocator MyServiceLocator { get; set; }

    private void OnTriggerEnter(Collider other)
    {
        // The item is looked up on the root of the collider's hierarchy, so hits on child
        // colliders still count.
        if (other.transform.root.TryGetComponent<ItemServiceLocator>(out ItemServiceLocator item))
        {
            // Items on the Hand layer are ignored, so held items do not count.
            if (item.gameObject.layer == LayerMask.NameToLayer("Hand"))
            {
                return;
            }

            if (!item.TryGetComponent<Rigidbody>(out Rigidbody rb))
            {
                return;
            }

            // A speed below _velocityTreshold or a kinematic body does not count as a throw.
            if (rb.velocity.magnitude < _velocityTreshold || rb.isKinematic)
            {
                return;
            }

            rb.velocity = Vector3.zero;

            _throwedItems++;

            // Example: with a target of 3, the third hit within the reset window triggers the
            // achievement and the counter returns to 0.
            if (_throwedItems >= _throwedItemsToAchievement)
            {
                _statsManager.AddStat(_achievementActionStat);
                _notifications.SendSideNotification(_notificationTextAchievement, NotificationType.Warning, _nugatInfo);

                _throwedItems = 0;
            }
            else
            {
                // Stopping the previous coroutine restarts the window from the latest hit, so the
                // count resets only after _throwedItemsResetTimer seconds without another hit.
                if (_throwedCoroutine != null)
                {
                    StopCoroutine(_throwedCoroutine);
                }

                _throwedCoroutine = StartCoroutine(ThrowItemsReset());

                // The integer Random.Range excludes its max, so any entry of _notificationText can
                // be chosen.
                int random = Random.Range(0, _notificationText.Length);
                _notifications.SendSideNotification(_notificationText[random], NotificationType.Warning, _nugatInfo);
            }
        }
    }

    private System.Collections.IEnumerator ThrowItemsReset()
    {
        // The integer timer value is used as a number of seconds.
        yield return new WaitForSeconds(_throwedItemsResetTimer);
        _throwedItems = 0;
    }
}
