using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.InteropServices.Marshalling;

namespace Windows.Win32.Foundation;

/// <summary>
/// Represents a read-only pointer to a string.
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
internal unsafe readonly struct PCWSTR : IEquatable<PCWSTR>
{
    /// <summary>
    /// A pointer to a read-only null-terminated string of 16-bit Unicode characters.
    /// </summary>
    internal readonly char* Value;

    /// <summary>
    /// Initializes a new instance of the <see cref="PCWSTR"/> struct.
    /// </summary>
    /// <param name="value">A pointer to a read-only null-terminated string of 16-bit Unicode characters.</param>
    internal PCWSTR(char* value) { this.Value = value; }

    /// <summary>
    /// Converts a <see cref="PCWSTR"/> to a character pointer.
    /// </summary>
    public static explicit operator char*(PCWSTR value) => value.Value;

    /// <summary>
    /// Converts an instance of a character pointer (<see cref="char"/>*) to <see cref="PCWSTR"/> .
    /// </summary>
    public static implicit operator PCWSTR(char* value) => new PCWSTR(value);

    /// <inheritdoc cref="IEquatable{T}.Equals(T)"/>
    public bool Equals(PCWSTR other) => this.Value == other.Value;

    /// <inheritdoc />
    public override bool Equals(object? obj) => obj is PCWSTR other && this.Equals(other);

    /// <inheritdoc />
    public override int GetHashCode() => unchecked((int)Value);

    /// <summary>
    /// Gets the number of characters up to the first null character (exclusive).
    /// </summary>
    internal int Length
    {
        // Walks memory until it finds a terminator, so Value must point at a null-terminated
        // string or the read runs past the buffer.
        get
        {
            // A null pointer counts as an empty string instead of being dereferenced.
            if (this.Value is null)
            {
                return 0;
            }

            for (char* p = this.Value; ; p++)
            {
                if (*p is '\0')
                {
                    // The checked cast throws if the distance exceeds int.MaxValue instead of
                    // wrapping to a negative length.
                    return checked((int)(p - this.Value));
                }
            }
        }
    }

    /// <inheritdoc />
    public override string? ToString() => this.Value is null ? null : new string(this.Value);

    /// <summary>Creates a span over the entirety of the target.</summary>
    /// <returns>A span over the characters before the null terminator, or an empty span for a null pointer.</returns>
    internal ReadOnlySpan<char> AsSpan() => this.Value is null ? default : new(this.Value, this.Length);

    /// <summary>
    /// Can be null, matching ToString for a null pointer.
    /// </summary>
    private string DebuggerDisplay => this.ToString();
}
