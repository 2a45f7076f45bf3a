/*
 * Integer-backed enums with explicit values, so each member keeps a fixed number; OfficeComponent
 * selects which application GetComponentPath looks up.
 */
namespace Zaltenor.Toys{
    public enum ActionType : int{
        Reply          = 0,
        EditAndForward = 1,
    }

    public enum DefaultMailClient : int{
        OL          = 0,
        Thunderbird = 1,
        MSStoreApp  = 2,
        Other       = 3,
    }

    public enum OfficeComponent : int{
        Word       = 0,
        Excel      = 1,
        PowerPoint = 2,
        Outlook    = 3,
    }

    public enum RecipientType : int{
        To  = 0,
        CC  = 1,
        BCC = 2,
    }
}
