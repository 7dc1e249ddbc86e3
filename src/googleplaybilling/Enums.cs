/*
 * Integer codes for billing responses, purchase states and purchase types, with explicit values
 * matching Google Play Billing's numeric codes so raw integers can be cast to them.
 */
namespace lanraro.scripts.googleplaybilling
{
    public enum BillingResponseCode
    {
        /// <summary>
        /// Negative codes cover service and feature problems; zero means success.
        /// </summary>
        ServiceTimeout = -3,
        FeatureNotSupported = -2,
        ServiceDisconnected = -1,
        Ok = 0,
        UserCanceled = 1,
        ServiceUnavailable = 2,
        BillingUnavailable = 3,
        ItemUnavailable = 4,
        DeveloperError = 5,
        Error = 6,
        ItemAlreadyOwned = 7,
        ItemNotOwned = 8
    }

    public enum PurchaseState
    {
        UnspecifiedState = 0,
        Purchased = 1,
        Pending = 2
    }

    public enum PurchaseType
    {
        InApp = 0,
        Subs = 1
    }
}
