/*
 * Declares the user32 call that lists a display's video modes, and the managed layout of the
 * structure it fills with resolution, colour depth and refresh rate. A caller fills a DEVMODE,
 * passes it by reference, and reads the fields back after a true return.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;

namespace SyraTro
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// The helper program that gathers the diagnostic values; it sits beside this executable.
        /// </summary>
        public const string EXENAME = "PCDiagInfo.exe";

        /// <summary>
        /// No CharSet is given, so strings marshal as ANSI and the A form of the function is bound.
        /// Before the call, dmSize must hold Marshal.SizeOf of DEVMODE, and an iModeNum of -1 asks
        /// for the current mode instead of a numbered one.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        /// <summary>
        /// Field order and sizes must match the native structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DEVMODE
        {
            /// <summary>
            /// Both names are fixed 32-character buffers held inline in the structure, so a
            /// different size would shift every later field.
            /// </summary>
            private const int CCHDEVICENAME = 0x20;
            private const int CCHFORMNAME = 0x20;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public String dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            /// <summary>
            /// ScreenOrientation is an int-based enum, so it takes the same four bytes as the
            /// native field.
            /// </summary>
            public ScreenOrientation dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public String dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }
    }
}
