// Stand-in for Unibill (in-app billing): currency balances kept in memory from 0; nothing can be bought.
using System.Collections.Generic;
using UnityEngine;

namespace Unibill
{
    public enum UnibillState
    {
        SUCCESS,
        SUCCESS_WITH_ERRORS,
        CRITICAL_ERROR
    }
}

public static class Unibiller
{
    private static readonly Dictionary<string, decimal> balances = new Dictionary<string, decimal>();

    static Unibiller()
    {
        // Balances go back to 0 on every Engine reset, unlike Unibill, which stores them between
        // runs.
        Engine.Resetting += () =>
        {
            balances.Clear();
        };
    }

    public static decimal GetCurrencyBalance(string currencyIdentifier)
    {
        decimal balance;
        return currencyIdentifier != null && balances.TryGetValue(currencyIdentifier, out balance) ? balance : 0m;
    }

    public static void CreditBalance(string currencyIdentifier, decimal amount)
    {
        balances[currencyIdentifier] = GetCurrencyBalance(currencyIdentifier) + amount;
    }
}
