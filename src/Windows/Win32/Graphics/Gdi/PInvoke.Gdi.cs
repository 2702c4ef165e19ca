using System;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace Windows.Win32.Graphics.Gdi;

[DebuggerDisplay("{Value}")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
internal readonly unsafe struct HMONITOR : IEquatable<HMONITOR>
{
    internal readonly void* Value;

    internal HMONITOR(void* value) => this.Value = value;

    internal HMONITOR(nint value) : this((void*)value)
    {
    }

    internal static HMONITOR Null => default;

    internal bool IsNull => Value == default;

    public static implicit operator void*(HMONITOR value) => value.Value;

    public static explicit operator HMONITOR(void* value) => new HMONITOR(value);

    public static bool operator ==(HMONITOR left, HMONITOR right) => left.Value == right.Value;

    public static bool operator !=(HMONITOR left, HMONITOR right) => !(left == right);

    public bool Equals(HMONITOR other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is HMONITOR other && Equals(other);

    public override int GetHashCode() => unchecked((int)this.Value);

    public override string ToString() => $"0x{(nuint)this.Value:x}";

    public static implicit operator nint(HMONITOR value) => (nint)value.Value;

    public static explicit operator HMONITOR(nint value) => new HMONITOR((void*)value);

    public static explicit operator HMONITOR(nuint value) => new HMONITOR((void*)value);
}
