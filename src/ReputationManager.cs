using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The factory's reputation: its amount and the level (stars) it has reached, the reputation an
/// order is worth, its penalties, and the critic level that raises what orders earn. The amount and
/// the level are kept in the save.
/// </summary>
public class ReputationManager : MonoBehaviour, IServiceLocatorComponent, IStartable, ISaveable<SaveData>
{
    [ServiceLocatorComponent] private NotificationsSystem _notificationsSystem;

    [SerializeField] private Reputation _reputation = new Reputation();
    [SerializeField] private int _reputationLevel;

    /// <summary>
    /// The reputation that fills each star, in order; reaching it gains the next level.
    /// </summary>
    [SerializeField] private List<int> _maxReputationOnStars = new List<int> { 100, 300, 600, 1000, 1500 };

    /// <summary>
    /// The order difficulty at each reputation level; levels past the list take its last entry.
    /// </summary>
    [SerializeField] private List<DifficultyLevel> _difficultyForLevel = new List<DifficultyLevel>
        { DifficultyLevel.Easy, DifficultyLevel.Easy, DifficultyLevel.Medium, DifficultyLevel.Medium, DifficultyLevel.Hard, DifficultyLevel.Hard };

    [SerializeField] private FinalProductCalculatorValues _reputationValues;
    [SerializeField] private float _criticLevelMultiplier = 0.1f;
    [SerializeField] private float _baseOrderFailedPenaltyMultiplier = 1f;
    [SerializeField] private float _timedOrderFailedPenaltyMultiplier = 0.5f;
    /// <summary>
    /// The change a rejected order makes to reputation, so negative.
    /// </summary>
    [SerializeField] private int _orderRejectionPenalty = -10;

    private int _criticLevel;

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// The level reached, once for each level gained.
    /// </summary>
    public event Action<int> OnLevelUp;

    public int ReputationAmount => _reputation.ReputationAmount;
    public int ReputationLevel => _reputationLevel;
    public int ReputationLevelsCount => _maxReputationOnStars.Count;
    public float CriticLevelMultiplier => _criticLevelMultiplier;
    public float BaseOrderFailedPenaltyMultiplier => _baseOrderFailedPenaltyMultiplier;
    public float TimedOrderFailedPenaltyMultiplier => _timedOrderFailedPenaltyMultiplier;
    public int OrderRejectionPenalty => _orderRejectionPenalty;

    /// <summary>
    /// The level the factory starts at is announced once, so what it has reached unlocks (at a new
    /// game, what is available from level 0).
    /// </summary>
    public void CustomStart() => OnLevelUp?.Invoke(_reputationLevel);

    /// <summary>
    /// Reputation never drops below 0, and a level once reached is kept. Without events the
    /// level still rises, but nobody hears of it.
    /// </summary>
    public void ChangeReputation(int amount, bool showNotification = true, bool callEventsOnChange = true)
    {
        _reputation.ReputationAmount = Mathf.Max(0, _reputation.ReputationAmount + amount);

        if (showNotification && _notificationsSystem != null && amount != 0)
            _notificationsSystem.SendSideNotification($"{TranslationKeys.Reputation} {amount:+0;-0}", amount > 0 ? NotificationType.Information : NotificationType.Warning);

        while (_reputationLevel < _maxReputationOnStars.Count && _reputation.ReputationAmount >= _maxReputationOnStars[_reputationLevel])
        {
            _reputationLevel++;
            if (callEventsOnChange)
                OnLevelUp?.Invoke(_reputationLevel);
        }
    }

    /// <summary>
    /// The reputation that fills the star (0-based); stars past the last take the last value.
    /// </summary>
    public int GetMaxReputationOnStar(int star)
    {
        if (_maxReputationOnStars.Count == 0)
            return 0;

        return _maxReputationOnStars[Mathf.Clamp(star, 0, _maxReputationOnStars.Count - 1)];
    }

    public DifficultyLevel GetDifficultyForReputation()
    {
        if (_difficultyForLevel.Count == 0)
            return DifficultyLevel.Easy;

        return _difficultyForLevel[Mathf.Clamp(_reputationLevel, 0, _difficultyForLevel.Count - 1)];
    }

    /// <summary>
    /// The order's worth from the reputation values, raised by the critic multiplier for each
    /// critic level reached. An order without its customer is worth nothing.
    /// </summary>
    public bool TryGetReputation(Order order, out float reputation, NPCInfo npcInfo)
    {
        reputation = 0f;
        if (npcInfo == null || !_reputationValues.CalculateScore(order, out reputation))
            return false;

        reputation *= 1f + _criticLevel * _criticLevelMultiplier;
        return true;
    }

    public void IncreaseCriticLevel()
    {
        _criticLevel++;
    }

    public SaveData CollectData(SaveData data)
    {
        data.ReputationAmount = _reputation.ReputationAmount;
        data.ReputationLevel = _reputationLevel;
        return data;
    }

    /// <summary>
    /// The saved level comes back without level-up events: what it unlocked is saved by the others.
    /// </summary>
    public void Initialize(SaveData save)
    {
        if (save == null)
            return;

        _reputation.ReputationAmount = save.ReputationAmount;
        _reputationLevel = save.ReputationLevel;
    }
}
