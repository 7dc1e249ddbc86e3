/*
 * Turns the dictionaries the billing plugin returns into typed objects: each constructor reads
 * fixed string keys from one Godot dictionary and copies them into properties. Numbers pass
 * through Convert.ToInt32, so a number boxed as long or double still converts, while strings and
 * booleans are cast directly and must already have those types.
 */
using Convert = System.Convert;
using GodotArrayDictionary = Godot.Collections.Dictionary;

namespace lanraro.scripts.googleplaybilling
{
	/// <summary>
	/// The plugin's answer to a call: "status" 0 is OK.
	/// </summary>
	public class BillingResult
	{
		public BillingResult()
		{
		}

		public BillingResult(GodotArrayDictionary billingResult)
		{
			Status = Convert.ToInt32(billingResult["status"]);
		}

		public int Status { get; set; }
	}

	public class Purchase
	{
		public Purchase(GodotArrayDictionary purchase)
		{
			Sku = (string) purchase["sku"];
			// The int is cast to PurchaseState without a range check, so a number with no named
			// member still yields that raw enum value.
			PurchaseState = (PurchaseState) Convert.ToInt32(purchase["purchase_state"]);
			IsAcknowledged = (bool) purchase["is_acknowledged"];
			PurchaseToken = (string) purchase["purchase_token"];
		}

		public string Sku { get; set; }
		public PurchaseState PurchaseState { get; set; }
		public bool IsAcknowledged { get; set; }
		public string PurchaseToken { get; set; }
	}

	public class SkuDetails
	{
		public SkuDetails(GodotArrayDictionary skuDetails)
		{
			Sku = (string) skuDetails["sku"];
			Title = (string) skuDetails["title"];
			OriginalPrice = (string) skuDetails["original_price"];
		}

		public string Sku { get; set; }
		public string Title { get; set; }
		public string OriginalPrice { get; set; }
	}
}
