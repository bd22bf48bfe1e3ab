internal partial class Module1
{
    internal static double bnn;
    internal static double bnl;
    internal static double ciy;
    internal static double ciw;
    internal static int bfs;
    internal static int bfq;
    internal static int bfo;
    internal static int cke;
    internal static int ckc;
    internal static int cka;
    internal static int cjy;

    /// <summary>
    /// The invalid stream offset that the default buffers report from every seek.
    /// </summary>
    internal static long _BADOFF = -1L;

    /// <summary>
    /// Runs the module's initialisers in the order the module's start ran them.
    /// </summary>
    static Module1()
    {
        ResetBnnToInfinity();
        CopyBnnToBnl();
        ResetFlagS();
        ResetFlagQ();
        ResetFlagO();
        ResetCke();
        SetCkc();
        ResetCka();
        SetCjy();
        ResetCiyToInfinity();
        CopyCiyToCiw();
    }

    /// <summary>
    /// Self takes on other's container, the word at offset 0.
    /// </summary>
    internal static unsafe void AssignIteratorBase(std._Iterator_base12* self, std._Iterator_base12* other)
    {
        *(int*)self = *(int*)other;
    }

    /// <summary>
    /// Returns the string to its inline buffer. When built and the capacity at 20 is 16 or more, the
    /// first newSize chars move from the heap buffer into the inline area and the buffer is released.
    /// </summary>
    internal static unsafe void TidyString(NativeHandle* self, bool built, uint newSize)
    {
        if (built && 16u <= (uint)(*(int*)((nint)self + 20)))
        {
            sbyte* buffer = (sbyte*)*(int*)self;
            CopyMemoryBytes((sbyte*)self, buffer, newSize);
            @delete(buffer);
        }
        *(int*)((nint)self + 20) = 15;
        *(int*)((nint)self + 16) = (int)newSize;
        *(sbyte*)((nint)self + (nint)newSize) = 0;
    }

    /// <summary>
    /// Assigns count chars. Text inside the string itself is moved to its start; otherwise a
    /// capacity below count is replaced by a heap buffer of (count | 15) + 1 bytes.
    /// </summary>
    internal static unsafe NativeHandle* AssignString(NativeHandle* self, sbyte* text, uint count)
    {
        uint capacity = (uint)(*(int*)((nint)self + 20));
        if (!IsInside(self, text) && capacity < count)
        {
            sbyte* buffer = Allocate((count | 15u) + 1u, null);
            if (16u <= capacity)
            {
                @delete((void*)*(int*)self);
            }
            *(int*)self = (int)buffer;
            capacity = count | 15u;
            *(int*)((nint)self + 20) = (int)capacity;
        }
        sbyte* data = 16u <= capacity ? (sbyte*)*(int*)self : (sbyte*)self;
        CopyMemoryBytes(data, text, count);
        *(int*)((nint)self + 16) = (int)count;
        *(sbyte*)((nint)data + (nint)count) = 0;
        return self;
    }

    /// <summary>
    /// A text other than the held buffer replaces it with a malloc'd copy, terminator included. A
    /// null text leaves the inline empty text.
    /// </summary>
    internal static unsafe void AssignText(StatusCode* self, sbyte* text)
    {
        if ((nint)(*(int*)self) != (nint)text)
        {
            ReleaseBuffer(self);
            if (text != null)
            {
                uint size = CStringLength(text) + 1u;
                void* buffer = malloc(size);
                strcpy_s((sbyte*)buffer, size, text);
                *(int*)self = (int)buffer;
            }
        }
    }
}
