/*
 * Changes zeppelin speed while an event runs. EventIn passes the configured multiplier to the
 * ZeppelinManager found through the scene service locator. If that manager is not registered,
 * neither call does anything.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Zeppelin Anomalies World Event",
    menuName = "ScriptableObjects/World Events/Zeppelin Anomalies World Event")]
public class ZeppelinAnomaliesWorldEvent : BaseWorldEvent
{
    [SerializeField]
    private float _flyTimeMultiplier;
    private ZeppelinManager _zeppelinManager;

    protected override void EventIn()
    {
        if (SceneServiceLocator.Instance
            .TryGetServiceLocatorComponent<ZeppelinManager>(out _zeppelinManager))
        {
            _zeppelinManager.SetSpeedMultiplier(_flyTimeMultiplier);
        }
    }

    protected override void EventOut()
    {
        if (SceneServiceLocator.Instance
            .TryGetServiceLocatorComponent<ZeppelinManager>(out _zeppelinManager))
        {
            // This sets the multiplier to 1, not to its value before the event, so any other
            // multiplier in effect then is lost.
            _zeppelinManager.SetSpeedMultiplier(1f);
        }
    }
}
