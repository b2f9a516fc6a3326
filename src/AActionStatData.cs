using System;

/// <summary>
/// Data recorded with an action stat; each kind of action carries its own subclass.
/// </summary>
[Serializable]
public abstract class AActionStatData
{
}
