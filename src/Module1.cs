/*
 * Helpers that act on native objects through raw pointers and fixed byte offsets: C-style byte and
 * wide-character string routines, message ownership for exception objects, error-code comparisons,
 * locale case conversion, placeholder stream-buffer operations, string and allocator support, and
 * small numeric functions over static doubles. The exception helpers keep one rule between them:
 * the byte at offset 8 is set only when the pointer at offset 4 came from CopyExceptionMessage's
 * malloc, and ClearExceptionMessage and AssignException free that pointer only then. The string
 * helpers read size at offset 16 and capacity at offset 20. Mutable state lives in static fields
 * such as bnn, bnl, ciy and ciw.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Initializes the lock object the caller supplies and hands back the same pointer;
    /// ReleaseLockit later runs DestroyLockit on that same object.
    /// </summary>
    internal static unsafe std._Lockit* AcquireLockit(std._Lockit* lockit, int kind)
    {
        InitLockit(lockit, kind);
        return lockit;
    }

    internal static unsafe void ReleaseLockit(std._Lockit* lockit)
    {
        DestroyLockit(lockit);
    }

    /// <summary>
    /// Sets bnn to positive infinity; CopyBnnToBnl copies whatever bnn holds when it runs, so
    /// calling it right after this leaves bnl infinite too.
    /// </summary>
    internal static void ResetBnnToInfinity()
    {
        bnn = double.PositiveInfinity;
    }

    internal static void CopyBnnToBnl()
    {
        bnl = bnn;
    }

    /// <summary>
    /// Both registration entry points forward to _atexit_m_appdomain and return its result
    /// unchanged.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int _atexit_m(delegate*<void> function)
    {
        return _atexit_m_appdomain(function);
    }

    [SecurityCritical]
    internal static unsafe int atexit(delegate*<void> function)
    {
        return _atexit_m_appdomain(function);
    }

    /// <summary>
    /// Copies other's message into self. If other owns its text, self gets a fresh private copy;
    /// otherwise self shares other's pointer and stays unflagged, so self never frees it.
    /// </summary>
    internal static unsafe std.exception* AssignException(std.exception* self, std.exception* other)
    {
        // Guards self-assignment: without it, self would free its own text and then try to copy
        // from that freed buffer.
        if ((nint)self != (nint)other)
        {
            // Frees the old text only if self owns it, then clears pointer and flag so self is
            // empty before taking on other's message.
            if (*(byte*)((nint)self + 8) != 0)
            {
                free((void*)*(int*)((nint)self + 4));
            }
            *(int*)((nint)self + 4) = 0;
            *(sbyte*)((nint)self + 8) = 0;
            if (*(byte*)((nint)other + 8) != 0)
            {
                CopyExceptionMessage(self, (sbyte*)*(int*)((nint)other + 4));
            }
            else
            {
                *(int*)((nint)self + 4) = *(int*)((nint)other + 4);
            }
        }
        return self;
    }

    internal static unsafe void CopyExceptionMessage(std.exception* self, sbyte* message)
    {
        if (message != null)
        {
            sbyte* end = message;
            if (*message != 0)
            {
                do
                {
                    end = (sbyte*)((nint)end + 1);
                }
                while (*end != 0);
            }
            // Length includes the terminator. For "abc", end stops at the zero byte three places
            // on, so length is 3 + 1 = 4.
            uint length = (uint)(int)((nint)end - (nint)message + 1);
            void* buffer = malloc(length);
            *(int*)((nint)self + 4) = (int)buffer;
            // If malloc fails, the pointer at offset 4 is stored as null and the ownership flag is
            // left unset, so the object has no message.
            if (buffer != null)
            {
                strcpy_s((sbyte*)buffer, length, message);
                *(sbyte*)((nint)self + 8) = 1;
            }
        }
    }

    /// <summary>
    /// Releases the message only when the flag at offset 8 marks it as owned, then resets both
    /// fields, so a second call frees nothing.
    /// </summary>
    internal static unsafe void ClearExceptionMessage(std.exception* self)
    {
        if (*(byte*)((nint)self + 8) != 0)
        {
            free((void*)*(int*)((nint)self + 4));
        }
        *(int*)((nint)self + 4) = 0;
        *(sbyte*)((nint)self + 8) = 0;
    }

    /// <summary>
    /// Forwards to __ExceptionPtrCopy and returns self for chaining.
    /// </summary>
    [SpecialName]
    internal static unsafe std.exception_ptr* AssignExceptionPtr(std.exception_ptr* self, std.exception_ptr* other)
    {
        __ExceptionPtrCopy(self, other);
        return self;
    }

    /// <summary>
    /// Builds nothing and ignores size; the object is meant to live at the address the caller
    /// already holds.
    /// </summary>
    internal static unsafe void* PlacementNew(uint size, void* where)
    {
        return where;
    }

    /// <summary>
    /// Does nothing; Construct's finally blocks call it with the pointer passed in.
    /// </summary>
    internal static unsafe void @delete(void* pointer, void* place)
    {
    }

    [return: MarshalAs(UnmanagedType.U2)]
    internal static unsafe char ReadWideChar(ushort* meta)
    {
        return (char)(*meta);
    }

    internal static unsafe ushort GetWideCharValue(char* ch)
    {
        return *(ushort*)ch;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool WideCharEquals(ushort* left, ushort* right)
    {
        return *left == *right;
    }

    /// <summary>
    /// Returns 0xffff, the same value the wide stream-buffer stubs below return from Overflow,
    /// PushBackFail and Underflow.
    /// </summary>
    internal static ushort GetWideCharEof()
    {
        return 0xffff;
    }

    internal static unsafe ushort ReadWideCharMeta(ushort* meta)
    {
        return *meta;
    }

    internal static unsafe ushort ReadWideCharValue(ushort* ch)
    {
        return *ch;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool WideCharEqualsChecked(ushort* left, ushort* right)
    {
        return *left == *right;
    }

    internal static ushort GetWideCharNoChar()
    {
        return 0xffff;
    }

    /// <summary>
    /// Counts the bytes before the terminating zero: "abc" gives 3 and an empty string gives 0
    /// without entering the loop.
    /// </summary>
    internal static unsafe uint CStringLength(sbyte* first)
    {
        sbyte* end;
        uint length;
        if (*first == 0)
        {
            length = 0u;
        }
        else
        {
            end = first;
            do
            {
                end = (sbyte*)((nint)end + 1);
            }
            while (*end != 0);
            length = (uint)(int)((nint)end - (nint)first);
        }
        return length;
    }

    /// <summary>
    /// A zero count returns destination without calling memmove. Otherwise memmove copies count
    /// bytes even when the ranges overlap, and its return value is passed back.
    /// </summary>
    internal static unsafe sbyte* CopyMemoryBytes(sbyte* destination, sbyte* source, uint count)
    {
        sbyte* result;
        if (count == 0u)
        {
            result = destination;
        }
        else
        {
            result = (sbyte*)memmove(destination, source, count);
        }
        return result;
    }

    internal static unsafe void AssignByte(sbyte* left, sbyte* right)
    {
        *left = *right;
    }

    /// <summary>
    /// Keeps only the low byte of the int: 0x141 becomes 0x41, and -1 stays -1.
    /// </summary>
    internal static unsafe sbyte ReadByteMeta(int* meta)
    {
        return (sbyte)(*meta);
    }

    /// <summary>
    /// The cast through byte keeps bytes at 128 and above positive: an sbyte of -1 comes back as
    /// 255, not -1.
    /// </summary>
    internal static unsafe int GetByteValue(sbyte* ch)
    {
        return (byte)(*ch);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IntPointerEquals(int* left, int* right)
    {
        return *left == *right;
    }

    /// <summary>
    /// Returns -1, the value the StateMask stream stubs return for their failure cases.
    /// </summary>
    internal static int GetEofInt()
    {
        return -1;
    }

    internal static void NoOpVoid()
    {
    }

    /// <summary>
    /// Clears only the first word of self; other's state is never read.
    /// </summary>
    [SpecialName]
    internal static unsafe std._Container_base12* ResetContainerBase(std._Container_base12* self, std._Container_base12* other)
    {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// Both words are zeroed first so AssignIteratorBase starts from a detached iterator before taking on other's
    /// state.
    /// </summary>
    [SpecialName]
    internal static unsafe std._Iterator_base12* CopyIteratorBase(std._Iterator_base12* self, std._Iterator_base12* other)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        AssignIteratorBase(self, other);
        return self;
    }

    /// <summary>
    /// Does nothing; CopyIteratorBase sets up the iterator, but this releases nothing.
    /// </summary>
    internal static unsafe void DestroyIteratorBase(std._Iterator_base12* self)
    {
    }

    internal static void NoOpVoidAlt()
    {
    }

    /// <summary>
    /// Leaves self untouched and ignores other.
    /// </summary>
    [SpecialName]
    internal static unsafe std.dm* AssignDm(std.dm* self, std.dm* other)
    {
        return self;
    }

    /// <summary>
    /// Writes value through an int view of the counter, so the bit pattern is stored unchanged.
    /// </summary>
    internal static unsafe void StoreCounter(uint* counter, uint value)
    {
        *((int*)counter) = (int)value;
    }

    /// <summary>
    /// Casting to std.exception* reaches the message fields at offsets 4 and 8, and the other
    /// exception Destroy methods in this file do the same, so each frees its text only if it owns
    /// it.
    /// </summary>
    internal static unsafe void DestroyLogicError(std.logic_error* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    internal static unsafe void DestroyDomainError(std.domain_error* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    internal static unsafe void DestroyInvalidArgument(std.invalid_argument* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    internal static unsafe void DestroyLengthError(std.length_error* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    internal static unsafe void DestroyOutOfRange(std.out_of_range* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    internal static unsafe void DestroyRuntimeError(std.runtime_error* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    internal static unsafe void DestroyOverflowError(std.overflow_error* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    internal static unsafe void DestroyUnderflowError(std.underflow_error* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    internal static unsafe void DestroyRangeError(std.range_error* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    /// <summary>
    /// Moves the first word from other to self and zeroes it in other, so only self holds it
    /// afterward. When self and other are the same object, the word ends up zero.
    /// </summary>
    [SpecialName]
    internal static unsafe std._Timevec* MoveTimevec(std._Timevec* self, std._Timevec* other)
    {
        *(int*)self = *(int*)other;
        *(int*)other = 0;
        return self;
    }

    /// <summary>
    /// Performs the same move as MoveTimevec.
    /// </summary>
    internal static unsafe std._Timevec* MoveTimevecAssign(std._Timevec* self, std._Timevec* other)
    {
        *(int*)self = *(int*)other;
        *(int*)other = 0;
        return self;
    }

    /// <summary>
    /// Each codecvt_base, dp and dq query below returns a fixed value and never reads self.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AlwaysFalse(std.codecvt_base* self)
    {
        return false;
    }

    internal static unsafe int ReturnOne(std.codecvt_base* self)
    {
        return 1;
    }

    internal static unsafe int ReturnOneAlt(std.codecvt_base* self)
    {
        return 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AlwaysFalseDp(std.dp* self)
    {
        return false;
    }

    /// <summary>
    /// Always 5, whatever self holds.
    /// </summary>
    internal static unsafe int ReturnFive(std.dp* self)
    {
        return 5;
    }

    internal static unsafe int ReturnZero(std.dp* self)
    {
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AlwaysFalse(std.dq* self)
    {
        return false;
    }

    internal static unsafe int ReturnFive(std.dq* self)
    {
        return 5;
    }

    internal static unsafe int ReturnZero(std.dq* self)
    {
        return 0;
    }

    /// <summary>
    /// The sign at offset 16 selects how the table at offset 12 is released: positive uses free,
    /// negative uses DeleteArray, and zero releases nothing. The buffer at offset 20 is freed in every
    /// case.
    /// </summary>
    internal static unsafe void DestroyCtypeVec(std.ctype<sbyte>* self)
    {
        int deleteMode = *(int*)((nint)self + 16);
        if (0 < deleteMode)
        {
            free((void*)*(int*)((nint)self + 12));
        }
        else if (deleteMode < 0)
        {
            DeleteArray((void*)*(int*)((nint)self + 12));
        }
        free((void*)*(int*)((nint)self + 20));
    }

    /// <summary>
    /// The table at offset 8 drives _Tolower. The byte cast first turns a negative sbyte into 128
    /// to 255, so -1 is looked up as 255.
    /// </summary>
    internal static unsafe sbyte ToLowerByte(std.ctype<sbyte>* self, sbyte ch)
    {
        return (sbyte)_Tolower((byte)ch, (_Ctypevec*)((nint)self + 8));
    }

    /// <summary>
    /// Lowercases [first, last) in place and returns last. An empty range returns first without
    /// touching the table.
    /// </summary>
    internal static unsafe sbyte* ToLowerBytes(std.ctype<sbyte>* self, sbyte* first, sbyte* last)
    {
        // The loop stops only when first equals last exactly, so last must lie at or after first.
        if ((nint)first != (nint)last)
        {
            _Ctypevec* ctype = (_Ctypevec*)((nint)self + 8);
            do
            {
                *first = (sbyte)_Tolower((byte)(*first), ctype);
                first = (sbyte*)((nint)first + 1);
            }
            while ((nint)first != (nint)last);
        }
        return first;
    }

    internal static unsafe sbyte ToUpperByte(std.ctype<sbyte>* self, sbyte ch)
    {
        return (sbyte)_Toupper((byte)ch, (_Ctypevec*)((nint)self + 8));
    }

    /// <summary>
    /// Same in-place walk as ToLowerBytes, but each byte goes through _Toupper.
    /// </summary>
    internal static unsafe sbyte* ToUpperBytes(std.ctype<sbyte>* self, sbyte* first, sbyte* last)
    {
        if ((nint)first != (nint)last)
        {
            _Ctypevec* ctype = (_Ctypevec*)((nint)self + 8);
            do
            {
                *first = (sbyte)_Toupper((byte)(*first), ctype);
                first = (sbyte*)((nint)first + 1);
            }
            while ((nint)first != (nint)last);
        }
        return first;
    }

    internal static unsafe sbyte IdentityByte(std.ctype<sbyte>* self, sbyte value)
    {
        return value;
    }

    /// <summary>
    /// Returns ch unchanged; fallback is never used.
    /// </summary>
    internal static unsafe sbyte IdentityByteSecond(std.ctype<sbyte>* self, sbyte ch, sbyte fallback)
    {
        return ch;
    }

    /// <summary>
    /// Returns true when the type bits from _Getwctype share any bit with mask. For example, type
    /// bits 0x04 against mask 0x0C give true, and 0x01 against 0x0C give false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsWideCharType(std.ctype<char>* self, short mask, [MarshalAs(UnmanagedType.U2)] char ch)
    {
        return (_Getwctype(ch, (_Ctypevec*)((nint)self + 8)) & mask) != 0;
    }

    /// <summary>
    /// Classifies every character in [first, last) into destination through _Getwctypes and returns
    /// its result.
    /// </summary>
    internal static unsafe char* GetWideCharTypes(std.ctype<char>* self, char* first, char* last, short* destination)
    {
        return _Getwctypes(first, last, destination, (_Ctypevec*)((nint)self + 8));
    }

    [return: MarshalAs(UnmanagedType.U2)]
    internal static unsafe char ToLowerWideChar(std.ctype<char>* self, [MarshalAs(UnmanagedType.U2)] char ch)
    {
        return _Towlower(ch, (_Ctypevec*)((nint)self + 8));
    }

    /// <summary>
    /// Lowercases UTF-16 units in place, two bytes per step, and returns last. An empty range is
    /// returned untouched.
    /// </summary>
    internal static unsafe char* ToLowerWideChars(std.ctype<char>* self, char* first, char* last)
    {
        if ((nint)first != (nint)last)
        {
            _Ctypevec* ctype = (_Ctypevec*)((nint)self + 8);
            do
            {
                *first = _Towlower((char)(*(ushort*)first), ctype);
                // Advancing by 2 bytes steps one UTF-16 unit, so the distance from first to last
                // has to be a whole number of units to land on last.
                first = (char*)((nint)first + 2);
            }
            while ((nint)first != (nint)last);
        }
        return first;
    }

    [return: MarshalAs(UnmanagedType.U2)]
    internal static unsafe char ToUpperWideChar(std.ctype<char>* self, [MarshalAs(UnmanagedType.U2)] char ch)
    {
        return _Towupper(ch, (_Ctypevec*)((nint)self + 8));
    }

    internal static unsafe char* ToUpperWideChars(std.ctype<char>* self, char* first, char* last)
    {
        if ((nint)first != (nint)last)
        {
            _Ctypevec* ctype = (_Ctypevec*)((nint)self + 8);
            do
            {
                *first = _Towupper((char)(*(ushort*)first), ctype);
                first = (char*)((nint)first + 2);
            }
            while ((nint)first != (nint)last);
        }
        return first;
    }

    /// <summary>
    /// The ushort overloads cast each value to char and reuse the same table helpers as the char
    /// overloads above.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsWideCharType(std.ctype<ushort>* self, short mask, ushort ch)
    {
        return (_Getwctype((char)ch, (_Ctypevec*)((nint)self + 8)) & mask) != 0;
    }

    internal static unsafe ushort* GetWideCharTypes(std.ctype<ushort>* self, ushort* first, ushort* last, short* destination)
    {
        return (ushort*)_Getwctypes((char*)first, (char*)last, destination, (_Ctypevec*)((nint)self + 8));
    }

    internal static unsafe ushort ToLowerWideChar(std.ctype<ushort>* self, ushort ch)
    {
        return _Towlower((char)ch, (_Ctypevec*)((nint)self + 8));
    }

    /// <summary>
    /// Writes through a char view of each ushort slot, so the stored bits match the char version's.
    /// </summary>
    internal static unsafe ushort* ToLowerWideChars(std.ctype<ushort>* self, ushort* first, ushort* last)
    {
        if ((nint)first != (nint)last)
        {
            _Ctypevec* ctype = (_Ctypevec*)((nint)self + 8);
            do
            {
                *(char*)first = _Towlower((char)(*first), ctype);
                first = (ushort*)((nint)first + 2);
            }
            while ((nint)first != (nint)last);
        }
        return first;
    }

    internal static unsafe ushort ToUpperWideChar(std.ctype<ushort>* self, ushort ch)
    {
        return _Towupper((char)ch, (_Ctypevec*)((nint)self + 8));
    }

    internal static unsafe ushort* ToUpperWideChars(std.ctype<ushort>* self, ushort* first, ushort* last)
    {
        if ((nint)first != (nint)last)
        {
            _Ctypevec* ctype = (_Ctypevec*)((nint)self + 8);
            do
            {
                *(char*)first = _Towupper((char)(*first), ctype);
                first = (ushort*)((nint)first + 2);
            }
            while ((nint)first != (nint)last);
        }
        return first;
    }

    /// <summary>
    /// Two categories are equal only when they are the same object; their contents are never
    /// compared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CategoryEquals(std.error_category* self, std.error_category* other)
    {
        return (nint)self == (nint)other;
    }

    /// <summary>
    /// An error_code holds its value at offset 0 and its category pointer at offset 4; the
    /// condition accessors below use the same layout.
    /// </summary>
    internal static unsafe int GetErrorCodeValue(std.error_code* self)
    {
        return *(int*)self;
    }

    internal static unsafe std.error_category* GetErrorCodeCategory(std.error_code* self)
    {
        return (std.error_category*)*(int*)((nint)self + 4);
    }

    internal static unsafe std.error_condition* SetErrorCondition(std.error_condition* self, int value, std.error_category* category)
    {
        *(int*)self = value;
        *(int*)((nint)self + 4) = (int)category;
        return self;
    }

    internal static unsafe int GetConditionValue(std.error_condition* self)
    {
        return *(int*)self;
    }

    internal static unsafe std.error_category* GetConditionCategory(std.error_condition* self)
    {
        return (std.error_category*)*(int*)((nint)self + 4);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ConditionEquals(std.error_condition* self, std.error_condition* other)
    {
        // Equal only when both the category pointer and the value match; the category is checked
        // first.
        return *(int*)((nint)self + 4) == *(int*)((nint)other + 4) && *(int*)self == *(int*)other;
    }

    /// <summary>
    /// Fills the caller's condition with errorValue and self as its category, then returns the
    /// condition pointer.
    /// </summary>
    internal static unsafe std.error_condition* MakeErrorCondition(std.error_category* self, std.error_condition* condition, int errorValue)
    {
        *(int*)condition = errorValue;
        *(int*)((nint)condition + 4) = (int)self;
        return condition;
    }

    /// <summary>
    /// True only when the code's category is self and its value equals errorValue, so a matching
    /// value from another category gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CodeMatchesCondition(std.error_category* self, std.error_code* code, int errorValue)
    {
        return (nint)self == *(int*)((nint)code + 4) && *(int*)code == errorValue;
    }

    /// <summary>
    /// Shares the exception layout, so releasing it is just ClearExceptionMessage.
    /// </summary>
    internal static unsafe void DestroySystemError(std.system_error* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    internal static unsafe void DestroyIosFailure(std.ios_base.failure* self)
    {
        ClearExceptionMessage((std.exception*)self);
    }

    /// <summary>
    /// Size and capacity are zeroed before TidyString so it starts from an empty inline string. The length
    /// passed to AssignString excludes the terminator.
    /// </summary>
    internal static unsafe NativeHandle* AssignCString(NativeHandle* self, sbyte* text)
    {
        *(int*)((nint)self + 16) = 0;
        *(int*)((nint)self + 20) = 0;
        TidyString(self, false, 0u);
        sbyte* end;
        uint length;
        if (*text == 0)
        {
            length = 0u;
        }
        else
        {
            end = text;
            do
            {
                end = (sbyte*)((nint)end + 1);
            }
            while (*end != 0);
            // The byte distance excludes the terminator: "hello" gives 5.
            length = (uint)(int)((nint)end - (nint)text);
        }
        AssignString(self, text, length);
        return self;
    }

    /// <summary>
    /// Forwards to the three-argument TidyString with true, where AssignCString passes false.
    /// </summary>
    internal static unsafe void TidyString(NativeHandle* self)
    {
        TidyString(self, true, 0u);
    }

    /// <summary>
    /// Offset 0 starts null so GetBufferPointer falls back to the inline area until AssignText stores a
    /// heap buffer.
    /// </summary>
    internal static unsafe StatusCode* ConstructFromCString(StatusCode* self, sbyte* text)
    {
        *(int*)self = 0;
        *(sbyte*)((nint)self + 4) = 0;
        AssignText(self, text);
        return self;
    }

    /// <summary>
    /// Frees a heap buffer only if one is stored, then zeroes the pointer so GetBufferPointer falls
    /// back to the inline area and a second call frees nothing.
    /// </summary>
    internal static unsafe void ReleaseBuffer(StatusCode* self)
    {
        uint buffer = (uint)(*(int*)self);
        if (buffer != 0u)
        {
            free((void*)buffer);
        }
        *(int*)self = 0;
    }

    /// <summary>
    /// A nonzero pointer at offset 0 wins; otherwise the text lives inline starting at offset 4.
    /// </summary>
    internal static unsafe sbyte* GetBufferPointer(StatusCode* self)
    {
        uint buffer = (uint)(*(int*)self);
        nint pointer;
        if (buffer != 0u)
        {
            pointer = (int)buffer;
        }
        else
        {
            pointer = (nint)self + 4;
        }
        return (sbyte*)pointer;
    }

    /// <summary>
    /// Does nothing; the Destroy and DestroyAlt overloads that follow, down to those for
    /// basic_streambuf&lt;ushort&gt;, are all empty as well.
    /// </summary>
    internal static unsafe void Destroy(std.ee* self)
    {
    }

    internal static unsafe void Destroy(StreamState* self)
    {
    }

    internal static unsafe void DestroyAlt(StreamState* self)
    {
    }

    internal static unsafe void Destroy(std.eh* self)
    {
    }

    internal static unsafe void Destroy(std.ei* self)
    {
    }

    internal static unsafe void DestroyAlt(std.ei* self)
    {
    }

    internal static unsafe void Destroy(std.ek* self)
    {
    }

    internal static unsafe void Destroy(std.el* self)
    {
    }

    internal static unsafe void DestroyAlt(std.el* self)
    {
    }

    internal static unsafe void Destroy(Streams* self)
    {
    }

    internal static unsafe void Destroy(StateMask* self)
    {
    }

    internal static unsafe void DestroyAlt(StateMask* self)
    {
    }

    /// <summary>
    /// The StateMask operations always fail or report nothing: Overflow, PushBackFail and Underflow
    /// return -1, and CountAvailable returns 0.
    /// </summary>
    internal static unsafe int Overflow(StateMask* self, int value)
    {
        return -1;
    }

    internal static unsafe int PushBackFail(StateMask* self, int value)
    {
        return -1;
    }

    internal static unsafe long CountAvailable(StateMask* self)
    {
        return 0L;
    }

    internal static unsafe int Underflow(StateMask* self)
    {
        return -1;
    }

    /// <summary>
    /// The arguments are ignored. Every seek yields the same position, built from _BADOFF with the
    /// other fields zeroed, as in InitPosition.
    /// </summary>
    internal static unsafe std.fpos* SeekOffset(StateMask* self, std.fpos* position, long offset, int direction, int mode)
    {
        *(long*)position = _BADOFF;
        *(long*)((nint)position + 8) = 0L;
        *(int*)((nint)position + 16) = 0;
        return position;
    }

    /// <summary>
    /// Ignores target and builds the same position as SeekOffset.
    /// </summary>
    internal static unsafe std.fpos* SeekPosition(StateMask* self, std.fpos* position, std.fpos target, int mode)
    {
        *(long*)position = _BADOFF;
        *(long*)((nint)position + 8) = 0L;
        *(int*)((nint)position + 16) = 0;
        return position;
    }

    /// <summary>
    /// Ignores buffer and count and returns self.
    /// </summary>
    internal static unsafe StateMask* SetBuffer(StateMask* self, sbyte* buffer, long count)
    {
        return self;
    }

    /// <summary>
    /// Reports 0 without doing any work.
    /// </summary>
    internal static unsafe int Sync(StateMask* self)
    {
        return 0;
    }

    /// <summary>
    /// Does nothing; the locale is not stored.
    /// </summary>
    internal static unsafe void Imbue(StateMask* self, std.locale* locale)
    {
    }

    internal static unsafe void Destroy(std.dw* self)
    {
    }

    internal static unsafe void Destroy(std.basic_streambuf<char>* self)
    {
    }

    internal static unsafe void DestroyAlt(std.basic_streambuf<char>* self)
    {
    }

    /// <summary>
    /// The basic_streambuf&lt;char&gt; stubs work on ushort values and return 65535 for Overflow,
    /// PushBackFail and Underflow.
    /// </summary>
    internal static unsafe ushort Overflow(std.basic_streambuf<char>* self, ushort value)
    {
        return 65535;
    }

    internal static unsafe ushort PushBackFail(std.basic_streambuf<char>* self, ushort value)
    {
        return 65535;
    }

    internal static unsafe long CountAvailable(std.basic_streambuf<char>* self)
    {
        return 0L;
    }

    internal static unsafe ushort Underflow(std.basic_streambuf<char>* self)
    {
        return 65535;
    }

    /// <summary>
    /// Like the StateMask version, every seek returns the _BADOFF position whatever the arguments
    /// are.
    /// </summary>
    internal static unsafe std.fpos* SeekOffset(std.basic_streambuf<char>* self, std.fpos* position, long offset, int direction, int mode)
    {
        *(long*)position = _BADOFF;
        *(long*)((nint)position + 8) = 0L;
        *(int*)((nint)position + 16) = 0;
        return position;
    }

    internal static unsafe std.fpos* SeekPosition(std.basic_streambuf<char>* self, std.fpos* position, std.fpos target, int mode)
    {
        *(long*)position = _BADOFF;
        *(long*)((nint)position + 8) = 0L;
        *(int*)((nint)position + 16) = 0;
        return position;
    }

    internal static unsafe std.basic_streambuf<char>* SetBuffer(std.basic_streambuf<char>* self, char* buffer, long count)
    {
        return self;
    }

    internal static unsafe int Sync(std.basic_streambuf<char>* self)
    {
        return 0;
    }

    internal static unsafe void Imbue(std.basic_streambuf<char>* self, std.locale* locale)
    {
    }

    internal static unsafe void Destroy(std.dx* self)
    {
    }

    /// <summary>
    /// The basic_streambuf&lt;ushort&gt; stubs mirror the char version: failure values of 65535, no
    /// available count, and seeks that yield _BADOFF.
    /// </summary>
    internal static unsafe void Destroy(std.basic_streambuf<ushort>* self)
    {
    }

    internal static unsafe void DestroyAlt(std.basic_streambuf<ushort>* self)
    {
    }

    internal static unsafe ushort Overflow(std.basic_streambuf<ushort>* self, ushort value)
    {
        return 65535;
    }

    internal static unsafe ushort PushBackFail(std.basic_streambuf<ushort>* self, ushort value)
    {
        return 65535;
    }

    internal static unsafe long CountAvailable(std.basic_streambuf<ushort>* self)
    {
        return 0L;
    }

    internal static unsafe ushort Underflow(std.basic_streambuf<ushort>* self)
    {
        return 65535;
    }

    internal static unsafe std.fpos* SeekOffset(std.basic_streambuf<ushort>* self, std.fpos* position, long offset, int direction, int mode)
    {
        *(long*)position = _BADOFF;
        *(long*)((nint)position + 8) = 0L;
        *(int*)((nint)position + 16) = 0;
        return position;
    }

    internal static unsafe std.fpos* SeekPosition(std.basic_streambuf<ushort>* self, std.fpos* position, std.fpos target, int mode)
    {
        *(long*)position = _BADOFF;
        *(long*)((nint)position + 8) = 0L;
        *(int*)((nint)position + 16) = 0;
        return position;
    }

    internal static unsafe std.basic_streambuf<ushort>* SetBuffer(std.basic_streambuf<ushort>* self, ushort* buffer, long count)
    {
        return self;
    }

    internal static unsafe int Sync(std.basic_streambuf<ushort>* self)
    {
        return 0;
    }

    internal static unsafe void Imbue(std.basic_streambuf<ushort>* self, std.locale* locale)
    {
    }

    /// <summary>
    /// Bit 0 of flags frees the object's memory after Destroy has run. Without it only Destroy runs. The
    /// original pointer is returned either way.
    /// </summary>
    internal static unsafe void* DestroyLocale(std.locale* self, uint flags)
    {
        Destroy(self);
        if ((flags & 1u) != 0u)
        {
            @delete(self);
        }
        return self;
    }

    /// <summary>
    /// Measures text and forwards to the three-argument AssignString. Unlike AssignCString, it
    /// keeps the existing size and capacity fields and does not call TidyString first.
    /// </summary>
    internal static unsafe NativeHandle* AssignString(NativeHandle* self, sbyte* text)
    {
        sbyte* end;
        uint length;
        if (*text == 0)
        {
            length = 0u;
        }
        else
        {
            end = text;
            do
            {
                end = (sbyte*)((nint)end + 1);
            }
            while (*end != 0);
            length = (uint)(int)((nint)end - (nint)text);
        }
        return AssignString(self, text, length);
    }

    /// <summary>
    /// Reads the current length stored at offset 16.
    /// </summary>
    internal static unsafe uint GetStringSize(NativeHandle* self)
    {
        return (uint)(*(int*)((nint)self + 16));
    }

    /// <summary>
    /// Returns the allocator it was given.
    /// </summary>
    internal static unsafe std.eo* SelectAllocator(std.eo* allocator)
    {
        return allocator;
    }

    /// <summary>
    /// Starts an empty string by zeroing size at offset 16 and capacity at offset 20; the allocator
    /// is not stored.
    /// </summary>
    internal static unsafe std.ep* ConstructStringValue(std.ep* self, std.eo* allocator)
    {
        *(int*)((nint)self + 16) = 0;
        *(int*)((nint)self + 20) = 0;
        return self;
    }

    /// <summary>
    /// Returns the caller's allocator pointer; self is not read.
    /// </summary>
    internal static unsafe std.eq* GetAllocator(std.ep* self, std.eq* allocator)
    {
        return allocator;
    }

    /// <summary>
    /// Does the same as ReleaseBuffer: it frees any heap pointer at offset 0 and then zeroes it.
    /// </summary>
    internal static unsafe void FreeBuffer(StatusCode* self)
    {
        uint buffer = (uint)(*(int*)self);
        if (buffer != 0u)
        {
            free((void*)buffer);
        }
        *(int*)self = 0;
    }

    /// <summary>
    /// Stores offset in the first 8 bytes and zeroes the 8-byte field at offset 8 and the 4-byte
    /// field at offset 16.
    /// </summary>
    internal static unsafe std.fpos* InitPosition(std.fpos* self, long offset)
    {
        *(long*)self = offset;
        *(long*)((nint)self + 8) = 0L;
        *(int*)((nint)self + 16) = 0;
        return self;
    }

    internal static unsafe std.eq* SelectAllocator(std.eq* allocator)
    {
        return allocator;
    }

    internal static unsafe void Deallocate(std.eq* allocator, sbyte* pointer, uint count)
    {
        @delete(pointer);
    }

    /// <summary>
    /// Zeroes size and capacity just as the std.ep overload does, without an allocator argument.
    /// </summary>
    internal static unsafe std.et* ConstructStringValue(std.et* self)
    {
        *(int*)((nint)self + 16) = 0;
        *(int*)((nint)self + 20) = 0;
        return self;
    }

    /// <summary>
    /// Tells whether pointer lies within the string's current characters, in the range [start,
    /// start + size). A null pointer always gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsInside(NativeHandle* self, sbyte* pointer)
    {
        if (pointer != null)
        {
            sbyte* data;
            sbyte* start;
            uint capacity = (uint)(*(int*)((nint)self + 20));
            // A capacity of 16 or more means offset 0 holds a heap pointer; below that the
            // characters sit inline starting at self.
            if (16u <= capacity)
            {
                start = (sbyte*)*(int*)self;
            }
            else
            {
                start = (sbyte*)self;
            }
            if ((nuint)pointer >= (nuint)start)
            {
                if (16u <= capacity)
                {
                    data = (sbyte*)*(int*)self;
                }
                else
                {
                    data = (sbyte*)self;
                }
                // The end bound is exclusive. For inline text at address 100 with size 5, 104 is
                // inside and 105 is not.
                if ((nuint)((nint)data + *(int*)((nint)self + 16)) > (nuint)pointer)
                {
                    return true;
                }
            }
        }
        return false;
    }

    internal static unsafe void Deallocate(std.eo* allocator, sbyte* pointer, uint count)
    {
        @delete(pointer);
    }

    /// <summary>
    /// Returns a fixed limit that does not depend on self.
    /// </summary>
    internal static unsafe uint GetMaxStringSize(NativeHandle* self)
    {
        return 0xfffffffe;
    }

    /// <summary>
    /// A zero count returns null without allocating. On allocation failure ThrowBadAlloc is called and null
    /// is returned.
    /// </summary>
    internal static unsafe sbyte* Allocate(std.eq* allocator, uint count)
    {
        void* memory = null;
        if (count != 0u)
        {
            memory = @new(count);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (sbyte*)memory;
    }

    /// <summary>
    /// Returns the full uint range whatever the allocator is; GetMaxAllocSize and
    /// GetMaxAllocSizeAlt below do the same.
    /// </summary>
    internal static unsafe uint GetMaxAllocCount(std.eq* allocator)
    {
        return 0xffffffff;
    }

    internal static unsafe sbyte* Allocate(std.eo* allocator, uint count)
    {
        void* memory = null;
        if (count != 0u)
        {
            memory = @new(count);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (sbyte*)memory;
    }

    internal static unsafe uint GetMaxAllocSize(std.eo* allocator)
    {
        return 0xffffffff;
    }

    internal static unsafe uint GetMaxAllocSizeAlt(std.eo* allocator)
    {
        return 0xffffffff;
    }

    /// <summary>
    /// Copies *value into the slot at pointer. A null pointer writes nothing and still counts as
    /// constructed.
    /// </summary>
    internal static unsafe void Construct(std.eq* allocator, sbyte** pointer, sbyte** value)
    {
        sbyte** original = pointer;
        bool constructed = false;
        try
        {
            if (pointer == null)
            {
                constructed = true;
            }
            else
            {
                *pointer = *value;
                constructed = true;
            }
        }
        finally
        {
            // constructed is set on both paths before the try ends, so @delete runs only if the
            // write throws; the @delete(void*, void*) shown above does nothing.
            if (!constructed)
            {
                @delete(original, pointer);
            }
        }
    }

    /// <summary>
    /// Does nothing, because a stored sbyte* needs no cleanup.
    /// </summary>
    internal static unsafe void Destroy(std.eq* allocator, sbyte** pointer)
    {
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static unsafe sbyte* IdentityPointer(sbyte* value)
    {
        return value;
    }

    /// <summary>
    /// Same rule as the allocator overloads: zero gives null, and failure calls ThrowBadAlloc. The hint is
    /// ignored.
    /// </summary>
    internal static unsafe sbyte* Allocate(uint count, sbyte* hint)
    {
        void* memory = null;
        if (count != 0u)
        {
            memory = @new(count);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (sbyte*)memory;
    }

    /// <summary>
    /// Clears the static flag bfs to zero; the two methods after it do the same for bfq and bfo.
    /// </summary>
    internal static void ResetFlagS()
    {
        bfs = 0;
    }

    internal static void ResetFlagQ()
    {
        bfq = 0;
    }

    internal static void ResetFlagO()
    {
        bfo = 0;
    }

    internal static unsafe sbyte** IdentityPointerPointer(sbyte** argument)
    {
        return argument;
    }

    internal static unsafe void Construct(std.eo* allocator, sbyte** pointer, sbyte** value)
    {
        sbyte** original = pointer;
        bool constructed = false;
        try
        {
            if (pointer == null)
            {
                constructed = true;
            }
            else
            {
                *pointer = *value;
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
            {
                @delete(original, pointer);
            }
        }
    }

    internal static unsafe void Destroy(std.eo* allocator, sbyte** pointer)
    {
    }

    /// <summary>
    /// Identical to Construct for std.eo.
    /// </summary>
    internal static unsafe void ConstructAlt(std.eo* allocator, sbyte** pointer, sbyte** value)
    {
        sbyte** original = pointer;
        bool constructed = false;
        try
        {
            if (pointer == null)
            {
                constructed = true;
            }
            else
            {
                *pointer = *value;
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
            {
                @delete(original, pointer);
            }
        }
    }

    internal static unsafe void DestroyAlt(std.eo* allocator, sbyte** pointer)
    {
    }

    /// <summary>
    /// These four set static flags: cke and cka to 0, ckc and cjy to 1.
    /// </summary>
    internal static void ResetCke()
    {
        cke = 0;
    }

    internal static void SetCkc()
    {
        ckc = 1;
    }

    internal static void ResetCka()
    {
        cka = 0;
    }

    internal static void SetCjy()
    {
        cjy = 1;
    }

    /// <summary>
    /// Scales by one million: 2.5 gives 2500000.
    /// </summary>
    internal static double Mega(double value)
    {
        return (value * 1000000.0);
    }

    /// <summary>
    /// Divides by one thousand: 1500 gives 1.5.
    /// </summary>
    internal static double Milli(double value)
    {
        return (value / 1000.0);
    }

    /// <summary>
    /// Returns 1.0 only for zero (including -0.0, which compares equal to it) and 0.0 otherwise;
    /// NaN gives 0.0, since NaN == 0.0 is false.
    /// </summary>
    internal static double Not(double v)
    {
        int result;
        if (v == 0.0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Scales rand() by v and by 3.0517578125E-05. For example, rand() = 16384 with v = 10 gives
    /// 163840 × 3.0517578125E-05 = 5.0.
    /// </summary>
    internal static double Rnd(double v)
    {
        return ((rand() * v) * 3.0517578125E-05);
    }

    /// <summary>
    /// Adds args[0] through args[count - 1] in order. A count of zero or less skips the loop and
    /// returns 0.0.
    /// </summary>
    internal static unsafe double Sum(double* args, int count)
    {
        double sum = 0.0;
        for (int i = 0; i < count; i++)
        {
            sum = args[i] + sum;
        }
        return sum;
    }

    internal static double Add(double v1, double v2)
    {
        return (v1 + v2);
    }

    internal static double Mul(double v1, double v2)
    {
        return (v1 * v2);
    }

    internal static void ResetCiyToInfinity()
    {
        ciy = double.PositiveInfinity;
    }

    /// <summary>
    /// Computes x × 2^exponent through ldexp: x = 3 with exponent 2 gives 12.
    /// </summary>
    internal static double ldexpl(double x, int exponent)
    {
        return ldexp(x, exponent);
    }

    /// <summary>
    /// Works in double precision through ldexp, then narrows the result to float.
    /// </summary>
    internal static float ldexpf(float x, int exponent)
    {
        return (float) ldexp(x, exponent);
    }

    /// <summary>
    /// Copies the current value of ciy into ciw; ResetCiyToInfinity sets ciy to positive infinity.
    /// </summary>
    internal static void CopyCiyToCiw()
    {
        ciw = ciy;
    }

    internal static double AbsoluteValue(double x)
    {
        return System.Math.Abs(x);
    }

    /// <summary>
    /// The shift turns a character count into a byte count for memmove: 5 characters move 10 bytes.
    /// </summary>
    internal static unsafe char* wmemmove(char* destination, char* source, uint count)
    {
        return (char*) memmove(destination, source, count << 1);
    }

    /// <summary>
    /// Writes value into count consecutive UTF-16 slots and returns the original destination. A
    /// zero count writes nothing.
    /// </summary>
    internal static unsafe char* wmemset(char* destination, [MarshalAs(UnmanagedType.U2)] char value, uint count)
    {
        char* current = destination;
        if (count > 0u)
        {
            do
            {
                *current = value;
                current = (char*)((nint)current + 2);
                count = count - 1u;
            }
            while (count > 0u);
        }
        return destination;
    }

    /// <summary>
    /// Counts 2-byte units up to the zero unit. For "hi" the end lies 4 bytes on, and 4 &gt;&gt; 1
    /// gives 2.
    /// </summary>
    internal static unsafe uint WideStringLength(char* first)
    {
        char* end;
        uint length;
        if (*(ushort*)first == 0)
        {
            length = 0u;
        }
        else
        {
            end = first;
            do
            {
                end = (char*)((nint)end + 2);
            }
            while (*(short*)end != 0);
            length = (uint)(int)(((nint)end - (nint)first) >> 1);
        }
        return length;
    }

    /// <summary>
    /// Same as CopyMemoryBytes in 2-byte units: zero returns destination untouched, and otherwise
    /// count × 2 bytes pass through memmove.
    /// </summary>
    internal static unsafe char* CopyWideChars(char* destination, char* source, uint count)
    {
        char* result;
        if (count == 0u)
        {
            result = destination;
        }
        else
        {
            result = (char*) memmove(destination, source, count << 1);
        }
        return result;
    }

    /// <summary>
    /// Fills like wmemset with the count and character arguments in the other order, and returns
    /// first.
    /// </summary>
    internal static unsafe char* FillWideCharCount(char* first, uint count, [MarshalAs(UnmanagedType.U2)] char ch)
    {
        char* current;
        uint remaining = count;
        current = first;
        if (0u < count)
        {
            do
            {
                *current = ch;
                current = (char*)((nint)current + 2);
                remaining = remaining - 1u;
            }
            while (remaining > 0u);
        }
        return first;
    }

    /// <summary>
    /// Copies one 16-bit unit from right to left.
    /// </summary>
    internal static unsafe void AssignWideChar(char* left, char* right)
    {
        *(ushort*)left = *(ushort*)right;
    }
}
