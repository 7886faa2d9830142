using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads a store receipt: a JSON object whose Payload is a JSON string holding json (the purchase,
/// itself a JSON string) and signature. A null or empty receipt, as for a product not owned,
/// leaves json with a null productId.
/// </summary>
public class GooglePurchaseData
{
    public GooglePurchaseJson json = new GooglePurchaseJson();

    public class GooglePurchaseJson
    {
        public string productId;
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
            string purchase = string.IsNullOrEmpty(payload) ? null : (string)JObject.Parse(payload)["json"];
            if (!string.IsNullOrEmpty(purchase))
            {
                json = JsonConvert.DeserializeObject<GooglePurchaseJson>(purchase) ?? new GooglePurchaseJson();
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
