/*
 * Shared enumerations. ListItemName drives the result list and its registry lookups. The other
 * enums give integer values to display states, switches and screen scaling.
 */
namespace SyraTro.Base
{
    /// <summary>
    /// Result Display type
    /// </summary>
    public enum EnumDisplay
    {
        Enum_Check = 0,
        Enum_NotCHeck = 1,
        Enum_Hidden = 2,
    }
    /// <summary>
    /// Enable Disable
    /// </summary>
    public enum EnumEnableDisable
    {
        Enum_Disable = 0,
        Enum_Enable = 1
    }
    /// <summary>
    /// True False
    /// </summary>
    public enum EnumTrueFalse
    {
        Enum_False = 0,
        Enum_True = 1
    }
    /// <summary>
    /// Each name is also a registry value name and, after "ListItemName_", a resource key.
    /// InitItemList walks 0 to IDE, so the values must stay consecutive.
    /// </summary>
    public enum ListItemName
    {
        Model=0,
        PartNumber=1,
        SerialNumber=2,
        OSVersion=3,
        BIOSVersion=4,
        CPU=5,
        PhysicalMemory = 6,
        HDDCapacity=7,
        HDDFreeCapacity = 8,
        Graphical = 9,
        Resolution = 10,
        ColorQuality = 11,
        Audio = 12,
        NetworkAdapter =13,
        Modem = 14,
        IE = 15,
        IDE = 16
    }
    public enum SystemDPI
    {
        /// <summary>
        /// Each value is pixels per inch at that scale: 120 / 96 gives 1.25, the 125% setting.
        /// </summary>
        DPI100 = 96,
        DPI125 = 120,
        DPI150 = 144,
        DPI200 = 192,
        DPI225 = 216,
    }
}
