using System.Runtime.InteropServices;

/// <summary>
/// A narrow string: a 16-byte inline buffer or a heap pointer at 0, size at 16, capacity at 20.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct NativeHandle
{
}

/// <summary>
/// An owned C string: heap text pointer at 0, inline empty text at 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct StatusCode
{
}

/// <summary>
/// Code page at 0, class table at 4, delete mode at 8, locale name buffer at 12.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _Ctypevec
{
}

internal struct StreamState
{
}

internal struct Streams
{
}

internal struct StateMask
{
}

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct _Lockit
    {
    }

    /// <summary>
    /// Message pointer at 4, ownership flag at 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct exception
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct logic_error
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct domain_error
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct invalid_argument
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct length_error
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct out_of_range
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct runtime_error
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct overflow_error
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct underflow_error
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct range_error
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 20)]
    internal struct system_error
    {
    }

    internal struct ios_base
    {
        [StructLayout(LayoutKind.Sequential, Size = 20)]
        internal struct failure
        {
        }
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct exception_ptr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct _Container_base12
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct _Iterator_base12
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct _Timevec
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct error_category
    {
    }

    /// <summary>
    /// Value at 0, category pointer at 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct error_code
    {
    }

    /// <summary>
    /// Value at 0, category pointer at 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct error_condition
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct locale
    {
    }

    /// <summary>
    /// The ctype facet for chars of type T. It holds a _Ctypevec at offset 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct ctype<T>
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct codecvt_base
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct dp
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct dq
    {
    }

    /// <summary>
    /// A stream position: long at 0, long at 8, int at 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct fpos
    {
    }

    /// <summary>
    /// A string value: size at 16, capacity at 20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct ep
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct et
    {
    }

    internal struct dm
    {
    }

    internal struct eo
    {
    }

    internal struct eq
    {
    }

    internal struct dw
    {
    }

    internal struct dx
    {
    }

    internal struct ee
    {
    }

    internal struct eh
    {
    }

    internal struct ei
    {
    }

    internal struct ek
    {
    }

    internal struct el
    {
    }

    internal struct basic_streambuf<T>
    {
    }
}
