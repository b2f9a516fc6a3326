/*
 * Serializable snapshot of an ingredient's state. The constructor copies amount, temperature and
 * the enum fields from an IngredientParameters, then turns each runtime parameter into a
 * ParameterSaveData through reflection. It builds closed generic types for the value's runtime
 * type, creates them with the parameter's type key and value, and calls CollectData.
 * ConvertToIngredientParameters goes the other way, building a new IngredientParameters from this
 * object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class IngredientSaveData
{
    [field: SerializeReference]
    public IntReferenceValueSaveData Amount { get; set; }
    
    [field: SerializeReference]
    public FloatReferenceValueSaveData Temperature { get; set; }

    [field: SerializeField]
    public IngredientType Type { get; set; }

    [field: SerializeField]
    public IngredientUseType UseType { get; set; }
    
    [field: SerializeField]
    public IngredientQuality Quality { get; set; }
    
    [field: SerializeField]
    public Consistency Consistency { get; set; }
    
    [field: SerializeField]
    public PhysicalForm PhysicalForm { get; set; }
    
    [SerializeReference]
    public List<ParameterSaveData> Parameters = new List<ParameterSaveData>();
    
    [SerializeReference]
    public List<IngredientSaveData> IngredientsInside;

    public IngredientSaveData(IngredientParameters ingredient)
    {
        Amount = new IntReferenceValueSaveData(ingredient.Amount);
        Temperature = new FloatReferenceValueSaveData(ingredient.Temperature);
        UseType = ingredient.UseType;
        Type = ingredient.Type;
        Quality = ingredient.Quality;
        Consistency = ingredient.Consistency;
        PhysicalForm = ingredient.PhysicalForm;
        
        foreach (IParameter param in ingredient.Parameters)
        {
            //Save the value and the key of the parameter
            object value = param.GetValue();
            object key = param.Type;
            
            //Get generic type to call here the function
            Type valueType = value.GetType();
            Type genericType = typeof(Parameter<>).MakeGenericType(valueType);
            // Activator picks a constructor taking (key, value) and throws if none fits the
            // runtime argument types.
            object instance = Activator.CreateInstance(genericType, key, value);
            
            // Looked up by name; a parameter type without a public Value property is skipped and
            // not saved.
            var propertyInfo = genericType.GetProperty("Value");
            if(propertyInfo == null) continue;
            
            propertyInfo.SetValue(instance, value);
            
            //Create instance
            Type saveInstanceType = typeof(ParameterSaveData<>).MakeGenericType(valueType);
            object saveInstance = Activator.CreateInstance(saveInstanceType, key, value);
            
            //Get function
            var methodInfo = saveInstanceType.GetMethod("CollectData");
            // A save type without a public CollectData method is skipped as well.
            if(methodInfo == null) continue;
            
            // Invoke the method
            ParameterSaveData result = methodInfo.Invoke(saveInstance, null) as ParameterSaveData;
            Parameters.Add(result);
        }
    }
    
    public IngredientParameters ConvertToIngredientParameters()
    {
        IngredientParameters output = new(this);

        IngredientsInside = new List<IngredientSaveData>();

        foreach (IngredientSaveData ingredient in IngredientsInside)
        {
            output.IngredientsInside.Add(ingredient.ConvertToIngredientParameters());
        }

        return output;
    }
}
