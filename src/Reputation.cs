/*
 * Serializable holder for one integer reputation amount, which defaults to zero.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Reputation
{
    public int ReputationAmount;

    public Reputation(int amount = 0)
    {
        ReputationAmount = amount;
    }
}
