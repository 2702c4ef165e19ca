using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Gdi
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    [Flags]
    internal enum DEVMODE_FIELD_FLAGS : uint
    {
        DM_SPECVERSION = 0x401,
        DM_ORIENTATION = 0x1,
        DM_PAPERSIZE = 0x2,
        DM_PAPERLENGTH = 0x4,
        DM_PAPERWIDTH = 0x8,
        DM_SCALE = 0x10,
        DM_POSITION = 0x20,
        DM_NUP = 0x40,
        DM_DISPLAYORIENTATION = 0x80,
        DM_COPIES = 0x100,
        DM_DEFAULTSOURCE = 0x200,
        DM_PRINTQUALITY = 0x400,
        DM_COLOR = 0x800,
        DM_DUPLEX = 0x1000,
        DM_YRESOLUTION = 0x2000,
        DM_TTOPTION = 0x4000,
        DM_COLLATE = 0x8000,
        DM_FORMNAME = 0x10000,
        DM_LOGPIXELS = 0x20000,
        DM_BITSPERPEL = 0x40000,
        DM_PELSWIDTH = 0x80000,
        DM_PELSHEIGHT = 0x100000,
        DM_DISPLAYFLAGS = 0x200000,
        DM_DISPLAYFREQUENCY = 0x400000,
        DM_ICMMETHOD = 0x800000,
        DM_ICMINTENT = 0x1000000,
        DM_MEDIATYPE = 0x2000000,
        DM_DITHERTYPE = 0x4000000,
        DM_PANNINGWIDTH = 0x8000000,
        DM_PANNINGHEIGHT = 0x10000000,
        DM_DISPLAYFIXEDOUTPUT = 0x20000000,
        DM_INTERLACED = 0x2,
        DM_UPDATE = 0x1,
        DM_COPY = 0x2,
        DM_PROMPT = 0x4,
        DM_MODIFY = 0x8,
        DM_IN_BUFFER = 0x8,
        DM_IN_PROMPT = 0x4,
        DM_OUT_BUFFER = 0x2,
        DM_OUT_DEFAULT = 0x1,
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal enum DEVMODE_TRUETYPE_OPTION : short
    {
        DMTT_BITMAP = 0x1,
        DMTT_DOWNLOAD = 0x2,
        DMTT_SUBDEV = 0x3,
        DMTT_DOWNLOAD_OUTLINE = 0x4,
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal struct DEVMODEW
    {
        internal __char_32 dmDeviceName;

        internal ushort dmSpecVersion;

        internal ushort dmDriverVersion;

        internal ushort dmSize;

        internal ushort dmDriverExtra;

        internal DEVMODE_FIELD_FLAGS dmFields;

        internal _Anonymous1_e__Union Anonymous1;

        internal short dmColor;

        internal short dmDuplex;

        internal short dmYResolution;

        internal DEVMODE_TRUETYPE_OPTION dmTTOption;

        internal short dmCollate;

        internal __char_32 dmFormName;

        internal ushort dmLogPixels;

        internal uint dmBitsPerPel;

        internal uint dmPelsWidth;

        internal uint dmPelsHeight;

        internal _Anonymous2_e__Union Anonymous2;

        internal uint dmDisplayFrequency;

        internal uint dmICMMethod;

        internal uint dmICMIntent;

        internal uint dmMediaType;

        internal uint dmDitherType;

        internal uint dmReserved1;

        internal uint dmReserved2;

        internal uint dmPanningWidth;

        internal uint dmPanningHeight;

        [StructLayout(LayoutKind.Explicit)]
        [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
        internal struct _Anonymous1_e__Union
        {
            [FieldOffset(0)]
            internal _Anonymous1_e__Struct Anonymous1;

            [FieldOffset(0)]
            internal _Anonymous2_e__Struct Anonymous2;

            [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
            internal struct _Anonymous1_e__Struct
            {
                internal short dmOrientation;

                internal short dmPaperSize;

                internal short dmPaperLength;

                internal short dmPaperWidth;

                internal short dmScale;

                internal short dmCopies;

                internal short dmDefaultSource;

                internal short dmPrintQuality;
            }

            [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
            internal struct _Anonymous2_e__Struct
            {
                internal POINTL dmPosition;

                internal uint dmDisplayOrientation;

                internal uint dmDisplayFixedOutput;
            }
        }

        [StructLayout(LayoutKind.Explicit)]
        [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
        internal struct _Anonymous2_e__Union
        {
            [FieldOffset(0)]
            internal uint dmDisplayFlags;

            [FieldOffset(0)]
            internal uint dmNup;
        }
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal enum ENUM_DISPLAY_SETTINGS_MODE : uint
    {
        ENUM_CURRENT_SETTINGS = 0xffffffff,
        ENUM_REGISTRY_SETTINGS = 0xfffffffe,
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal struct MONITORINFO
    {
        internal uint cbSize;

        internal RECT rcMonitor;

        internal RECT rcWork;

        internal uint dwFlags;
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal struct MONITORINFOEXW
    {
        internal MONITORINFO monitorInfo;

        internal __char_32 szDevice;
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal enum MONITOR_FROM_FLAGS : uint
    {
        MONITOR_DEFAULTTONEAREST = 0x2,
        MONITOR_DEFAULTTONULL = 0x0,
        MONITOR_DEFAULTTOPRIMARY = 0x1,
    }
}
