// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector, Sirenix.Serialization): inspector layout hints that hold their arguments.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class VerticalGroupAttribute : Attribute
    {
        public readonly string GroupId;
        public VerticalGroupAttribute(string groupId) => GroupId = groupId;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HorizontalGroupAttribute : Attribute
    {
        public readonly string GroupId;
        public readonly float Width;
        public HorizontalGroupAttribute(string groupId, float width = 0f) { GroupId = groupId; Width = width; }
    }

    /// <summary>
    /// Only the parameterless form exists here; Odin also offers forms that take a button label or
    /// a size.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute { }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute { }
}
