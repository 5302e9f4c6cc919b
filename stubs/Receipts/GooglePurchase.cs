// Stand-in for the Google Play receipt parser (GooglePurchase): reads Unity IAP's receipt JSON.
using System.Text.Json;

/// <summary>
/// A Google Play purchase read from a Unity IAP receipt:
/// {"Store":"GooglePlay","TransactionID":..,"Payload":"{\"json\":\"{..}\",\"signature\":..}"}.
/// </summary>
public class GooglePurchase
{
    public string TransactionID;
    public string orderId;
    public string packageName;
    public string productId;
    public long purchaseTime;
    public string purchaseToken;
    public string signature;

    /// <summary>
    /// The purchase, or null for a receipt of another store or one that cannot be read.
    /// </summary>
    public static GooglePurchase FromJson(string unityIapReceipt)
    {
        try
        {
            using (JsonDocument receipt = JsonDocument.Parse(unityIapReceipt))
            {
                JsonElement root = receipt.RootElement;
                if (root.ValueKind != JsonValueKind.Object || Text(root, "Store") != "GooglePlay") { return null; }

                using (JsonDocument payload = JsonDocument.Parse(Text(root, "Payload")))
                using (JsonDocument data = JsonDocument.Parse(Text(payload.RootElement, "json")))
                {
                    JsonElement json = data.RootElement;
                    JsonElement time;
                    return new GooglePurchase
                    {
                        TransactionID = Text(root, "TransactionID"),
                        signature = Text(payload.RootElement, "signature"),
                        orderId = Text(json, "orderId"),
                        packageName = Text(json, "packageName"),
                        productId = Text(json, "productId"),
                        purchaseTime = json.TryGetProperty("purchaseTime", out time) && time.ValueKind == JsonValueKind.Number ? time.GetInt64() : 0L,
                        purchaseToken = Text(json, "purchaseToken")
                    };
                }
            }
        }
        catch (System.Exception)
        {
            // Not JSON, another store's payload, or a missing part: not a Google Play purchase.
            return null;
        }
    }

    private static string Text(JsonElement element, string name)
    {
        JsonElement value;
        return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
    }
}
