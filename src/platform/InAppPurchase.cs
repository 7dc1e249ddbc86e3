/*
 * One purchase: its id, the levels and other purchases it unlocks, an optional ad-removal flag and
 * an icon.
 */
namespace lanraro.scripts.platform
{
    public struct InAppPurchase
    {
        public string PurchaseId { get; set; }
        public int?[] LevelsToUnlock { get; set; }
        public string[] OtherPurchasesToUnlock { get; set; }
        public bool? AdsToRemove { get; set; }
        public string IconPath { get; set; }
    }
}
