// Stand-in for the Upsight SDK (Upsight, UpsightManager and their types): managed variables from Resources/UpsightSettings.csv, events recorded and logged, billboards shown as watched at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using StandIn;
using UnityEngine;

public enum UpsightPurchaseResolution
{
    Buy
}

public class UpsightReward
{
    public string productIdentifier;
    public string billboardScope;
    public int quantity;
    public Dictionary<string, object> signatureData;
}

public class UpsightPurchase
{
}

public class UpsightContentAttributes
{
}

/// <summary>
/// One thing the game told Upsight: kind is "event", "sessionless_event", "milestone", "monetization", "google_play_purchase",
/// "apple_store_purchase", "user_attribute", "push_registration" or "billboard".
/// </summary>
public class UpsightRecord
{
    public string kind;
    public string name;
    public object value;
    public Dictionary<string, object> properties;
}

public static class UpsightManager
{
    public static Action<List<string>> managedVariablesDidSynchronizeEvent;
    public static Action<UpsightReward> billboardDidReceiveRewardEvent;
    public static Action<string, UpsightContentAttributes> onBillboardAppearEvent;
    public static Action<string> onBillboardDismissEvent;

    public static void init()
    {
        Upsight.init();
    }
}

public static class Upsight
{
    internal static Dictionary<string, string> managedVariables;
    internal static readonly Dictionary<string, object> userAttributes = new Dictionary<string, object>();
    internal static readonly HashSet<string> scopesWithContent = new HashSet<string>();

    public static void init()
    {
        if (managedVariables != null)
        {
            return;
        }

        managedVariables = new Dictionary<string, string>();
        TextAsset settings = Resources.Load<TextAsset>("UpsightSettings");
        string[] lines = settings == null ? new string[0] : settings.text.Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i].TrimEnd('\r');
            int comma = line.IndexOf(',');
            if (comma > 0)
            {
                managedVariables[line.Substring(0, comma)] = line.Substring(comma + 1);
            }
        }
    }

    /// <summary>
    /// This stub ignores the flag and has an empty body, so nothing is ever fetched and
    /// managedVariablesDidSynchronizeEvent is never raised. Values come only from the local
    /// settings file. The Upsight SDK, by contrast, synchronizes managed variables from its server.
    /// </summary>
    public static void setShouldSynchronizeManagedVariables(bool shouldSynchronize)
    {
    }

    public static void registerForPushNotifications()
    {
        Record("push_registration", null, null, null);
    }

    #region Managed variables
    private static string GetManaged(string key)
    {
        init();
        string value;
        if (!managedVariables.TryGetValue(key, out value))
        {
            Debug.LogWarning("Upsight: no managed variable " + key);
        }
        return value;
    }

    public static string getManagedString(string key)
    {
        return GetManaged(key);
    }

    public static int getManagedInt(string key)
    {
        int value;
        int.TryParse(GetManaged(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        return value;
    }

    public static float getManagedFloat(string key)
    {
        float value;
        float.TryParse(GetManaged(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        return value;
    }

    public static bool getManagedBool(string key)
    {
        string value = GetManaged(key);
        return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
    }
    #endregion

    #region Events
    public static void recordCustomEvent(string eventName, Dictionary<string, object> properties = null)
    {
        Record("event", eventName, null, properties);
    }

    public static void recordSessionlessCustomEvent(string eventName, Dictionary<string, object> properties = null)
    {
        Record("sessionless_event", eventName, null, properties);
    }

    public static void recordMilestoneEvent(string scope, Dictionary<string, object> properties = null)
    {
        scopesWithContent.Add(scope);
        Record("milestone", scope, null, properties);
    }

    /// <summary>
    /// This stub keeps only the product, the total price and the properties. The currency,
    /// resolution, unit price and quantity are dropped, although the Upsight SDK sends them with
    /// the event.
    /// </summary>
    public static void recordMonetizationEvent(double totalPrice, string currency, UpsightPurchaseResolution resolution, string product, double price, int quantity, Dictionary<string, object> properties = null)
    {
        Record("monetization", product, totalPrice, properties);
    }

    public static void recordGooglePlayPurchase(int quantity, string currency, double price, double totalPrice, string product, int responseCode, string inAppPurchaseData, string inAppDataSignature, Dictionary<string, object> properties = null)
    {
        Record("google_play_purchase", product, totalPrice, properties);
    }

    public static void recordAppleStorePurchase(int quantity, string currency, double price, string transactionIdentifier, string product, UpsightPurchaseResolution resolution, Dictionary<string, object> properties = null)
    {
        Record("apple_store_purchase", product, price * quantity, properties);
    }

    private static void Record(string kind, string name, object value, Dictionary<string, object> properties)
    {
        EngineHost.UpsightRecords.Add(new UpsightRecord { kind = kind, name = name, value = value, properties = properties });

        string text = "Upsight " + kind + " " + name + (value == null ? "" : " = " + Convert.ToString(value, CultureInfo.InvariantCulture));
        if (properties != null)
        {
            foreach (KeyValuePair<string, object> pair in properties)
            {
                text += " " + pair.Key + "=" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            }
        }
        Debug.Log(text);
    }
    #endregion

    #region User attributes
    /// <summary>
    /// A value is recorded and logged only when it differs from the one held.
    /// </summary>
    private static void SetUserAttribute(string key, object value)
    {
        object held;
        if (userAttributes.TryGetValue(key, out held) && Equals(held, value))
        {
            return;
        }

        userAttributes[key] = value;
        Record("user_attribute", key, value, null);
    }

    public static void setUserAttributeString(string key, string value)
    {
        SetUserAttribute(key, value);
    }

    public static void setUserAttributeInt(string key, int value)
    {
        SetUserAttribute(key, value);
    }

    public static void setUserAttributeBool(string key, bool value)
    {
        SetUserAttribute(key, value);
    }

    public static void setUserAttributeFloat(string key, float value)
    {
        SetUserAttribute(key, value);
    }
    #endregion

    #region Billboards
    /// <summary>
    /// Content for a scope is ready once a milestone for it was recorded, until a billboard shows it or is destroyed.
    /// </summary>
    public static bool isContentReadyForBillboardWithScope(string scope)
    {
        return scopesWithContent.Contains(scope);
    }

    /// <summary>
    /// With content ready, the billboard shows and is watched to the end: appear, the reward to a listening game, dismiss.
    /// </summary>
    public static void prepareBillboard(string scope)
    {
        if (!scopesWithContent.Remove(scope))
        {
            return;
        }

        Record("billboard", scope, null, null);

        if (UpsightManager.onBillboardAppearEvent != null)
        {
            UpsightManager.onBillboardAppearEvent(scope, new UpsightContentAttributes());
        }
        if (UpsightManager.billboardDidReceiveRewardEvent != null)
        {
            UpsightManager.billboardDidReceiveRewardEvent(new UpsightReward { productIdentifier = scope, billboardScope = scope, quantity = 1 });
        }
        if (UpsightManager.onBillboardDismissEvent != null)
        {
            UpsightManager.onBillboardDismissEvent(scope);
        }
    }

    public static void destroyBillboard(string scope)
    {
        scopesWithContent.Remove(scope);
    }
    #endregion
}
