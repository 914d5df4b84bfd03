/*
 * Categories an address can be tagged with; Home, value 0, is the default.
 */
namespace SYNETOR.Online2 {

    public enum AddressType {
        Home,
        Work,
        Hotel
    }
}
