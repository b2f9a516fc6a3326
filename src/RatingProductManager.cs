using System;
using UnityEngine;

/// <summary>
/// This class is responsible for calculating how much point does chocolate has, based on what ingredients are inside
/// and their quality.
/// </summary>
[System.Serializable]
public class RatingProductManager
{
   [SerializeField] private int _pointsForOneExtraIngredient = 2;
   
   [SerializeField] private int _pointsForBronzeQuality = 3;
   [SerializeField] private int _pointsForCommonQuality = 5;
   [SerializeField] private int _pointsForSilverQuality = 7;
   [SerializeField] private int _pointsForGoldQuality = 10;

   /// <summary>
   /// This method rates product by the point.
   /// </summary>
   public int RatingProduct(IngredientParameters finalProduct)
   {
      int result = 0;
      
      if (finalProduct is null)
      {
         return result;
      }

      // The product's Quality is overwritten with the average of its ingredients before scoring.
      finalProduct.Quality = IngredientUtilities.GetAverageQuality(finalProduct.IngredientsInside);
      
      // Example: Artisan with 2 extra ingredients scores 7 + 2 × 2 = 11. Defective adds nothing,
      // so only extras count.
      switch (finalProduct.Quality)
      {
         case IngredientQuality.Refined:
            result += _pointsForBronzeQuality;
            break;
      
         case IngredientQuality.Basic:
            result += _pointsForCommonQuality;
            break;
      
         case IngredientQuality.Artisan:
            result += _pointsForSilverQuality;
            break;
      
         case IngredientQuality.Gourmet:
            result += _pointsForGoldQuality;
            break;
      
         case IngredientQuality.Defective:
            break;
      }

      result += finalProduct.GetAmountOfExtraIngredients() * _pointsForOneExtraIngredient;
      
      return result;
   }
}
