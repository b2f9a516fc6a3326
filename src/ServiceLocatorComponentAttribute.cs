using System;

/// <summary>
/// Marks a field (or, with field:, an auto-property) that the scene's service locator fills
/// before CustomAwake: from the object's own locator and those above it, then, unless
/// isLocal, from the whole scene; isSearchedInChilds also searches the child locators.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ServiceLocatorComponentAttribute : Attribute
{
    public bool NotNull { get; }
    public bool IsSearchedInChilds { get; }
    public bool IsLocal { get; }

    public ServiceLocatorComponentAttribute(bool notNull = false, bool isSearchedInChilds = true, bool isLocal = false)
    {
        NotNull = notNull;
        IsSearchedInChilds = isSearchedInChilds;
        IsLocal = isLocal;
    }
}
