/*
 * Snapshot of one placed element: its catalogue Guid plus its local pose under Content, which
 * LoadElements applies back.
 */
using System;

[Serializable]
public class PackagingElementSaveInfo
{
    public string Guid;
    
    public SaveVector3 Position;
    public SaveQuaternion Rotation;
    
    public PackagingElementSaveInfo(PackagingDesignElement designElement)
    {
        Guid = designElement.ElementInfo.Guid;
        Position = new(designElement.transform.localPosition);
        Rotation = new(designElement.transform.localRotation);
    }
}
