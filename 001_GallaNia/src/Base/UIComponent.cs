/*
 * Enumerations for the GallaNia.Base namespace: ListItemName lists Model through IDE, valued 0 to
 * 16, and each of the other three assigns 0 to its first member and 1 to its second.
 */
namespace GallaNia.Base
{
    public enum ListItemName
    {
        Model,
        PartNumber,
        SerialNumber,
        OSVersion,
        BIOSVersion,
        CPU,
        PhysicalMemory,
        HDDCapacity,
        HDDFreeCapacity,
        Graphical,
        Resolution,
        ColorQuality,
        Audio,
        NetworkAdapter,
        Modem,
        IE,
        IDE
    }

    public enum EnumEnableDisable
    {
        Enum_Disable,
        Enum_Enable
    }

    public enum EnumDisplay
    {
        Enum_Check,         //Display Check box but unchecked
        Enum_NotCHeck,      //Display Check box and checked
        Enum_Hidden
    }

    public enum EnumTrueFalse
    {
        Enum_False,
        Enum_True
    }
}
