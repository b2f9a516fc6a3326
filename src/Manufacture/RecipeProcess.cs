/*
 * Asset type, created from the asset menu, that holds an ordered list of recipe steps, each
 * pairing an icon with a localized description.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Manufacture
{
    [CreateAssetMenu(fileName = "Recipe Process", menuName = "ScriptableObjects/Recipes/Recipe Process")]
    public class RecipeProcess : ScriptableObject
    {
        public List<RecipeProcessStep> Steps = new();
    }

    [System.Serializable]
    public class RecipeProcessStep
    {
        public UIMipmap Icon;
        public LocalizedString Description;
    }
}
