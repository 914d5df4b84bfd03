/*
 * Currencies the program distinguishes; US, with value 0, is the default.
 */
namespace SYNETOR.Online2 {
    public enum CurrencyType {
        US,
        Canadian,
        Euro,
        MexicanPeso,
        UKPound,
    }
}
