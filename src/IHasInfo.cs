using System.Collections.Generic;

/// <summary>
/// Something whose info rows the info panel lists while the player looks at it.
/// </summary>
public interface IHasInfo
{
    List<AdditionalInfoFieldContent> GetInfo();
}
