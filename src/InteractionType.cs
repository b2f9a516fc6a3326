/// <summary>
/// Interactions run from 0 to 3, and each Cancel variant equals its counterpart plus four.
/// </summary>
public enum InteractionType
{
    PrimaryInteraction = 0,
    SecondaryInteraction = 1,
    AdditiveInteraction = 2,
    MoreInfo = 3,
    CancelPrimaryInteraction = 4,
    CancelSecondaryInteraction = 5,
    CancelAdditiveInteraction = 6,
    CancelMoreInfo = 7,
}
