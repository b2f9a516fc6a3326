/*
 * Captures an Order as a serializable snapshot for saving. The customer is kept by its GUID
 * string, each decoration is turned into a save-data object, and the other order fields are copied
 * straight across from the order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OrderSaveInfo
{
    public string NPCInfoGUID;
    public int Quantity;
    public List<FinalProductDecorationSaveData> Decorations = new();
    public FinalProductType FinalProductType;
    public IngredientType FinalProductIngredientType;
    public DifficultyLevel DifficultyLevel;
    public EnumValuePair<IngredientType, int> Filling;
    public EnumValuePair<IngredientType, int> Icing;
    public EnumValueList<IngredientType, int> Additives = new(0);
    public EnumEnumList<IngredientType, Consistency> ConsistenciesForAdditives = new(Consistency.Whole);
    public IngredientQuality Quality;
    public ChocolateType ChocolateType;
    public OrderStatus OrderStatus;
    public int OrderDialogueID;
    public bool OrderOnTime;
    public int OrderTime;

    public OrderSaveInfo(Order order)
    {
        NPCInfoGUID = order.NPCInfo.Guid;
        Quantity = order.Quantity;

        // Each decoration goes through the FinalProductDecorationSaveData constructor, so the
        // saved list holds converted entries, one per decoration and in the same order.
        List<FinalProductDecorationSaveData> decorations = new List<FinalProductDecorationSaveData>();
        foreach (var item in order.Decorations)
        {
            FinalProductDecorationSaveData finalProductDecorationSaveData = new FinalProductDecorationSaveData(item);
            decorations.Add(finalProductDecorationSaveData);
        }

        // The List copy constructor gives the field its own list, which replaces the empty one
        // from the field initializer.
        Decorations = new(decorations);
        FinalProductType = order.FinalProductType;
        this.FinalProductIngredientType = order.FinalProductIngredientType;
        DifficultyLevel = order.DifficultyLevel;
        Filling = order.Filling;
        Icing = order.Icing;
        // Replaces the initializer values of Additives and ConsistenciesForAdditives with the
        // order's own.
        Additives = order.Additives;
        ConsistenciesForAdditives = order.ConsistenciesForAdditives;
        Quality = order.Quality;
        ChocolateType = order.ChocolateType;
        OrderStatus = order.OrderStatus;
        OrderDialogueID = order.OrderDialogueID;
        OrderOnTime = order.OrderOnTime;
        OrderTime = order.OrderTime;
    }
}
