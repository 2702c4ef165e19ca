using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dwm;

namespace Windows.Win32
{
    /// <summary>
    /// Provides access to the entrypoints of native methods.
    /// </summary>
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal static partial class PInvoke
    {
    }
}
