using System;

/// <summary>
/// The robot function an upgrade module was installed for.
/// </summary>
[Serializable]
public class AIFunctionTypeActionStatData : AActionStatData
{
    public AIFunctionType FunctionType;

    public AIFunctionTypeActionStatData(AIFunctionType functionType)
    {
        FunctionType = functionType;
    }
}
