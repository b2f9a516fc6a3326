/// <summary>
/// Holds a key and a string value for a translation call, with constructors that turn ints and
/// floats into text and one that copies another parameter.
/// </summary>
public class TranslationParameter
{
    public TranslationParameter(string key, string value)
    {
        this.Key = key;
        this.Value = value;
    }

    public TranslationParameter(string key, int value)
    {
        this.Key = key;
        this.Value = value.ToString();
    }

    public TranslationParameter(string key, float value)
    {
        this.Key = key;
        // F0 drops all decimals with rounding, so 2.6 becomes "3".
        this.Value = $"{value:F0}";
    }

    public TranslationParameter(TranslationParameter translationParameter)
    {
        this.Key = translationParameter.Key;
        this.Value = translationParameter.Value;
    }

    public string Key = "";
    public string Value = "";
    
    /// <summary>
    /// Passes the current Value with the given parameters to TranslationKeys.Translate and
    /// overwrites Value with the result.
    /// </summary>
    public void TranslateValue(params TranslationParameter[] parameters)
    {
        this.Value = TranslationKeys.Translate(this.Value, parameters);
    }
}
