/*
 * Holds one difficulty level's ranges for generating orders: quantity, filling, icing, additive
 * and decoration counts, quality bounds, a tolerance percentage and timing values. All of them are
 * exposed read-only and edited in the inspector as a serializable class, and the only logic turns
 * OrderTime into minutes and seconds text.
 */
using System;
using UnityEngine;

[Serializable]
public class OrderDifficultySetting
{
    #region Serialized Fields

    [SerializeField] private DifficultyLevel _difficultyLevel = DifficultyLevel.Easy;

    [SerializeField] private MinMaxPair<int>               _quantity   = new MinMaxPair<int>(1, 1);
    [SerializeField] private MinMaxValue<int, int>         _filling    = new MinMaxValue<int, int>(0, new MinMaxPair<int>(0, 0));
    [SerializeField] private MinMaxValue<int, int>         _icing      = new MinMaxValue<int, int>(0, new MinMaxPair<int>(0, 0));
    [SerializeField] private MinMaxPair<int>               _additives;
    [SerializeField] private MinMaxPair<int>               _decorations;
    /// <summary>
    /// The inspector slider limits this to 0 through 100, and the field initializer gives 10 when
    /// nothing else is set.
    /// </summary>
    [SerializeField, Range(0, 100)] private int            _tolerancePercentage = 10;
    [SerializeField] private MinMaxPair<IngredientQuality> _quality    = new MinMaxPair<IngredientQuality>(IngredientQuality.Basic, IngredientQuality.Gourmet);
    [SerializeField, Range(0, 100)] private int             _onTimeChace = 0; // chance to undone order if it is not made in time
    /// <summary>
    /// The inspector range is 0 to 3600 seconds, so at most one hour.
    /// </summary>
    [SerializeField, Range(0, 3600)] private int             _orderTime   = 0; // maximum time for making a product in orders with time limit
    [SerializeField] private float            _quantityTimeMultiplier = 0f; // value to modify order time depending on quantity of order
    #endregion

    /// <summary>
    /// Receives the text built by ConvertEventTime and stays empty until that runs.
    /// </summary>
    private string _eventTimeConverted = string.Empty;

    #region Public Properties

    public DifficultyLevel      DifficultyLevel     => _difficultyLevel;
    public MinMaxPair<int>      Quantity            => _quantity;
    public MinMaxValue<int, int> Filling              => _filling;
    public MinMaxValue<int, int> Icing                => _icing;
    public MinMaxPair<int>      Additives           => _additives;
    public MinMaxPair<int>      Decorations         => _decorations;
    public int                  TolerancePercentage => _tolerancePercentage;
    public MinMaxPair<IngredientQuality> Quality    => _quality;
    public int                  OnTimeChance        => _onTimeChace;
    public int                  OrderTime           => _orderTime;
    public float                QuantityTimeMultiplier => _quantityTimeMultiplier;
    #endregion

    #region Private Members
    private System.TimeSpan _eventTimeSpan;
    #endregion

    private void ConvertEventTime()
    {
        _eventTimeSpan = System.TimeSpan.FromSeconds(OrderTime);
        
        // Total minutes are cut to an int and only the leftover seconds are shown, so OrderTime
        // 125 gives "2 minutes 5 seconds" and 3600 gives "60 minutes 0 seconds".
        _eventTimeConverted = string.Format("{0} minutes ", (int)_eventTimeSpan.TotalMinutes) + string.Format("{0} seconds", _eventTimeSpan.Seconds);
    }
}
