using System;
using System.CodeDom.Compiler;

namespace Windows.Win32;

/// <summary>
/// Helpers for fixed character buffers.
/// </summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
internal static class InlineArrayIndexerExtensions
{
    /// <summary>
    /// Returns the part of the span before the first null character, or the whole span if it holds none.
    /// </summary>
    internal static ReadOnlySpan<char> SliceAtNull(this ReadOnlySpan<char> value)
    {
        int length = value.IndexOf('\0');
        return length < 0 ? value : value.Slice(0, length);
    }
}
