// Stand-in for Unibill (in-app billing): currency balances kept in memory from 0; nothing can be bought.
using System;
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

public class PurchasableItem
{
    public readonly string Id;

    public PurchasableItem(string id)
    {
        Id = id;
    }
}

public static class Unibiller
{
    private static readonly Dictionary<string, decimal> balances = new Dictionary<string, decimal>();

    // Raised for every purchase attempt: there is no store, so no purchase is paid.
    public static event Action<PurchasableItem> onPurchaseFailed;

    static Unibiller()
    {
        Engine.Resetting += () =>
        {
            balances.Clear();
            onPurchaseFailed = null;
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

    // Takes the amount when the balance covers it; false (and nothing taken) when short.
    public static bool DebitBalance(string currencyIdentifier, decimal amount)
    {
        decimal balance = GetCurrencyBalance(currencyIdentifier);
        if (balance < amount)
        {
            return false;
        }
        balances[currencyIdentifier] = balance - amount;
        return true;
    }

    public static int GetPurchaseCount(string purchasableId)
    {
        return 0;
    }

    public static void initiatePurchase(string purchasableId)
    {
        Action<PurchasableItem> failed = onPurchaseFailed;
        if (failed != null)
        {
            failed(new PurchasableItem(purchasableId));
        }
    }
}
