using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads a store receipt: a JSON object whose Payload is a JSON string holding json (the purchase,
/// itself a JSON string) and signature. A null or empty receipt, as for a product not owned,
/// leaves json with a null productId.
/// </summary>
public class GooglePurchaseData
{
    public string inAppPurchaseData;
    public string inAppDataSignature;
    public GooglePurchaseJson json = new GooglePurchaseJson();

    public class GooglePurchaseJson
    {
        public string autoRenewing;
        public string orderId;
        public string packageName;
        public string productId;
        public string purchaseTime;
        public string purchaseState;
        public string developerPayload;
        public string purchaseToken;
    }

    public GooglePurchaseData(string receipt)
    {
        if (string.IsNullOrEmpty(receipt))
        {
            return;
        }
        try
        {
            string payload = (string)JObject.Parse(receipt)["Payload"];
            if (string.IsNullOrEmpty(payload))
            {
                return;
            }
            JObject payloadObject = JObject.Parse(payload);
            inAppPurchaseData = (string)payloadObject["json"];
            inAppDataSignature = (string)payloadObject["signature"];
            if (!string.IsNullOrEmpty(inAppPurchaseData))
            {
                json = JsonConvert.DeserializeObject<GooglePurchaseJson>(inAppPurchaseData) ?? new GooglePurchaseJson();
            }
        }
        catch (JsonException)
        {
            // Not a store receipt: nothing was bought through it.
        }
        catch (System.ArgumentException)
        {
            // Payload or json is not a string.
        }
    }
}
