using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Windows.Win32;

/// <summary>
/// A fixed buffer of 32 UTF-16 characters.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal unsafe struct __char_32
{
    /// <summary>
    /// Fixes both the buffer size and every span length; changing it changes the struct's layout.
    /// </summary>
    private const int SpanLength = 32;

    internal fixed char Value[SpanLength];

    /// <summary>Gets the length of the buffer.</summary>
    internal readonly int Length => SpanLength;

    /// <summary>Gets a span over the whole buffer.</summary>
    [UnscopedRef]
    internal Span<char> AsSpan() => MemoryMarshal.CreateSpan(ref this.Value[0], SpanLength);

    /// <summary>Gets a read-only span over the whole buffer.</summary>
    [UnscopedRef]
    internal readonly ReadOnlySpan<char> AsReadOnlySpan() => MemoryMarshal.CreateReadOnlySpan(ref Unsafe.AsRef(in this.Value[0]), SpanLength);

    /// <summary>
    /// Compares the buffer with a span; a span shorter or longer than the buffer is compared with the text up to the first null character.
    /// </summary>
    internal readonly bool Equals(ReadOnlySpan<char> value)
    {
        // Any other length is compared against the text before the first null, so "abc" matches a
        // buffer holding "abc" followed by nulls.
        if (value.Length != SpanLength)
        {
            // A span of exactly 32 characters is compared against the whole buffer, including any
            // characters after a null.
            return this.AsReadOnlySpan().SliceAtNull().SequenceEqual(value);
        }

        return this.AsReadOnlySpan().SequenceEqual(value);
    }

    /// <summary>
    /// A null string throws here when AsSpan is called.
    /// </summary>
    internal readonly bool Equals(string value) => this.Equals(value.AsSpan());

    /// <summary>Copies the first <paramref name="length"/> characters into a string.</summary>
    internal readonly string ToString(int length) => this.AsReadOnlySpan().Slice(0, length).ToString();

    /// <summary>Copies the characters up to the first null character into a string.</summary>
    public override readonly string ToString() => this.AsReadOnlySpan().SliceAtNull().ToString();

    /// <summary>
    /// Input longer than 32 characters makes CopyTo throw rather than truncate.
    /// </summary>
    public static implicit operator __char_32(string value) => (__char_32)value.AsSpan();

    public static implicit operator __char_32(ReadOnlySpan<char> value)
    {
        // Skips zeroing because the copy and the Clear below write all 32 characters between them.
        Unsafe.SkipInit(out __char_32 result);
        value.CopyTo(result.AsSpan());
        int initLength = value.Length;
        // Zeroes the tail so the stored text ends in a null; a 32-character input fills the buffer
        // and has no terminator.
        result.AsSpan().Slice(initLength, SpanLength - initLength).Clear();
        return result;
    }
}
