/*
 * Resolves a set of ingredients into a result ingredient by testing them against recipe containers
 * found under a parent object, and answers lookups about ingredient types from a serialized
 * ingredients database. Awake registers the logger and gathers the recipe containers. Matching
 * runs from TryGetRecipe to GetRecipe to each container's own check: the first container that
 * accepts wins, failure reasons from the others are merged, and a default recipe is returned when
 * none match. Each database lookup first fills a cached list of ingredient parameters if that list
 * is empty, then searches either the cache or the database's ingredients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObbeRelLogger;
using I2.Loc;
using UnityEngine;
using LogType = ObbeRelLogger.LogType;

namespace Manufacture
{
    /// <summary>
    /// This class handles recipe and ingredients.
    /// </summary>
    public class RecipeManager : MonoBehaviour, IServiceLocatorComponent, ILogger
    {
        [ServiceLocatorComponent(true)]
        private NotificationsSystem _notificationSystem;
        [ServiceLocatorComponent(true)]
        private TutorialManager _tutorialManager;
        [ServiceLocatorComponent(true)]
        protected StatsManager _statsManager;
        [SerializeField]
        private IngredientsDatabase _ingredientsDatabase;
        [SerializeField]
        private NPCInfo _robotNpcInfo;

        /// <summary>
        /// Fallback result that GetRecipe returns when no container matches; the DefaultRecipe
        /// property also reads it.
        /// </summary>
        [SerializeField]
        private RecipeContainer _defaultRecipe;
        /// <summary>
        /// Recipe containers are collected from this object and its children in Awake; without it
        /// no recipe can ever match.
        /// </summary>
        [SerializeField]
        private GameObject _recipesParent;

        /// <summary>
        /// Stat asset recorded by TryAddStat; when it is unassigned, TryAddStat does nothing.
        /// </summary>
        [SerializeField]
        private ActionStat _recipeStat;

        /// <summary>
        /// Filled once in Awake and left null if the parent is missing; every recipe method treats
        /// null or empty as "no recipes".
        /// </summary>
        private List<RecipeContainer> _recipes;

        public ServiceLocator MyServiceLocator { get; set; }

        [field: ServiceLocatorComponent(true)]
        public ObbeRelLogger.Logger Logger { get; set; }

        public IngredientsDatabase IngredientsDatabase => _ingredientsDatabase;
        public List<RecipeContainer> Recipes => _recipes;
        public NPCInfo RobotNpcInfo => _robotNpcInfo;
        /// <summary>
        /// Walks the chain from the default container to its result to its parameters, logs the
        /// first missing link and returns null. When nothing is missing, each access constructs a
        /// new IngredientParameters from the result's parameters.
        /// </summary>
        public IngredientParameters DefaultRecipe
        {
            get
            {
                if (_defaultRecipe == null)
                {
                    Logger?.Log(LogType.Error, nameof(RecipeManager),
                        this, $"Default recipe is not assigned in {gameObject.name}");
                    return null;
                }

                if (_defaultRecipe.Result == null)
                {
                    Logger?.Log(LogType.Error, nameof(RecipeManager),
                        this, $"Default recipe result is not assigned in {gameObject.name}");
                    return null;
                }

                if (_defaultRecipe.Result.IngredientParameters == null)
                {
                    Logger?.Log(LogType.Error, nameof(RecipeManager),
                        this, $"Default recipe ingredient parameters are not assigned in {gameObject.name}");
                    return null;
                }

                return new IngredientParameters(_defaultRecipe.Result.IngredientParameters, false);
            }
        }

        /// <summary>
        /// Cache of ingredient parameters read from the database. It starts empty, so the first
        /// lookup that finds it empty fills it through InitializeIngredientsDatabase.
        /// </summary>
        private List<IngredientParameters> Ingredients { get; set; } = new List<IngredientParameters>();

        private void Awake()
        {
            ((ILogger)this).TryRegisterLogger();
            
            // Returning here leaves _recipes null; the recipe methods handle that by reporting no
            // recipe.
            if (_recipesParent == null)
            {
                Debug.LogError($"Recipes parent is not assigned in {gameObject.name}");
                return;
            }

            // Unity's parameterless GetComponentsInChildren skips inactive objects and returns
            // containers in hierarchy order. That order decides which recipe wins in GetRecipe
            // when several would match.
            _recipes = _recipesParent.GetComponentsInChildren<RecipeContainer>().ToList();

            // This only logs; GetRecipe and DefaultRecipe guard against the missing default on
            // their own.
            if (_defaultRecipe == null)
            {
                Debug.LogError($"Default recipe is not assigned in {gameObject.name}");
                return;
            }
        }

        /// <summary>
        /// Should called whenever a new ingredient is created from the world.
        /// If the recipe container is suitable for an recipe it will return the result ingredient.
        /// </summary>
        public bool TryGetRecipe(List<IngredientParameters> requiredIngredients, 
            out IngredientParameters recipe, 
            out HashSet<FailureReason> failureReason, 
            out bool transferToIngredientsInside,
            PowerLevelStatus powerLevel,
            bool checkConsistency = true,
            bool showNotifications = true, 
            bool checkOnlyBaseIngredients = true, 
            bool checkPowerLevel = true, 
            bool checkTemperature = true,
            bool checkOnlyVisibleInBook = true, 
            bool checkOnlyAvailableRecipes = true,
            Consistency consistency = Consistency.None,
            float temperature = -1)
        {
            // The outputs are set before any early return, so callers always receive a non-null
            // failure set even when false is returned.
            recipe = null;
            failureReason = new HashSet<FailureReason>();
            transferToIngredientsInside = true;

            // With no recipes the default recipe is not used; the result is false with
            // NoRecipeFound.
            if (_recipes is not { Count: > 0 })
            {
                failureReason.Add(FailureReason.NoRecipeFound);
                return false;
            }

            // Arguments are positional: GetRecipe lists checkTemperature before checkPowerLevel,
            // the reverse of this method, so the order here must follow GetRecipe's signature.
            recipe = GetRecipe(requiredIngredients, out failureReason, out transferToIngredientsInside, powerLevel, checkConsistency, 
                showNotifications, checkOnlyBaseIngredients, checkTemperature, checkPowerLevel, 
                checkOnlyVisibleInBook, checkOnlyAvailableRecipes, consistency, temperature);

            // True also when GetRecipe fell back to the default recipe, so a true result does not
            // by itself mean a recipe matched; the failure set then holds the reasons from every
            // container.
            return recipe != null;
        }

        /// <summary>
        /// Looks up a chocolate recipe by one parameter value of its result and returns no failure
        /// details.
        /// </summary>
        public bool TryGetRecipe<T>(ParameterType parameterType, T parameterValue, out IngredientParameters recipe)
        {
            recipe = null;

            if (_recipes is not { Count: > 0 })
            {
                return false;
            }

            recipe = GetRecipe(parameterType, parameterValue);

            return recipe != null;
        }

        private IngredientParameters GetRecipe(List<IngredientParameters> requiredIngredients, out HashSet<FailureReason> failureReasons, 
            out bool transferToIngredientsInside,
            PowerLevelStatus powerLevel,
            bool checkConsistency = true, 
            bool showNotification = true, 
            bool checkOnlyBaseIngredients = true, 
            bool checkTemperature = true, 
            bool checkPowerLevel = true, 
            bool checkOnlyVisibleInBook = true,
            bool checkOnlyAvailableRecipes = true,
            Consistency consistency = Consistency.None,
            float temperature = -1)
        {
            // Reset here too, because this method can be reached with outputs from a previous
            // attempt.
            failureReasons = new HashSet<FailureReason>();
            transferToIngredientsInside = true;

            if (_recipes is not { Count: > 0 })
            {
                failureReasons.Add(FailureReason.NoRecipeFound);
                return null;
            }

            RecipeContainer resultRecipeContainer = null;

            // Containers are tried in _recipes order and the loop stops at the first match, so
            // earlier containers take priority over overlapping ones.
            foreach (RecipeContainer recipe in _recipes)
            {
                // transferToIngredientsInside is overwritten by each container tested. It ends up
                // holding the value from the matching container or, when none match, from the last
                // container tested.
                if (recipe.CheckForIngredientsInRecipe(requiredIngredients, out var recipeFailureReasons, 
                        out transferToIngredientsInside, powerLevel, checkConsistency, checkOnlyBaseIngredients, checkTemperature, checkPowerLevel,
                        checkOnlyAvailableRecipes, checkOnlyVisibleInBook, consistency, temperature))
                {
                    resultRecipeContainer = recipe;
                    break;
                }

                // Only containers that rejected the ingredients contribute reasons; the set merges
                // duplicates, so a reason reported by three containers appears once.
                failureReasons.UnionWith(recipeFailureReasons);
            }

            if (resultRecipeContainer != null)
            {
                // The success notification is sent only when showNotification is true and the
                // tutorial manager's FirstChocolateNougat flag is set.
                if (showNotification && _tutorialManager.FirstChocolateNougat)
                {
                    _notificationSystem.SendSideNotification(TranslationKeys.RobotIngredientsTransformationSucceeded, 
                        NotificationType.Information, _robotNpcInfo);
                }

                // The result quality comes from the matched container for the given power level.
                return GetRecipeResult(resultRecipeContainer, powerLevel);
            }

            // Fallback path: the default recipe's result is returned with a warning notification,
            // and the collected failure reasons are kept for the caller.
            if (_defaultRecipe != null)
            {
                if (showNotification)
                {
                    _notificationSystem.SendSideNotification(TranslationKeys.RobotIngredientsTransformationFailed,
                        NotificationType.Warning, _robotNpcInfo);
                }

                return new IngredientParameters(_defaultRecipe.Result.IngredientParameters);
            }

            // Null only when no container matched and no default recipe is assigned.
            return null;
        }

        /// <summary>
        /// Builds the result ingredient of a container and sets its Quality from the container for
        /// the given power level, replacing whatever quality the constructed parameters had.
        /// </summary>
        private static IngredientParameters GetRecipeResult(RecipeContainer recipeContainer, PowerLevelStatus powerLevel)
        {
            if (recipeContainer == null)
            {
                return null;
            }
            if (recipeContainer.Result == null)
            {
                return null;
            }

            return new IngredientParameters(recipeContainer.Result.IngredientParameters)
            {
                Quality = recipeContainer.GetQualityForPowerLevel(powerLevel)
            };
        }

        /// <summary>
        /// Returns the first chocolate recipe, in _recipes order, whose result holds parameterValue
        /// for parameterType, with the recipe's required ingredients attached as ingredients
        /// inside.
        /// </summary>
        private IngredientParameters GetRecipe<T>(ParameterType parameterType, T parameterValue)
        {
            if (_recipes is not { Count: > 0 })
            {
                return null;
            }

            // Only recipes whose result type is Chocolate are searched; all others are skipped.
            foreach (RecipeContainer recipe in _recipes.Where(recipe => recipe.Result.IngredientParameters.Type == IngredientType.Chocolate))
            {
                // A recipe is skipped when its result lacks the parameter or the value differs;
                // Equals compares by value, so for an enum T two equal enum values match.
                if (!recipe.Result.IngredientParameters.TryGetParameterValue(parameterType, out T value, false) ||
                    !value.Equals(parameterValue))
                {
                    continue;
                }
                // Constructs the result from the recipe's result parameters, with false passed to
                // the constructor as in the DefaultRecipe property.
                IngredientParameters result = new IngredientParameters(recipe.Result.IngredientParameters, false);
                // A recipe with no required ingredients is returned with nothing added inside.
                if (recipe.RequiredIngredients is not { Count: > 0 })
                {
                    return result;
                }
                
                foreach (Ingredient ingredient in recipe.RequiredIngredients)
                {
                    // Each required ingredient's parameters are added in list order, so the
                    // returned result carries what goes into the recipe.
                    result.AddToIngredientsInside(ingredient.IngredientParameters, false);
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the Ingredients cache from the database and does nothing when the database is
        /// missing or empty.
        /// </summary>
        private void InitializeIngredientsDatabase()
        {
            if (_ingredientsDatabase == null)
            {
                return;
            }

            if (_ingredientsDatabase.Ingredients is not { Count: > 0 })
            {
                return;
            }

            // Recreates the list if it was set to null, so the Clear below cannot fail.
            Ingredients ??= new List<IngredientParameters>();

            // Cleared first so that calling this again does not duplicate entries.
            Ingredients.Clear();

            foreach (Ingredient ingredient in _ingredientsDatabase.Ingredients)
            {
                // Each ingredient is initialized before its parameters are read and cached.
                ingredient.Initialize();
                Ingredients.Add(ingredient.IngredientParameters);
            }
        }

        /// <summary>
        ///  Gets the additional parameters for an specific ingredient type
        /// </summary>
        public bool TryGetAdditionalParametersForType(IngredientType ingredientType, out List<IParameter> result)
        {
            // The cache is filled only when the database has ingredients and the cache is empty;
            // once filled, later calls reuse it without rebuilding.
            if (_ingredientsDatabase != null)
            {
                if (_ingredientsDatabase.Ingredients?.Count > 0 && Ingredients is not { Count: > 0 })
                {
                    InitializeIngredientsDatabase();
                }
            }

            result = null;
            if (Ingredients is not { Count: > 0 })
            {
                return false;
            }

            // The first cached entry of the type wins; later database entries with the same type
            // are never returned here.
            IngredientParameters ingredientParameters = Ingredients.FirstOrDefault(ingredient => ingredient.Type == ingredientType);
            if (ingredientParameters?.Parameters is not { Length: > 0 })
            {
                return false;
            }

            // ToList builds a new list, so the caller can add or remove entries without changing
            // the parameter array; the elements themselves are shared.
            result = ingredientParameters.Parameters.ToList();
            return result != null;
        }

        /// <summary>
        /// Get the transformations for a given ingredient type
        /// </summary>
        public bool TryGetTransformationsForType(IngredientType ingredientType, out List<Transformation> result)
        {
            // Returns the temperature-based transformations of the first database ingredient with
            // the given type.
            if (_ingredientsDatabase != null)
            {
                if (_ingredientsDatabase.Ingredients?.Count > 0 && Ingredients is not { Count: > 0 })
                {
                    InitializeIngredientsDatabase();
                }
            }

            result = null;
            // Searches the database ingredients directly, not the Ingredients cache.
            if (_ingredientsDatabase.Ingredients is not { Count: > 0 })
            {
                return false;
            }

            Ingredient ingredient = _ingredientsDatabase.Ingredients.FirstOrDefault(ingredient => ingredient.IngredientParameters.Type == ingredientType);
            if (ingredient == null)
            {
                return false;
            }
            
            // Transformations come from an IngredientTransformation component on the same object
            // as the ingredient; an ingredient without one yields false.
            IngredientTransformation ingredientTransformation = ingredient.GetComponent<IngredientTransformation>();
            if (ingredientTransformation == null)
            {
                return false;
            }
            
            if (ingredientTransformation.TransformationsByTemperature is not { Count: > 0 })
            {
                return false;
            }
            
            // The list is handed out as the component returns it; no copy is made here.
            result = ingredientTransformation.TransformationsByTemperature;
            return result != null;
        }

        /// <summary>
        /// Get the transformations for a given chocolate type
        /// </summary>
        public bool TryGetTransformationForChocolateType(ChocolateType chocolateType, out List<Transformation> result)
        {
            // Same lookup as TryGetTransformationsForType, but keyed by chocolate type among the
            // chocolate ingredients.
            if (_ingredientsDatabase != null)
            {
                if (_ingredientsDatabase.Ingredients?.Count > 0 && Ingredients is not { Count: > 0 })
                {
                    InitializeIngredientsDatabase();
                }
            }

            result = null;
            if (_ingredientsDatabase.Ingredients is not { Count: > 0 })
            {
                return false;
            }

            // A match needs the Chocolate type, the IngredientChocolate class and the requested
            // chocolate type all at once.
            Ingredient ingredient = _ingredientsDatabase.Ingredients.FirstOrDefault(ingredient => 
                ingredient.IngredientParameters.Type == IngredientType.Chocolate && 
                ingredient is IngredientChocolate chocolate && 
                chocolate.ChocolateType == chocolateType);
            if (ingredient == null)
            {
                return false;
            }
            
            IngredientTransformation ingredientTransformation = ingredient.GetComponent<IngredientTransformation>();
            if (ingredientTransformation == null)
            {
                return false;
            }
            
            if (ingredientTransformation.TransformationsByTemperature is not { Count: > 0 })
            {
                return false;
            }
            
            result = ingredientTransformation.TransformationsByTemperature;
            return result != null;
        }

        /// <summary>
        /// Gets the consistency for a given ingredient type
        /// </summary>
        public Consistency GetConsistencyForType(IngredientType ingredientType)
        {
            // Falls back to Consistency.Whole when the database is empty, the type is absent or
            // its parameters are null, so callers cannot tell a missing type from one that really
            // is Whole.
            if (_ingredientsDatabase != null)
            {
                if (_ingredientsDatabase.Ingredients?.Count > 0 && Ingredients is not { Count: > 0 })
                {
                    InitializeIngredientsDatabase();
                }
            }
            
            if (_ingredientsDatabase.Ingredients is not { Count: > 0 })
            {
                return Consistency.Whole;
            }

            Ingredient ingredient = _ingredientsDatabase.Ingredients.FirstOrDefault(ingredient => ingredient.IngredientParameters.Type == ingredientType);
            if (ingredient == null)
            {
                return Consistency.Whole;
            }
            
            if (ingredient.IngredientParameters == null)
            {
                return Consistency.Whole;
            }
            
            return ingredient.IngredientParameters.Consistency;
        }

        /// <summary>
        /// Gets the physical form for a given ingredient type
        /// </summary>
        public PhysicalForm GetPhysicalFormForType(IngredientType ingredientType)
        {
            // Mirrors GetConsistencyForType, with PhysicalForm.Solid as the fallback in the same
            // three cases.
            if (_ingredientsDatabase != null)
            {
                if (_ingredientsDatabase.Ingredients?.Count > 0 && Ingredients is not { Count: > 0 })
                {
                    InitializeIngredientsDatabase();
                }
            }
            
            if (_ingredientsDatabase.Ingredients is not { Count: > 0 })
            {
                return PhysicalForm.Solid;
            }

            Ingredient ingredient = _ingredientsDatabase.Ingredients.FirstOrDefault(ingredient => ingredient.IngredientParameters.Type == ingredientType);
            if (ingredient == null)
            {
                return PhysicalForm.Solid;
            }
            
            if (ingredient.IngredientParameters == null)
            {
                return PhysicalForm.Solid;
            }
            
            return ingredient.IngredientParameters.PhysicalForm;
        }
        
        /// <summary>
        /// Gets the ingredient parameters for a given ingredient type
        /// </summary>
        public bool TryGetIngredientParameterForType(IngredientType ingredientType, out IngredientParameters result)
        {
            // Returns the cached parameters instance of the first entry with that type, not a
            // newly constructed one.
            if (_ingredientsDatabase != null)
            {
                if (_ingredientsDatabase.Ingredients?.Count > 0 && Ingredients is not { Count: > 0 })
                {
                    InitializeIngredientsDatabase();
                }
            }

            result = null;
            if (Ingredients is not { Count: > 0 })
            {
                return false;
            }
            result = Ingredients.FirstOrDefault(ingredient => ingredient.Type == ingredientType);

            return result != null;
        }

        /// <summary>
        /// Checks that the parameters are non-null and of the Chocolate type, reads their
        /// ChocolateType parameter, then delegates to TryGetChocolateForChocolateType.
        /// </summary>
        public bool TryGetChocolate(IngredientParameters ingredientParameters, out IngredientChocolate result)
        {
            result = null;
            if (ingredientParameters == null)
            {
                return false;
            }
            if (ingredientParameters.Type != IngredientType.Chocolate)
            {
                return false;
            }

            if (_ingredientsDatabase != null)
            {
                if (_ingredientsDatabase.Ingredients?.Count > 0 && Ingredients is not { Count: > 0 })
                {
                    InitializeIngredientsDatabase();
                }
            }
            
            // Checks the cache, even though the final search in TryGetChocolateForChocolateType
            // runs over the database ingredients.
            if (Ingredients is not { Count: > 0 })
            {
                return false;
            }

            // Parameters that carry no ChocolateType value yield false.
            if(!ingredientParameters.TryGetParameterValue(ParameterType.ChocolateType, out ChocolateType chocolateType, false))
            {
                return false;
            }

            if (!TryGetChocolateForChocolateType(chocolateType, out result))
            {
                return false;
            }

            return result != null;
        }
        
        /// <summary>
        /// Returns the first IngredientChocolate in database order whose chocolate type matches.
        /// </summary>
        public bool TryGetChocolateForChocolateType(ChocolateType chocolateType, out IngredientChocolate result)
        {
            if (_ingredientsDatabase != null)
            {
                if (_ingredientsDatabase.Ingredients?.Count > 0 && Ingredients is not { Count: > 0 })
                {
                    InitializeIngredientsDatabase();
                }
            }

            result = null;
            // An empty cache stops the search here, even though the loop below reads the database
            // ingredients.
            if (Ingredients is not { Count: > 0 })
            {
                return false;
            }

            foreach (Ingredient ingredient in _ingredientsDatabase.Ingredients.Where(
                         ingredient => ingredient.IngredientParameters.Type == IngredientType.Chocolate))
            {
                if (ingredient is not IngredientChocolate chocolateIngredient)
                {
                    continue;
                }
                
                if (chocolateIngredient.ChocolateType != chocolateType)
                {
                    continue;
                }

                result = chocolateIngredient;
                break;
            }

            return result != null;
        }

        /// <summary>
        /// Reads the min and max temperature of one kind for a chocolate type; result stays (0, 0)
        /// whenever false is returned before the read.
        /// </summary>
        public bool TryGetTemperatureForChocolateType(ChocolateType chocolateType, TemperatureType temperatureType, out (float min, float max) result)
        {
            if (_ingredientsDatabase != null)
            {
                if (_ingredientsDatabase.Ingredients?.Count > 0 && Ingredients is not { Count: > 0 })
                {
                    InitializeIngredientsDatabase();
                }
            }

            result = (0f, 0f);
            if (_ingredientsDatabase.Ingredients is not { Count: > 0 })
            {
                return false;
            }

            if (!TryGetChocolateForChocolateType(chocolateType, out IngredientChocolate chocolate))
            {
                return false;
            }

            result = chocolate.Temperatures.GetMinMax(temperatureType);
            // A range of exactly (0, 0) counts as not found: a read of min 0 and max 35 returns
            // true, while a read of 0 and 0 returns false even though the chocolate was found.
            return result.min != 0 || result.max != 0;
        }

        /// <summary>
        /// Records a recipe stat for the given parameters and does nothing when the stat asset or
        /// the stats manager is missing.
        /// </summary>
        public void TryAddStat(IngredientParameters parameters)
        {
            if (_recipeStat == null || _statsManager == null)
            {
                return;
            }

            IngredientParametersActionStatData data = new IngredientParametersActionStatData(parameters);
            _statsManager.AddStat(_recipeStat, data);
        }
    }
}
