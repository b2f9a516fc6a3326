/*
 * Tags a visual object with the product type it shows.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class PackingVisualProduct : MonoBehaviour
{
    /// <summary>
    /// Keeps values that were serialized under the earlier field name.
    /// </summary>
    [FormerlySerializedAs("ProductType")]
    public FinalProductType finalProductType;
}
