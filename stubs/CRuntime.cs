// Stand-in for the C runtime and C++ standard library that the 32-bit build linked: the heap,
// string copy, rand, the C locale's ctype tables, locks, the exit list and a few destructors.
// The heap lies below 2^31, and below the 32-bit area that Mono keeps for its code, so that
// Module1's 4-byte pointer fields hold its addresses on 64-bit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
    private const int ArenaSize = 64 << 20;
    private static readonly nint ArenaHint = 0x10000000;
    private static readonly object ArenaLock = new object();
    private static readonly List<nint> FreeBlocks = new List<nint>();
    private static bool arenaTried;
    private static nint arenaTop;
    private static nint arenaEnd;
    private static readonly Random Generator = new Random();
    private static readonly object[] Locks = Enumerable.Range(0, 8).Select(kind => new object()).ToArray();
    private static readonly List<IntPtr> ExitFunctions = new List<IntPtr>();

    [DllImport("libc")]
    private static extern nint mmap(nint address, nuint length, int protection, int flags, int descriptor, nint offset);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void* memmove(void* destination, void* source, nuint count);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
    internal static extern double ldexp(double x, int exponent);

    /// <summary>
    /// Each block carries its rounded size in the 8 bytes before it. Freed blocks are reused first
    /// fit; null comes back when the arena is full or could not be reserved.
    /// </summary>
    internal static unsafe void* malloc(uint size)
    {
        nint rounded = ((nint)size + 7) & ~(nint)7;
        lock (ArenaLock)
        {
            for (int i = 0; i < FreeBlocks.Count; i++)
            {
                if ((nint)(*(uint*)(FreeBlocks[i] - 8)) >= rounded)
                {
                    nint block = FreeBlocks[i];
                    FreeBlocks.RemoveAt(i);
                    return (void*)block;
                }
            }
            if (!arenaTried)
            {
                arenaTried = true;
                // PROT_READ | PROT_WRITE; MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE.
                if (mmap(ArenaHint, ArenaSize, 3, 0x02 | 0x20 | 0x100000, -1, 0) == ArenaHint)
                {
                    arenaTop = ArenaHint;
                    arenaEnd = ArenaHint + ArenaSize;
                }
            }
            if (arenaEnd - arenaTop < rounded + 8)
            {
                return null;
            }
            *(uint*)arenaTop = (uint)rounded;
            arenaTop += rounded + 8;
            return (void*)(arenaTop - rounded);
        }
    }

    internal static unsafe void free(void* pointer)
    {
        if (pointer != null)
        {
            lock (ArenaLock)
            {
                FreeBlocks.Add((nint)pointer);
            }
        }
    }

    internal static unsafe void* @new(uint size)
    {
        return malloc(size);
    }

    internal static unsafe void @delete(void* pointer)
    {
        free(pointer);
    }

    internal static unsafe void DeleteArray(void* pointer)
    {
        free(pointer);
    }

    internal static void ThrowBadAlloc()
    {
        throw new OutOfMemoryException();
    }

    /// <summary>
    /// 0 when source fits with its terminator; 34 (ERANGE) with an empty destination when it does
    /// not; 22 (EINVAL) for null pointers or a zero size.
    /// </summary>
    internal static unsafe int strcpy_s(sbyte* destination, uint size, sbyte* source)
    {
        if (destination == null || source == null || size == 0u)
        {
            return 22;
        }
        uint length = CStringLength(source);
        if (length >= size)
        {
            *destination = 0;
            return 34;
        }
        CopyMemoryBytes(destination, source, length + 1u);
        return 0;
    }

    internal static int rand()
    {
        lock (Generator)
        {
            return Generator.Next(32768);
        }
    }

    internal static unsafe int _Tolower(int ch, _Ctypevec* ctype)
    {
        return ch >= 'A' && ch <= 'Z' ? ch + 32 : ch;
    }

    internal static unsafe int _Toupper(int ch, _Ctypevec* ctype)
    {
        return ch >= 'a' && ch <= 'z' ? ch - 32 : ch;
    }

    internal static unsafe char _Towlower(char ch, _Ctypevec* ctype)
    {
        return char.ToLowerInvariant(ch);
    }

    internal static unsafe char _Towupper(char ch, _Ctypevec* ctype)
    {
        return char.ToUpperInvariant(ch);
    }

    /// <summary>
    /// 0x1 upper, 0x2 lower, 0x4 digit, 0x8 space, 0x10 punctuation or symbol, 0x20 control,
    /// 0x40 blank, 0x80 hex digit, 0x100 letter.
    /// </summary>
    internal static unsafe short _Getwctype(char ch, _Ctypevec* ctype)
    {
        int bits = (char.IsUpper(ch) ? 0x1 : 0) | (char.IsLower(ch) ? 0x2 : 0) | (char.IsDigit(ch) ? 0x4 : 0)
            | (char.IsWhiteSpace(ch) ? 0x8 : 0) | (char.IsPunctuation(ch) || char.IsSymbol(ch) ? 0x10 : 0)
            | (char.IsControl(ch) ? 0x20 : 0) | (ch == ' ' || ch == '\t' ? 0x40 : 0)
            | (Uri.IsHexDigit(ch) ? 0x80 : 0) | (char.IsLetter(ch) ? 0x100 : 0);
        return (short)bits;
    }

    internal static unsafe char* _Getwctypes(char* first, char* last, short* destination, _Ctypevec* ctype)
    {
        for (; first != last; first++, destination++)
        {
            *destination = _Getwctype(*first, ctype);
        }
        return last;
    }

    internal static unsafe void InitLockit(std._Lockit* lockit, int kind)
    {
        *(int*)lockit = kind;
        Monitor.Enter(Locks[kind]);
    }

    internal static unsafe void DestroyLockit(std._Lockit* lockit)
    {
        Monitor.Exit(Locks[*(int*)lockit]);
    }

    /// <summary>
    /// The functions run when the process ends, last registered first.
    /// </summary>
    internal static unsafe int _atexit_m_appdomain(delegate*<void> function)
    {
        lock (ExitFunctions)
        {
            if (ExitFunctions.Count == 0)
            {
                AppDomain.CurrentDomain.ProcessExit += RunExitFunctions;
            }
            ExitFunctions.Add((IntPtr)function);
        }
        return 0;
    }

    private static unsafe void RunExitFunctions(object sender, EventArgs e)
    {
        for (int i = ExitFunctions.Count - 1; i >= 0; i--)
        {
            ((delegate*<void>)ExitFunctions[i])();
        }
    }

    internal static unsafe void __ExceptionPtrCopy(void* destination, void* source)
    {
        *(long*)destination = *(long*)source;
    }

    internal static unsafe void Destroy(std.locale* self)
    {
        *(int*)self = 0;
    }
}
