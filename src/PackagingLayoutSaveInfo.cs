/*
 * Saved packaging layout that Save builds and LoadElements reads, holding the package Guid and
 * type, the paper pattern and the element snapshots.
 */
using System.Collections.Generic;
using I2.Loc;

[System.Serializable]
[JetBrains.Annotations.CanBeNull]
public class PackagingLayoutSaveInfo
{
    public LocalizedString LocalizedName;
    public string PackagingName;
    
    public PackageType PackageType;
    public PaperPattern PaperPattern;

    public bool IsDefault;

    public List<PackagingElementSaveInfo> Elements = new List<PackagingElementSaveInfo>();
    
    public string PackageGuid;

    /// <summary>
    /// Overwrites PackagingName only when the localized text is non-empty.
    /// </summary>
    public void SetNameByLocalized()
    {
        if ((string)LocalizedName == null || string.IsNullOrEmpty((string)LocalizedName)) return;
        
        PackagingName = (string)LocalizedName;
    }
    
    public void AddElement(PackagingElementSaveInfo packaging)
    {
        Elements.Add(packaging);
    }

    public void RemoveElement(PackagingElementSaveInfo packaging)
    {
        Elements.Remove(packaging);
    }
    
    public void ClearElements()
    {
        Elements.Clear();
        
    }
}
