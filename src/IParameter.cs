/// <summary>
/// A parameter of any value type; Parameter&lt;T&gt; holds the typed value.
/// </summary>
public interface IParameter
{
    ParameterType Type { get; }

    /// <summary>
    /// Dynamic, so comparing it with a typed value compares the values, not the boxes.
    /// </summary>
    dynamic GetValue();

    IParameter Clone();

    void Initialize(ParameterSaveData data);

    ParameterSaveData CollectData();

    /// <summary>
    /// One info row: the translated parameter name and its value, translated where the value is a
    /// flag or a named kind.
    /// </summary>
    AdditionalInfoFieldContent ToContent()
    {
        object parameterValue = GetValue();
        string value = parameterValue switch
        {
            bool flag => flag ? TranslationKeys.Yes : TranslationKeys.No,
            ChocolateType chocolateType => TranslationKeys.GetTranslation(TranslationKeys.ParametersChocolateTypePrefix, chocolateType.ToString()),
            Consistency consistency => TranslationKeys.GetTranslation(TranslationKeys.IngredientsConsistencyPrefix, consistency.ToString()),
            PhysicalForm physicalForm => TranslationKeys.GetTranslation(TranslationKeys.IngredientsPhysicalFormPrefix, physicalForm.ToString()),
            FinalProductType productType => TranslationKeys.GetTranslation(TranslationKeys.IngredientsProductTypePrefix, productType.ToString()),
            null => string.Empty,
            object other => other.ToString()
        };

        return new AdditionalInfoFieldContent(TranslationKeys.GetTranslation(TranslationKeys.ParametersPrefix, Type.ToString()), value);
    }
}
