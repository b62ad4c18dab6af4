/*
 * Names data exchange requests, plus a TransactionComplete marker, as implicitly numbered values.
 */
namespace Torrino.Shared.Discover
{
    public enum DataTransationMode
    {
        GetProperties,
        GetZones,
        GetSnapShot,
        GetSearch,
        GetBrand,
        TransactionComplete,
        GetSearchStyles
    }
}
