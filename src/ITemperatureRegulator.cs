/*
 * Balances ingredient temperatures with a coroutine. Registering the observer makes every list
 * change call StartRegulatingTemperature. RegulateTemperature first pulls the ingredients toward
 * their shared average, then, when requested, shifts them all toward DefaultTemperature. Between
 * steps it waits for a delay scaled by NormalizingIntervalCurve. IsUpdating guards the pass, so a
 * call made while one is running exits at once. Start and end callbacks wrap the pass, and
 * AverageTemperature and the info text are refreshed as it runs.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public interface ITemperatureRegulator
{
  ObservableList<IngredientParameters> IngredientsParameters { get; set; }
  float NormalizingInterval { get; set; }
  float ChangeAmount { get; set; }
  float DefaultTemperature { get; set; }
  bool IsUpdating { get; set; }
  ShowObjectInfo ShowObjectInfo { get; set; }
  Coroutine TemperatureCoroutine { get; set; }
  Coroutine RegulatingCoroutine { get; set; }
  Action OnRegulatingTemperatureStarted { get; set; }
  Action OnRegulatingTemperatureEnded { get; set; }
  AnimationCurve NormalizingIntervalCurve { get; set; }
  ReferenceValue<float> AverageTemperature { get; set; }
  void StartRegulatingTemperature();
  void StopRegulatingTemperature();
  bool ShouldRegulateToAverage();
  bool ShouldRegulateToDefault();

  public void RegisterTemperatureObserver()
  {
    if (IngredientsParameters == null)
      return;

    IngredientsParameters.OnListChanged += StartRegulatingTemperature;
  }

  public IEnumerator RegulateTemperature(float delay)
  {
    if (IsUpdating)
      yield break;

    // A null or empty list exits before IsUpdating is set or any callback fires.
    if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
      yield break;

    IsUpdating = true;
    OnRegulatingTemperatureStarted?.Invoke();

    //dążenie do średniej wartości temp w czekoladzie
    if (ShouldRegulateToAverage())
    {
      while (true)
      {
        // The loop stops once every ingredient is within 0.1 of the mean; the check itself snaps
        // those within that margin exactly to the mean.
        if (AreAllTemperaturesCloseToAverage(out var average))
          break;

        foreach (var ingredient in IngredientsParameters)
        {
          // Each step moves an ingredient by up to ChangeAmount toward the average. Ones within the
          // margin were already snapped by the check above.
          var temperature = Mathf.MoveTowards(ingredient.Temperature.Value, average, ChangeAmount);
          ingredient.SetTemperature(temperature);
        }

        // The largest remaining gap, clamped to the curve's first and last key times, picks the
        // wait; with keys spanning 0 to 10, a gap of 25 evaluates the curve at 10.
        var max = Mathf.Clamp(
          IngredientsParameters.Max(ingredient => Mathf.Abs(ingredient.Temperature.Value - average)),
          NormalizingIntervalCurve.keys[0].time,
          NormalizingIntervalCurve.keys[NormalizingIntervalCurve.length - 1].time);

        UpdateAverageTemperature();
        yield return new WaitForSeconds(delay * NormalizingIntervalCurve.Evaluate(max));

        if (ShowObjectInfo)
          ShowObjectInfo.UpdateText();
      }
    }

    // prowadzenie do domyślnej wartości temperatury
    if (ShouldRegulateToDefault())
    {
      while (true)
      {
        // difference is the mean minus DefaultTemperature, recomputed each loop; once it is within
        // 0.1 the approach ends.
        if (IsAverageTemperatureCloseToDefault(out var difference, DefaultTemperature))
          break;

        foreach (var ingredient in IngredientsParameters)
        {
          // Every ingredient moves by the same step toward the target, so their spread is kept
          // while the mean shifts; for example, mean 30, default 20 and ChangeAmount 2 lower each
          // by 2.
          var step = Mathf.Min(ChangeAmount, Mathf.Abs(difference));
          var temperature = difference > 0 ? ingredient.Temperature.Value - step
            : ingredient.Temperature.Value + step;
          ingredient.SetTemperature(temperature);
        }

        var normalizedValue = Mathf.Clamp(Mathf.Abs(difference),
          NormalizingIntervalCurve.keys[0].time,
          NormalizingIntervalCurve.keys[NormalizingIntervalCurve.length - 1].time);

        UpdateAverageTemperature();
        yield return new WaitForSeconds(delay * NormalizingIntervalCurve.Evaluate(normalizedValue));

        if (ShowObjectInfo)
          ShowObjectInfo.UpdateText();
      }

      // The leftover error of up to 0.1 is removed by setting every ingredient exactly to the
      // default.
      foreach (var ingredient in IngredientsParameters)
      {
        ingredient.SetTemperature(DefaultTemperature);
      }
    }

    if (ShowObjectInfo)
      ShowObjectInfo.UpdateText();

    IsUpdating = false;
    OnRegulatingTemperatureEnded?.Invoke();
  }

  public void UpdateAverageTemperature()
  {
    if (AverageTemperature == null)
      AverageTemperature = new ReferenceValue<float>(IngredientUtilities.GetAverageTemperature(IngredientsParameters), true, 20f, 200f);

    AverageTemperature.Value = IngredientUtilities.GetAverageTemperature(IngredientsParameters);
  }

  private bool IsAverageTemperatureCloseToDefault(out float difference, float defaultTemperature, float margin = 0.1f)
  {
    if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
    {
      difference = 0f;
    }
    else
    {
      // The difference is positive when the ingredients are warmer than the target.
      difference = IngredientsParameters.Average(ingredient => ingredient.Temperature.Value) - defaultTemperature;
    }

    return Math.Abs(difference) <= margin;
  }

  private bool AreAllTemperaturesCloseToAverage(out float average, float margin = 0.1f)
  {
    var result = true;

    if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
    {
      average = 0;
      // An empty list counts as not converged and reports an average of 0.
      return false;
    }

    average = IngredientsParameters.Average(ingredient => ingredient.Temperature.Value);

    foreach (var ingredient in IngredientsParameters)
    {
      if (Mathf.Abs(ingredient.Temperature.Value - average) <= margin)
        ingredient.SetTemperature(average);
      else
        result = false;
    }

    return result;
  }
}
