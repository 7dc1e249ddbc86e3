/*
 * Converts Godot dictionaries and arrays into typed C# arrays. PurchasesResult passes its
 * dictionary to the base constructor. It then converts the "purchases" entry one element at a time
 * through ConvertPurchaseDictionaryArray.
 */
using Godot;
using lanraro.scripts.autoload;
using Convert = System.Convert;
using GodotArray = Godot.Collections.Array;
using GodotArrayDictionary = Godot.Collections.Dictionary;

namespace lanraro.scripts.googleplaybilling
{
	public class PurchasesResult : BillingResult
	{
		public PurchasesResult()
		{
		}
		
		public PurchasesResult(GodotArrayDictionary purchasesResult) : base(purchasesResult)
		{
			try
			{
				// A missing key leaves Purchases null rather than empty. A failed cast is caught
				// and printed, which leaves Purchases unset. This happens when the entry is not an
				// array or an element is not a dictionary.
				Purchases = purchasesResult.Contains("purchases")
					? GooglePlayBillingUtils.ConvertPurchaseDictionaryArray((GodotArray) purchasesResult["purchases"])
					: null;
			}
			catch (System.Exception ex)
			{
				GD.Print("PurchasesResult: ", ex.ToString());
			}
		}
		
		public Purchase[] Purchases { get; set; }
	}

	public static class GooglePlayBillingUtils
	{
		public static Purchase[] ConvertPurchaseDictionaryArray(GodotArray arrPurchases)
		{
			// A null input returns null, not an empty array. Every element must cast to a
			// dictionary, or the exception propagates and no partial array is returned.
			if (arrPurchases == null) return null;
			var purchases = new Purchase[arrPurchases.Count];
			for (var i = 0; i < arrPurchases.Count; i++)
			{
				purchases[i] = new Purchase((GodotArrayDictionary) arrPurchases[i]);
			}

			return purchases;
		}

		public static SkuDetails[] ConvertSkuDetailsDictionaryArray(GodotArray arrSkuDetails)
		{
			if (arrSkuDetails == null) return null;
			var skuDetails = new SkuDetails[arrSkuDetails.Count];
			for (var i = 0; i < arrSkuDetails.Count; i++)
			{
				skuDetails[i] = new SkuDetails((GodotArrayDictionary) arrSkuDetails[i]);
			}

			return skuDetails;
		}
	}
}
