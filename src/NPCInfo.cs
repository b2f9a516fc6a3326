/*
 * Holds one customer's data as an asset created in the editor: avatar, localized name, weighted
 * order preferences, a completion threshold from 0 to 1, the lowest difficulty level at which the
 * customer appears, and localized dialogue pools for ordering, accepting, rejecting and judging
 * orders. GetRandomDialogue picks one line uniformly from whichever pool it is given.
 * OrderPreferences groups the weighted chocolate, additive, icing, filling and decoration choices
 * that belong to this customer.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "NPC Info", menuName = "ScriptableObjects/NPC/NPC Info")]
public class NPCInfo : ScriptableObject
{
    [field: SerializeField] public string Guid { get; set; }
    [SerializeField] private Sprite _avatar;
    [SerializeField] private LocalizedString _name;
    [SerializeField] private OrderPreferences _orderPreferences;
    [SerializeField, Range(0f, 1f)] private float _orderCompletionThreshold;
    [SerializeField] private DifficultyLevel _minDifficultyLevel = DifficultyLevel.Easy;
    [SerializeField] private List<LocalizedString> _orderDialogues = new();
    [SerializeField] private List<LocalizedString> _acceptDialogues = new();
    [SerializeField] private List<LocalizedString> _rejectDialogues = new();
    [SerializeField] private List<LocalizedString> _correctOrderDialogues = new();
    [SerializeField] private List<LocalizedString> _incorrectOrderDialogues = new();
    [SerializeField] private int _dialogueCount;
    [SerializeField] private string _nameTerm;

    private const string _acceptTerm = "Accept";
    private const string _rejectTerm = "Reject";
    private const string _orderTerm = "Order";
    private const string _correctTerm = "CorrectOrder";
    private const string _incorrectTerm = "IncorrectOrder";
    private const string _term = "NPC Dialogues";

    public Sprite Avatar => _avatar;
    /// <summary>
    /// Relies on LocalizedString converting implicitly to string.
    /// </summary>
    public string Name => _name;
    public OrderPreferences OrderPreferences => _orderPreferences;
    public float OrderCompletionThreshold => _orderCompletionThreshold;
    public DifficultyLevel MinDifficultyLevel => _minDifficultyLevel;

    public List<LocalizedString> OrderDialogues => _orderDialogues;
    public List<LocalizedString> AcceptDialogues => _acceptDialogues;
    public List<LocalizedString> RejectDialogues => _rejectDialogues;

    public List<LocalizedString> CorrectDialogues => _correctOrderDialogues;

    public List<LocalizedString> IncorrectDialogues => _incorrectOrderDialogues;

    /// <summary>
    /// Sets only the avatar and name. Every other field keeps its initializer or default value, so
    /// the lists start empty, the threshold is 0 and the minimum difficulty is Easy.
    /// </summary>
    public NPCInfo(Sprite avatar, LocalizedString name)
    {
        _avatar = avatar;
        _name = name;
    }

    public LocalizedString GetRandomDialogue(List<LocalizedString> dialogueList)
    {
        // The integer overload of Random.Range excludes the maximum, so a pool of three lines
        // yields index 0, 1 or 2. An empty pool gives 0, and the indexer then throws.
        var index = UnityEngine.Random.Range(0, dialogueList.Count);
        return dialogueList[index];
    }
}

/// <summary>
/// Being serializable lets Unity store this class inline inside the NPCInfo asset and edit it in
/// the inspector.
/// </summary>
[Serializable]
public class OrderPreferences
{
    /// <summary>
    /// Space puts a 10-pixel gap above each list in the inspector.
    /// </summary>
    [SerializeField, Space(10f)] private List<WeightedType<ChocolateType>> _chocolate;
    [SerializeField, Space(10f)] private List<WeightedType<IngredientType>> _additives;
    [SerializeField, Space(10f)] private List<WeightedType<IngredientType>> _icing;
    [SerializeField, Space(10f)] private List<WeightedType<IngredientType>> _filling;
    [SerializeField, Space(10f)] private List<WeightedType<FinalProductDecoration>> _decoration;

    public List<WeightedType<ChocolateType>> Chocolate => _chocolate;
    public List<WeightedType<IngredientType>> Additives => _additives;
    public List<WeightedType<IngredientType>> Icing => _icing;
    public List<WeightedType<IngredientType>> Fillings => _filling;
    public List<WeightedType<FinalProductDecoration>> Decorations => _decoration;
}
