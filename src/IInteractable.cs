/*
 * Defines what an interactable object exposes: a check that reports why interaction fails, plus a
 * default helper deciding whether a list of failure reasons is fully covered by IgnoreReasons.
 */
using System.Collections.Generic;

public interface IInteractable
{
  public List<FailureReason> IgnoreReasons { get; set; }
  public bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null);

  public bool CheckIfReasonsShouldBeIgnored(List<FailureReason> reasons)
  {
    // A null or empty reason list counts as ignorable, but if any reason is missing from
    // IgnoreReasons the answer is false.
    if (reasons is not { Count: > 0 })
      return true;

    var ignoreReasons = IgnoreReasons;
    if (ignoreReasons == null || ignoreReasons.Count <= 0)
      return false;

    foreach (var reason in reasons)
    {
      if (!IgnoreReasons.Contains(reason))
        return false;
    }

    return true;
  }
}
