/*
 * Holds one ingredient's state: its enum attributes, an amount and a temperature kept in
 * ReferenceValue wrappers, an array of typed parameters, and a list of nested ingredients, so a
 * mixture forms a tree. All three constructors (from values, by copying, from save data) call
 * Clone on each parameter and nested ingredient. Afterwards, if SceneServiceLocator can supply a
 * RecipeManager, they pass the new instance to IngredientUtilities.Initialize. ConvertToSaveData
 * and the save-data constructor convert the tree to and from IngredientSaveData.
 * AddToIngredientsInside merges children by type and recomputes the parent's Amount through
 * UpdateAmount, while SetTemperature and the deep parameter lookups recurse down the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Manufacture;

[Serializable]
public class IngredientParameters
{
    /// <summary>
    /// Used by the value constructor when it is given a temperature of exactly 0, so 0 acts as "not
    /// given" rather than as a real temperature.
    /// </summary>
    private static readonly float DefaultTemperature = 20;

    /// <summary>
    /// The constructors always leave this non-null, possibly empty. SetParameters stores whatever
    /// array it is given.
    /// </summary>
    public IParameter[] Parameters { get; protected set; }
    /// <summary>
    /// Excluded from field serialization; ConvertToSaveData and the save-data constructor carry the
    /// nested ingredients across explicitly instead.
    /// </summary>
    [field: NonSerialized]
    public ObservableList<IngredientParameters> IngredientsInside { get; set; }

    [field: SerializeField]
    public ReferenceValue<int> Amount { get; set; }

    [field: SerializeField]
    public ReferenceValue<float> Temperature { get; set; }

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
    /// <summary>
    /// Used instead of Amount when AddToIngredientsInside is called with usePortionSize. The
    /// save-data constructor never sets it, so it is 0 there.
    /// </summary>
    public int PortionSize { get; set; }

    private bool _isUpdatingTemperature;

    public IngredientParameters(IngredientType type, IngredientUseType useType, IngredientQuality quality, Consistency consistency, PhysicalForm physicalForm, int amount = 0, int portionSize = 0, float temperature = 0, float maxTemperature = 200, List<IngredientParameters> ingredientsInside = null, bool keepMinMaxTemperature = false, bool calculateQuality = true, params IParameter[] parameters)
    {
        Type = type;
        UseType = useType;
        Quality = quality;
        Consistency = consistency;
        PhysicalForm = physicalForm;
        Amount = new ReferenceValue<int>(amount);
        PortionSize = portionSize;
        Parameters = parameters;
        // Example: temperature 0 and maxTemperature -5 give a value of 20 with min 20 and max 200.
        // A positive maxTemperature such as 150 becomes the max instead.
        Temperature = new ReferenceValue<float>(temperature == 0 ? DefaultTemperature : temperature, min: 20, max: maxTemperature <= 0 ? 200 : maxTemperature);

        // Calls Clone on each of the caller's parameters and nested ingredients, so this instance
        // does not hold the caller's objects.
        CloneParameters(parameters);
        CloneIngredientsInside(ingredientsInside);

        // Initialize runs only when a RecipeManager is registered in the scene. Otherwise the
        // object keeps the raw values assigned above.
        if(SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out RecipeManager recipeManager))
        {
            IngredientUtilities.Initialize(this, recipeManager, keepMinMaxTemperature: keepMinMaxTemperature, calculateQuality:calculateQuality);
        }
    }
    
    /// <summary>
    /// Copies the enum fields and calls Clone on the source's Amount and Temperature instead of
    /// sharing the same wrapper instances.
    /// </summary>
    public IngredientParameters(IngredientParameters ingredientParameters, bool keepMinMaxTemperature = false, bool calculateQuality = true)
    {
        UseType = ingredientParameters.UseType;
        Quality = ingredientParameters.Quality;
        Consistency = ingredientParameters.Consistency;
        PhysicalForm = ingredientParameters.PhysicalForm;
        PortionSize = ingredientParameters.PortionSize;
        Type = ingredientParameters.Type;

        Amount = ingredientParameters.Amount.Clone();
        Temperature = ingredientParameters.Temperature.Clone();

        // Each nested ingredient is cloned through this same constructor, so the whole tree is
        // copied depth first and every copied node runs its own Initialize.
        CloneIngredientsInside(ingredientParameters.IngredientsInside);
        CloneParameters(ingredientParameters.Parameters);

        if(SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out RecipeManager recipeManager))
        {
            IngredientUtilities.Initialize(this, recipeManager, keepMinMaxTemperature: keepMinMaxTemperature, calculateQuality:calculateQuality);
        }
    }

    public IngredientParameters(IngredientSaveData saveData)
    {
        // Amount gets a floor of 0, and Temperature gets the fixed 20–200 range whatever maximum
        // the saved ingredient had.
        Amount = new ReferenceValue<int>(saveData.Amount)
        {
            Min = 0,
        };
        Temperature = new ReferenceValue<float>(saveData.Temperature)
        {
            Min = 20,
            Max = 200,
        };

        Type = saveData.Type;
        UseType = saveData.UseType;
        Quality = saveData.Quality;
        Consistency = saveData.Consistency;
        PhysicalForm = saveData.PhysicalForm;

        List<IngredientParameters> ingredientsInside = new List<IngredientParameters>();
        List<IParameter> parameters = new List<IParameter>();

        // Nested save entries are converted recursively by their own ConvertToIngredientParameters
        // before being cloned below.
        if(saveData.IngredientsInside is not null && saveData.IngredientsInside.Count > 0)
        {
            foreach (var item in saveData.IngredientsInside)
            {
                ingredientsInside.Add(item.ConvertToIngredientParameters());
            }
        }

        foreach (var item in saveData.Parameters)
        {

            // Stops at the first entry that is null or has a null value, so no entries after it
            // are restored.
            if (item?.GetValue() == null)
            {
                break;
            }

            // Builds a Parameter<T> whose T is the runtime type of the stored value. For example,
            // a bool value yields Parameter<bool>, which TryGetParameter<bool> can later find
            // through its cast.
            Type objectType = item.GetValue().GetType();
            Type genericType = typeof(Parameter<>).MakeGenericType(objectType);
            dynamic parameter = Activator.CreateInstance(genericType, item.Type, item.GetValue());

            parameters.Add(parameter as IParameter);
        }

        // The freshly built lists go through the same cloning path as the other constructors,
        // leaving non-null collections.
        CloneIngredientsInside(ingredientsInside);
        CloneParameters(parameters.ToArray());

        if(SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out RecipeManager recipeManager))
        {
            // Unlike the other constructors, whose flags default to keepMinMaxTemperature false
            // and calculateQuality true, this passes false for calculateQuality as well.
            IngredientUtilities.Initialize(this, recipeManager, keepMinMaxTemperature: false, calculateQuality: false);
        }
    }

    /// <summary>
    /// IngredientSaveData's constructor is given this instance. The nested list is only replaced
    /// here when there are children, each converted recursively.
    /// </summary>
    public IngredientSaveData ConvertToSaveData()
    {
        IngredientSaveData saveData = new IngredientSaveData(this);

        if(IngredientsInside is not null && IngredientsInside.Count > 0)
        {
            saveData.IngredientsInside = new List<IngredientSaveData>();

            foreach (var ingredient in IngredientsInside)
            {
                saveData.IngredientsInside.Add(ingredient.ConvertToSaveData());
            }
        }

        return saveData;
    }


    public IngredientParameters Clone()
    {
        return new IngredientParameters(this);
    }

    /// <summary>
    /// Null or empty input leaves an empty array, never null. Otherwise each slot receives the
    /// Clone of the matching source entry.
    /// </summary>
    private void CloneParameters(IParameter[] parameters)
    {
        if (parameters is not null && parameters.Length > 0)
        {
            Parameters = new IParameter[parameters.Length];

            foreach (var item in parameters)
            {
                Parameters[Array.IndexOf(parameters, item)] = item.Clone();
            }
        }
        else
        {
            Parameters = Array.Empty<IParameter>();
        }
    }

    /// <summary>
    /// Both branches leave a non-null list, so callers of the constructors can rely on
    /// IngredientsInside existing.
    /// </summary>
    private void CloneIngredientsInside(List<IngredientParameters> ingredientsInside)
    {
        if (ingredientsInside is not null && ingredientsInside.Count > 0)
        {
            IngredientsInside = new ObservableList<IngredientParameters>();

            foreach (var item in ingredientsInside)
            {
                IngredientsInside.Add(item.Clone());
            }
        }
        else
        {
            IngredientsInside = new ObservableList<IngredientParameters>();
        }
    }

    /// <summary>
    /// Null or empty input does nothing. Each item is added with its own Amount (not PortionSize)
    /// and keeps its nested ingredients.
    /// </summary>
    public void AddToIngredientsInside(List<IngredientParameters> ingredientsParameters)
    {
        if (ingredientsParameters is null || ingredientsParameters.Count <= 0)
        {
            return;
        }
        foreach (var item in ingredientsParameters)
        {
            AddToIngredientsInside(item, false);
        }
    }

    /// <summary>
    /// Merges into an existing direct child of the same Type, or else appends a copy. In both cases
    /// the parent's Amount is recomputed from its children.
    /// </summary>
    public void AddToIngredientsInside(IngredientParameters ingredientParameters, bool usePortionSize = false, bool transferIngredientsInside = true)
    {
        IngredientsInside ??= new ObservableList<IngredientParameters>();

        // Only direct children are searched, and only Type is compared, so a grandchild of the
        // same type is not merged into.
        IngredientParameters ingredient = IngredientsInside.FirstOrDefault(ingredient => ingredient.Type == ingredientParameters.Type);
        if (ingredient is not null)
        {
            // Example: an existing Milk child of 100 plus incoming Milk of 50 gives 150.
            // UpdateAmount then sets this parent to the sum of all children. The incoming
            // ingredient's own nested children are not merged in this branch.
            ingredient.Amount.Value += usePortionSize ? ingredientParameters.PortionSize : ingredientParameters.Amount.Value;
            UpdateAmount();
            if (ingredient.Quality != ingredientParameters.Quality)
            {
                // Keeps the quality whose enum number is lower. Example: existing 3 and incoming 1
                // give 1.
                ingredient.Quality = (int)ingredient.Quality < (int)ingredientParameters.Quality ? ingredient.Quality : ingredientParameters.Quality;
            }
            if (ingredient.Temperature.Value != ingredientParameters.Temperature.Value)
            {
                // Keeps the higher temperature. Example: existing 20 and incoming 45 give 45.
                ingredient.Temperature.Value = ingredient.Temperature.Value > ingredientParameters.Temperature.Value ? ingredient.Temperature.Value : ingredientParameters.Temperature.Value;
            }
            return;
        }


        // Copying through the copy constructor means later changes to the passed object do not
        // reach the stored child, and the copy runs Initialize.
        IngredientParameters clone = new IngredientParameters(ingredientParameters, keepMinMaxTemperature: false, calculateQuality: true);

        if (usePortionSize)
        {
            // Overrides the cloned amount, so the child counts only one portion. For example, a
            // portion size of 30 stores 30 whatever the source amount was.
            clone.Amount.Value = ingredientParameters.PortionSize;
        }

        if (!transferIngredientsInside)
        {
            // Drops the copy's nested ingredients. The other methods treat a null
            // IngredientsInside the same as an empty one.
            clone.IngredientsInside = null;
        }

        IngredientsInside.Add(clone);
        UpdateAmount();
    }

    /// <summary>
    /// Unless keepMinMaxTemperature is set, the range is first reset to 20–200, so a value of 250
    /// is clamped to 200.
    /// </summary>
    public void SetTemperature(float temperature, bool keepMinMaxTemperature = false)
    {
        if (!keepMinMaxTemperature)
        {
            Temperature.Min = 20;
            Temperature.Max = 200;
        }

        // A temperature of 0 leaves this value unchanged, yet still resets ranges and recurses
        // into the children.
        if (temperature != 0)
        {
            Temperature.Value = Mathf.Clamp(temperature, Temperature.Min, Temperature.Max);
        }

        if (IngredientsInside is null || IngredientsInside.Count <= 0)
        {
            return;
        }

        foreach (var item in IngredientsInside)
        {
            // Children always get the unclamped input and always have their range reset to 20–200,
            // whatever flag the caller passed.
            item.SetTemperature(temperature, false);
        }
    }

    /// <summary>
    /// With the default -1 or any value up to 0, the amount is derived: 0 with no children,
    /// otherwise the sum of the children. For example, children of 100 and 250 give 350. A positive
    /// value is assigned directly.
    /// </summary>
    public void UpdateAmount(int amount = -1)
    {
        if (amount <= 0)
        {
            if (IngredientsInside is null || IngredientsInside.Count <= 0)
            {
                Amount.Value = 0;
            }
            else
            {
                Amount.Value = IngredientsInside.Sum(ingredient => ingredient.Amount.Value);
            }
            return;
        }

        Amount.Value = amount;
    }

    /// <summary>
    /// The result starts with this instance itself, followed by every nested ingredient once. The
    /// order is that of HashSet enumeration.
    /// </summary>
    public List<IngredientParameters> GetAllIngredientParameters(bool clone = true)
    {
        HashSet<IngredientParameters> collected = new HashSet<IngredientParameters>();
        CollectAllIngredientParameters(this, collected);

        if (collected.Count == 0)
        {
            return new List<IngredientParameters>();
        }

        List<IngredientParameters> list = new List<IngredientParameters>();
        foreach (var item in collected.Select(ingredientParameter => ingredientParameter))
        {
            IngredientParameters result;

            if (clone)
            {
                // Each copy's children are removed, so the returned list is flat and no amount
                // appears twice through nesting.
                result = item.Clone();
                result.IngredientsInside = null;
            }
            else
            {
                result = item;
            }

            list.Add(result);
        }


        return list;
    }

    private void CollectAllIngredientParameters(IngredientParameters ingredientParameters, HashSet<IngredientParameters> collected)
    {
        // Add returns false for an instance already visited, which stops repeats and cycles in the
        // tree.
        if (!collected.Add(ingredientParameters))
        {
            return;
        }

        if (ingredientParameters.IngredientsInside is null || ingredientParameters.IngredientsInside.Count <= 0)
        {
            return;
        }

        foreach (var item in ingredientParameters.IngredientsInside)
        {
            CollectAllIngredientParameters(item, collected);
        }
    }

    /// <summary>
    /// Depth-first and pre-order: this instance is tested before its children, and the first match
    /// found is returned.
    /// </summary>
    public bool CheckForIngredientType(IngredientType ingredientType, out IngredientParameters targetIngredient)
    {
        targetIngredient = null;

        if (Type == ingredientType)
        {
            targetIngredient = this;
            return true;
        }

        if (IngredientsInside is null || IngredientsInside.Count <= 0)
        {
            return false;
        }

        foreach (IngredientParameters ingredient in IngredientsInside)
        {
            if (ingredient.CheckForIngredientType(ingredientType, out targetIngredient))
            {
                return true;
            }
        }

        // Reached only when no child matched. Each failed recursive call leaves targetIngredient
        // null, so this yields false.
        return targetIngredient != null;
    }

    /// <summary>
    /// Counts only direct children whose UseType is Additive, Filling or Icing. Deeper nesting is
    /// not counted.
    /// </summary>
    public int GetAmountOfExtraIngredients()
    {
        int count = 0;

        if (IngredientsInside is null || IngredientsInside.Count <= 0)
        {
            return count;
        }

        return IngredientsInside.Count(ingredient => ingredient.UseType switch
        {
            IngredientUseType.Additive => true,
            IngredientUseType.Filling => true,
            IngredientUseType.Icing => true,
            _ => false,
        });
    }

    /// <summary>
    /// Stores the array as given, without the cloning the constructors do.
    /// </summary>
    public void SetParameters(params IParameter[] parameters)
    {
        Parameters = parameters;
    }

    public void AddParameter<T>(ParameterType parameterType, T value)
    {
        Parameters ??= Array.Empty<IParameter>();

        // An entry of the same ParameterType but a different value type fails the cast, counts as
        // absent, and a second entry with that ParameterType is appended.
        if (TryGetParameter(parameterType, out Parameter<T> parameter))
        {
            parameter.Value = value;
            return;
        }

        // Grows the array by one, keeping the existing order and placing the new entry last.
        IParameter[] parameters = new IParameter[Parameters.Length + 1];
        Array.Copy(Parameters, parameters, Parameters.Length);
        parameters[parameters.Length - 1] = new Parameter<T>(parameterType, value);
        Parameters = parameters;
    }

    /// <summary>
    /// Only updates an existing entry in this instance's own parameters. It never appends and never
    /// searches children.
    /// </summary>
    public bool TrySetParameterValue<T>(ParameterType parameterType, T value)
    {
        if (Parameters is null || Parameters.Length <= 0)
        {
            return false;
        }

        bool exists = TryGetParameter(parameterType, out Parameter<T> parameter);

        if (!exists)
        {
            return false;
        }

        parameter.Value = value;
        return true;
    }

    public bool TryGetParameter<T>(ParameterType parameterType, out Parameter<T> parameter, bool deepCheck = false)
    {
        parameter = null;

        // When this instance has no parameters it returns here, so with deepCheck its own children
        // are not searched.
        if (Parameters is null || Parameters.Length <= 0)
        {
            return false;
        }

        // Takes the first entry of the requested ParameterType. If that entry holds another value
        // type, the cast gives null.
        parameter = Parameters.FirstOrDefault(iParameter => iParameter.Type == parameterType) as Parameter<T>;

        if (parameter is not null)
        {
            return true;
        }

        // Own parameters win over the children's, and children are searched depth first in list
        // order.
        if (deepCheck && IngredientsInside is not null && IngredientsInside.Count > 0)
        {
            foreach (var item in IngredientsInside)
            {
                if (!item.TryGetParameter(parameterType, out parameter, true))
                {
                    continue;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first entry of the type whatever its value type, for callers that do not know T.
    /// </summary>
    public bool TryGetParameter(ParameterType parameterType, out IParameter parameter)
    {
        parameter = Parameters.FirstOrDefault(iParameter => iParameter.Type == parameterType);
        return parameter is not null;
    }

    /// <summary>
    /// When nothing matches, value stays default, for example false for a bool. ToContent relies on
    /// this for IsTempered.
    /// </summary>
    public bool TryGetParameterValue<T>(ParameterType parameterType, out T value, bool deepCheck = false)
    {
        value = default;

        if (Parameters is null || Parameters.Length <= 0)
        {
            return false;
        }

        bool exists = TryGetParameter(parameterType, out Parameter<T> parameter, deepCheck);

        if (!exists)
        {
            return false;
        }

        value = parameter.Value;
        return true;
    }

    public override string ToString()
    {
        string content = "";
        content += $"{TranslationKeys.IngredientsIngredientType}: {TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, Type.ToString())}";
        content += $"\n{TranslationKeys.IngredientsIngredientUseType}: {TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix, UseType.ToString())}";
        content += $"\n{TranslationKeys.IngredientsConsistency}: {TranslationKeys.GetTranslation(TranslationKeys.IngredientsConsistencyPrefix, Consistency.ToString())}";
        content += $"\n{TranslationKeys.IngredientsPhysicalForm}: {TranslationKeys.GetTranslation(TranslationKeys.IngredientsPhysicalFormPrefix, PhysicalForm.ToString())}";
        content += $"\n{TranslationKeys.IngredientsQuality}:" + $" {TranslationKeys.GetTranslation(TranslationKeys.IngredientsQualityPrefix, Quality.ToString())}";
        content += $"\n{TranslationKeys.IngredientsWeight}: {TextFormater.FormatWeight(Amount.Value)}";
        content += $"\n{TranslationKeys.IngredientsTemperature}: {TextFormater.FormatTemperature(Temperature.Value)}";

        // Returns early when there are no parameters, so the nested ingredients are then not
        // listed.
        if (Parameters is null || Parameters.Length <= 0)
        {
            return content + "\n";
        }

        foreach (IParameter item in Parameters)
        {
            content += "\n" + item.ToContent()?.ToString();
        }

        if (IngredientsInside is not null && IngredientsInside.Count > 0)
        {
            content += "\nIngredients inside:";

            foreach (var item in IngredientsInside)
            {
                // Each nested entry is rendered by its own ToString, which ends with a newline of
                // its own.
                content += $"\n - {item}";
            }
        }


        return content + "\n";
    }

    /// <summary>
    /// Uses raw enum names instead of translations. Unlike ToString, it lists the nested
    /// ingredients even when there are no parameters.
    /// </summary>
    public string ToLogMessage()
    {
        string content = "";
        content += $"Type: {Type}";
        content += $"\nUseType: {UseType}";
        content += $"\nConsistency: {Consistency}";
        content += $"\nPhysicalForm: {PhysicalForm}";
        content += $"\nQuality: {Quality}";
        content += $"\nWeight: {TextFormater.FormatWeight(Amount.Value)}";
        content += $"\nTemperature: {TextFormater.FormatTemperature(Temperature.Value)}";

        foreach (IParameter item in Parameters)
        {
            content += "\n" + item.ToString();
        }

        if (IngredientsInside is not null && IngredientsInside.Count > 0)
        {
            content += "\nIngredients inside:";

            foreach (var item in IngredientsInside)
            {
                content += "\n - " + item.ToLogMessage();
            }
        }

        return content + "\n";
    }

    /// <summary>
    /// Builds the name-and-weight row, followed by an optional consistency row drawn with
    /// parameterColor.
    /// </summary>
    public AdditionalInfoFieldContent[] ToContent(bool showConsistency = false, bool showTemperature = false, Color? parameterColor = null)
    {
        List<AdditionalInfoFieldContent> contents = new List<AdditionalInfoFieldContent>();

        string additionalValueInfo = "";

        if (Type == IngredientType.Chocolate)
        {
            // A missing or non-bool IsTempered parameter leaves isTempered false, so no suffix is
            // added.
            TryGetParameterValue(ParameterType.IsTempered, out bool isTempered);

            if (isTempered)
            {
                additionalValueInfo += $" ({TranslationKeys.GetTranslation($"{TranslationKeys.ParametersPrefix}",nameof(ParameterType.IsTempered))})";
            }
        }

        // Chocolate is named by IngredientUtilities.GetChocolateType plus any tempered suffix;
        // other types use the translated type name. With showTemperature, the value reads as
        // weight followed by the temperature in parentheses.
        AdditionalInfoFieldContent valueInfo = new AdditionalInfoFieldContent(Type == IngredientType.Chocolate ? TranslationKeys.GetTranslation(TranslationKeys.ParametersChocolateTypePrefix ?? "", IngredientUtilities.GetChocolateType(this).ToString()) + additionalValueInfo : TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, Type.ToString()), (showTemperature ? TextFormater.FormatWeight(Amount.Value) + " (" + TextFormater.FormatTemperature(Temperature.Value) + ")" : TextFormater.FormatWeight(Amount.Value)));

        contents.Add(valueInfo);

        if (showConsistency)
        {
            AdditionalInfoFieldContent consistency = new AdditionalInfoFieldContent($"{TranslationKeys.IngredientsConsistency}: ", $"{TranslationKeys.GetTranslation(TranslationKeys.IngredientsConsistencyPrefix, Consistency.ToString())}", parameterColor);
            contents.Add(consistency);
        }

        return contents.ToArray();
    }

    /// <summary>
    /// Builds the detailed rows in a fixed order: type, use type, chocolate parameters if any,
    /// consistency, physical form, quality, weight and temperature.
    /// </summary>
    public AdditionalInfoFieldContent[] ToMoreContent()
    {
        List<AdditionalInfoFieldContent> contents = new List<AdditionalInfoFieldContent>();

        AdditionalInfoFieldContent ingredientType = new AdditionalInfoFieldContent(TranslationKeys.IngredientsIngredientType, Type == IngredientType.Chocolate ? TranslationKeys.GetTranslation(TranslationKeys.ParametersChocolateTypePrefix ?? "", IngredientUtilities.GetChocolateType(this).ToString()) : TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, Type.ToString()));
        contents.Add(ingredientType);
        AdditionalInfoFieldContent ingredientUseType = new AdditionalInfoFieldContent(TranslationKeys.IngredientsIngredientUseType, TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix, UseType.ToString()));
        contents.Add(ingredientUseType);

        if (Type == IngredientType.Chocolate && Parameters is not null && Parameters.Length > 0)
        {
            foreach (var item in Parameters)
            {
                // The chocolate type is already shown in the type row, so its own parameter row is
                // skipped.
                if (item.Type == ParameterType.ChocolateType)
                {
                    continue;
                }
                contents.Add(item.ToContent());
            }
        }

        AdditionalInfoFieldContent consistency = new AdditionalInfoFieldContent(TranslationKeys.IngredientsConsistency, TranslationKeys.GetTranslation(TranslationKeys.IngredientsConsistencyPrefix, Consistency.ToString()));
        contents.Add(consistency);
        AdditionalInfoFieldContent physicalForm = new AdditionalInfoFieldContent(TranslationKeys.IngredientsPhysicalForm, TranslationKeys.GetTranslation(TranslationKeys.IngredientsPhysicalFormPrefix, PhysicalForm.ToString()));
        contents.Add(physicalForm);
        AdditionalInfoFieldContent quality = new AdditionalInfoFieldContent(TranslationKeys.IngredientsQuality, TranslationKeys.GetTranslation(TranslationKeys.IngredientsQualityPrefix, Quality.ToString()));
        contents.Add(quality);
        AdditionalInfoFieldContent weight = new AdditionalInfoFieldContent(TranslationKeys.IngredientsWeight, TextFormater.FormatWeight(Amount.Value));
        contents.Add(weight);
        AdditionalInfoFieldContent temperature = new AdditionalInfoFieldContent(TranslationKeys.IngredientsTemperature, TextFormater.FormatTemperature(Temperature.Value));
        contents.Add(temperature);

        return contents.ToArray();
    }
}
