/*
 * Component holding an inspector-set list of temperature-based transformations, exposed as the
 * same list instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngredientTransformation : MonoBehaviour
{
    [SerializeField] 
    private List<Transformation> _transformationsByTemperature;

    public List<Transformation> TransformationsByTemperature => _transformationsByTemperature;
}
