/*
 * Lets a type expose and replace its list of required AI function types.
 */
using System.Collections.Generic;

public interface IRequiredAIFunctions
{
    List<AIFunctionType> RequiredFunctions
    {
        get;set;
    }
}
