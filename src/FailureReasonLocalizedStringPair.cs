/*
 * Serializable pair that links one FailureReason value to one LocalizedString.
 */
using System;
using I2.Loc;
using Sirenix.Serialization;

[Serializable]
public class FailureReasonLocalizedStringPair
{
    public FailureReason FailureReason;
    public LocalizedString LocalizedString;
}
