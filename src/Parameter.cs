/*
 * Parameter<T> pairs a ParameterType tag with a typed value; the automation code reads it back by
 * casting an IParameter to the exact Parameter<T>. ParameterSaveData and its generic subclass hold
 * the same pair in serializable form. On the generic subclass, CollectData picks a concrete
 * subclass from the runtime type of the value.
 */
using System;
using UnityEngine;

public class Parameter<T> : IParameter
{
    public ParameterType Type { get; set; }
    public T Value { get; set; }
    
    public Parameter(ParameterType parameterType, T value)
    {
        Type = parameterType;
        Value = value;
    }
    
    /// <summary>
    /// Returns the value as object, so value types are boxed.
    /// </summary>
    public object GetValue() => Value;
    
    /// <summary>
    /// Copies Type and Value into a new parameter; for a reference type T, both parameters share
    /// one value object.
    /// </summary>
    public virtual IParameter Clone()
    {
        return new Parameter<T>(this.Type, this.Value);
    }

    public virtual void Initialize(ParameterSaveData data)
    {
    }

    /// <summary>
    /// The base version saves nothing and returns null.
    /// </summary>
    public virtual ParameterSaveData CollectData() => null;
}

[Serializable]
public class ParameterSaveData
{
    [SerializeReference]
    public ParameterType Type;
    public virtual ParameterSaveData CollectData() => new ParameterSaveData();
    public virtual object GetValue() => null;
    
    public virtual void Initialize(ParameterSaveData data)
    {
    }
}

[Serializable]
public class ParameterSaveData<T> : ParameterSaveData
{
    [SerializeReference]
    public T Value;
    public override object GetValue() => Value;

    public ParameterSaveData(ParameterType type, T value)
    {
        this.Type = type;
        this.Value = value;
    }

    public override ParameterSaveData CollectData()
    {
        // The switch tests the runtime value, so a ParameterSaveData<object> holding an int still
        // maps to IntParameterSaveData, while a null value falls to default. The dynamic casts let
        // the constructor argument bind at run time.
        switch (Value)
        {
           case bool _:
               return new BoolParameterSaveData(Type, (dynamic)GetValue());
           case int _:
               return new IntParameterSaveData(Type, (dynamic)GetValue());
           case float _:
               return new FloatParameterSaveData(Type, (dynamic)GetValue());
           // Any enum value matches here and is stored as Enum.
           case Enum _:
               return new EnumParameterSaveData(Type, (dynamic)GetValue());
           default:
               Debug.LogError($"No parameter of type found: {typeof(T)}");
               return null;
        }
    }
    
    public override void Initialize(ParameterSaveData data)
    {
        ParameterSaveData typedData = data;
        this.Type = typedData.Type;
        // The cast throws InvalidCastException unless data is a ParameterSaveData with the same T.
        Value = ((ParameterSaveData<T>)typedData).Value;
    }
}
[Serializable]
public class BoolParameterSaveData : ParameterSaveData<bool>
{
    public BoolParameterSaveData(ParameterType type, bool value) : base(type, value)
    {
    }
}

[Serializable]
public class IntParameterSaveData : ParameterSaveData<int>
{
    public IntParameterSaveData(ParameterType type, int value) : base(type, value)
    {
    }
}
[Serializable]
public class FloatParameterSaveData : ParameterSaveData<float>
{
    public FloatParameterSaveData(ParameterType type, float value) : base(type, value)
    {
    }
}
[Serializable]
public class EnumParameterSaveData : ParameterSaveData<Enum>
{
    public EnumParameterSaveData(ParameterType type, Enum value) : base(type, value)
    {
    }
}
