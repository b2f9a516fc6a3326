/*
 * Overlay that can show a reputation block, an event block or both. Initialize hides both first,
 * then shows the ones requested.
 */
using UnityEngine;
using UnityEngine.UI;

public class Blocker : MonoBehaviour
{
    [SerializeField] private GameObject _reputationBlock;
    [SerializeField] private GameObject _eventBlock;

    [SerializeField] private Image _starsFilling;

    [SerializeField] private int _maxLevel = 5;

    public void Initialize(int reputationThreshold, bool showReputation = false, bool showEvent = false)
    {
        _reputationBlock.SetActive(false);
        _eventBlock.SetActive(false);

        if(showReputation)
        {
            _reputationBlock.SetActive(true);
            // The float casts avoid integer division. For example, a threshold of 3 with the
            // default _maxLevel of 5 fills 0.6 of the stars.
            _starsFilling.fillAmount = (float)reputationThreshold / (float)_maxLevel;
        }

        if (showEvent)        
            _eventBlock.SetActive(true);
    }
}
