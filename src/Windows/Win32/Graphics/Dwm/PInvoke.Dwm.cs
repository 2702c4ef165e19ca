using System.CodeDom.Compiler;

namespace Windows.Win32.Graphics.Dwm;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
internal enum DWMWINDOWATTRIBUTE
{
    DWMWA_EXTENDED_FRAME_BOUNDS = 9,
}
