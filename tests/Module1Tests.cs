/*
 * Drives Module1's native-style helpers on raw memory laid out by the offsets that NativeTypes
 * documents: strings, exception messages, ctype facets, error codes, stream buffers, allocators
 * and word copies. All memory comes from Module1.malloc, so every address fits the 4-byte pointer
 * fields the helpers read and write. Released checks that a helper freed a block by relying on
 * malloc being first fit: the next request of that size takes the freed block back. Odd sizes such
 * as 301 or (1 << 16) + 8 keep earlier, smaller freed blocks from matching first.
 */
namespace Opengl.Tests
{
    using System;
    using Xunit;

    public unsafe class Module1Tests
    {
        /// <summary>
        /// Zeroed memory from Module1's own heap, whose addresses fit the 32-bit fields.
        /// </summary>
        private static byte* Alloc(uint size)
        {
            // malloc hands back freed blocks as they are, so they can hold old bytes; zeroing
            // gives every field a known start, such as a null pointer or a clear ownership flag.
            byte* memory = (byte*)Module1.malloc(size);
            for (uint i = 0; i < size; i++)
            {
                memory[i] = 0;
            }
            return memory;
        }

        private static sbyte* Text(string text)
        {
            // One extra byte, left zero, becomes the terminator; each char is cast to sbyte, so
            // only ASCII text comes through unchanged.
            sbyte* memory = (sbyte*)Alloc((uint)text.Length + 1u);
            for (int i = 0; i < text.Length; i++)
            {
                memory[i] = (sbyte)text[i];
            }
            return memory;
        }

        /// <summary>
        /// A freed block is the first that a malloc of its size takes back.
        /// </summary>
        private static bool Released(void* block, uint size)
        {
            // A successful check also takes the block back out of the free list, so each block can
            // be checked only once.
            return Module1.malloc(size) == block;
        }

        [Fact]
        public void ParserCallbacksComputeTheirValues()
        {
            // Not returns 1 for -0.0 as well, since it compares equal to 0, and 0 for NaN.
            Assert.Equal(2500000.0, Module1.Mega(2.5));
            Assert.Equal(2.5, Module1.Milli(2500));
            Assert.Equal(1.0, Module1.Not(0.0));
            Assert.Equal(1.0, Module1.Not(-0.0));
            Assert.Equal(0.0, Module1.Not(double.NaN));
            Assert.Equal(0.0, Module1.Not(3));
            for (int i = 0; i < 2000; i++)
            {
                double value = Module1.Rnd(10);
                // The upper bound 9.9999 holds Rnd(10) below 10 across 2000 draws.
                Assert.InRange(value, 0.0, 9.9999);
            }
            double* args = stackalloc double[] { 1, 2, 3.5 };
            // A count of 0 sums nothing and gives 0; a count of 3 gives 1 + 2 + 3.5 = 6.5.
            Assert.Equal(0.0, Module1.Sum(args, 0));
            Assert.Equal(6.5, Module1.Sum(args, 3));
            Assert.Equal(5.0, Module1.Add(2, 3));
            Assert.Equal(6.0, Module1.Mul(2, 3));
        }

        [Fact]
        public void LdexpScalesByPowersOfTwo()
        {
            // 1 * 2^200 overflows float to infinity, 1.5 * 2^2 = 6 and 3 * 2^4 = 48.
            Assert.Equal(float.PositiveInfinity, Module1.ldexpf(1f, 200));
            Assert.Equal(6f, Module1.ldexpf(1.5f, 2));
            Assert.Equal(48.0, Module1.ldexpl(3, 4));
        }

        [Fact]
        public void CStringHelpersMeasureCopyAndFill()
        {
            Assert.Equal(3u, Module1.CStringLength(Text("abc")));
            Assert.Equal(0u, Module1.CStringLength(Text("")));
            fixed (char* wide = "ab\0")
            {
                Assert.Equal(2u, Module1.WideStringLength(wide));
                Assert.Equal(0u, Module1.WideStringLength(wide + 2));
            }
            sbyte* bytes = Text("abcdef");
            // A zero count returns the destination even with a null source.
            Assert.True(Module1.CopyMemoryBytes(bytes + 3, null, 0) == bytes + 3);
            // The ranges overlap: "abcd" moves one place right over "bcde", giving "aabcdf", as
            // memmove would.
            Module1.CopyMemoryBytes(bytes + 1, bytes, 4);
            Assert.Equal("aabcdf", new string(bytes));
            char* chars = stackalloc char[] { 'a', 'b', 'c', 'd', '\0' };
            Assert.True(Module1.CopyWideChars(chars, null, 0) == chars);
            Module1.CopyWideChars(chars + 1, chars, 3);
            Assert.Equal("aabc", new string(chars));
            Assert.True(Module1.wmemset(chars, 'x', 2) == chars);
            // FillWideCharCount takes the count before the char, unlike wmemset: "abcd" becomes
            // "xxcd" and then "xxyc".
            Assert.True(Module1.FillWideCharCount(chars + 2, 1, 'y') == chars + 2);
            Assert.Equal("xxyc", new string(chars));
        }

        [Fact]
        public void ExceptionMessagesAreCopiedOwnedOrBorrowed()
        {
            // Message pointer at 4, ownership flag at 8; zeroed, both blocks start empty and
            // borrowed.
            std.exception* first = (std.exception*)Alloc(12);
            std.exception* second = (std.exception*)Alloc(12);
            *(int*)((byte*)first + 4) = 1234;
            // A null message leaves the 1234 marker in place; the field is then cleared for the
            // next step.
            Module1.CopyExceptionMessage(first, null);
            Assert.Equal(1234, *(int*)((byte*)first + 4));
            *(int*)((byte*)first + 4) = 0;

            // 300 chars plus terminator make 301 bytes, which rounds up to 304.
            string boom = new string('m', 300);
            sbyte* message = Text(boom);
            Module1.CopyExceptionMessage(first, message);
            // Assigning gives second its own copy, distinct from both first's copy and the source
            // text, and sets its flag to 1.
            Module1.AssignException(second, first);
            int owned = *(int*)((byte*)second + 4);
            Assert.NotEqual(*(int*)((byte*)first + 4), owned);
            Assert.NotEqual((int)message, owned);
            Assert.Equal(boom, new string((sbyte*)owned));
            Assert.Equal(1, *((byte*)second + 8));

            std.exception* borrowed = (std.exception*)Alloc(12);
            *(int*)((byte*)borrowed + 4) = (int)message;
            // borrowed's flag is 0, so second now just points at the caller's text, and the copy
            // it owned goes back to the heap.
            Module1.AssignException(second, borrowed);
            Assert.Equal((int)message, *(int*)((byte*)second + 4));
            Assert.Equal(0, *((byte*)second + 8));
            Assert.True(Released((void*)owned, 301));

            int before = *(int*)((byte*)first + 4);
            // Assigning an exception to itself keeps its pointer and ownership.
            Module1.AssignException(first, first);
            Assert.Equal(before, *(int*)((byte*)first + 4));
            Assert.Equal(1, *((byte*)first + 8));

            Module1.ClearExceptionMessage(second);
            Assert.Equal(0, *(int*)((byte*)second + 4));
            // Destroying first clears its pointer and flag and frees the copy it owned.
            Module1.DestroyRangeError((std.range_error*)first);
            Assert.Equal(0, *(int*)((byte*)first + 4));
            Assert.Equal(0, *((byte*)first + 8));
            Assert.True(Released((void*)before, 301));
        }

        private static string Read(NativeHandle* handle)
        {
            // Reads the string the way the layout stores it: a capacity of 16 or more means a heap
            // pointer at 0, otherwise inline bytes.
            sbyte* data = *(int*)((byte*)handle + 20) >= 16 ? (sbyte*)*(int*)handle : (sbyte*)handle;
            return new string(data, 0, (int)Module1.GetStringSize(handle));
        }

        [Fact]
        public void NativeStringsAssignInlineOnTheHeapAndFromThemselves()
        {
            NativeHandle* handle = (NativeHandle*)Alloc(24);
            Module1.AssignCString(handle, Text("abc"));
            Assert.Equal("abc", Read(handle));
            // A 3-char text stays inline, with its terminator at byte 3.
            Assert.Equal(0, *((byte*)handle + 3));

            string longText = "0123456789abcdefghijklmnopqrstuvwxyzABCD";
            Module1.AssignString(handle, Text(longText));
            Assert.Equal(longText, Read(handle));
            // 40 chars need a heap buffer: capacity 40 | 15 = 47, in a 48-byte block.
            Assert.Equal(47, *(int*)((byte*)handle + 20));
            sbyte* data = (sbyte*)*(int*)handle;
            Assert.Equal(0, data[40]);

            Assert.True(Module1.IsInside(handle, data + 39));
            // The terminator's position, data + 40, counts as outside the text.
            Assert.False(Module1.IsInside(handle, data + 40));
            // The source lies inside the string's own buffer, so its 35-char suffix is moved to
            // the front.
            Module1.AssignString(handle, data + 5);
            Assert.Equal(longText.Substring(5), Read(handle));

            Module1.TidyString(handle);
            Assert.Equal(15, *(int*)((byte*)handle + 20));
            Assert.Equal("", Read(handle));
            // Tidying frees the 48-byte buffer and goes back to the empty inline text with
            // capacity 15.
            Assert.True(Released(data, 48));
        }

        [Fact]
        public void OwnedCStringsCopyTheTextAndReleaseItToTheInlineEmptyText()
        {
            StatusCode* status = (StatusCode*)Alloc(8);
            sbyte* text = Text("hello");
            Module1.ConstructFromCString(status, text);
            sbyte* buffer = Module1.GetBufferPointer(status);
            // The copy is a new block, neither the caller's text nor the inline empty text at
            // offset 4.
            Assert.True(buffer != text && buffer != (sbyte*)status + 4);
            Assert.Equal("hello", new string(buffer));
            Module1.ReleaseBuffer(status);
            // Releasing points back at offset 4, which reads as empty because Alloc zeroed it.
            Assert.True(Module1.GetBufferPointer(status) == (sbyte*)status + 4);
            Assert.Equal("", new string(Module1.GetBufferPointer(status)));
        }

        [Fact]
        public void CtypeFacetsMapCaseAndClassifyChars()
        {
            std.ctype<sbyte>* narrow = (std.ctype<sbyte>*)Alloc(24);
            sbyte* bytes = Text("abc1");
            // The range is half-open, and its end pointer comes back.
            Assert.True(Module1.ToUpperBytes(narrow, bytes, bytes + 4) == bytes + 4);
            Assert.Equal("ABC1", new string(bytes));
            Module1.ToLowerBytes(narrow, bytes, bytes + 2);
            // Only the first two bytes are in the range, so "ABC1" becomes "abC1".
            Assert.Equal("abC1", new string(bytes));

            std.ctype<char>* wide = (std.ctype<char>*)Alloc(24);
            std.ctype<ushort>* unsignedWide = (std.ctype<ushort>*)Alloc(24);
            char* chars = stackalloc char[] { 'a', 'B', '7', '\0' };
            Module1.ToUpperWideChars(wide, chars, chars + 3);
            Assert.Equal("AB7", new string(chars));
            // The char and ushort facets work on the same memory; ranges of two, one and zero
            // chars turn "AB7" into "ab7" and then "Ab7".
            Module1.ToLowerWideChars(unsignedWide, (ushort*)chars, (ushort*)chars + 2);
            Assert.Equal("ab7", new string(chars));
            Module1.ToUpperWideChars(unsignedWide, (ushort*)chars, (ushort*)chars + 1);
            Module1.ToLowerWideChars(wide, chars + 1, chars + 1);
            Assert.Equal("Ab7", new string(chars));
            // Class bits follow _Getwctype: 0x4 digit, 0x1 upper, 0x2 lower.
            Assert.True(Module1.IsWideCharType(wide, 0x4, '7'));
            Assert.False(Module1.IsWideCharType(wide, 0x1, 'a'));
            Assert.True(Module1.IsWideCharType(unsignedWide, 0x2, (ushort)'b'));
            short* classes = stackalloc short[3];
            Assert.True(Module1.GetWideCharTypes(wide, chars, chars + 3, classes) == chars + 3);
            // Of "Ab7", only '7' carries the digit bit.
            Assert.Equal(new[] { false, false, true }, new[] { (classes[0] & 4) != 0, (classes[1] & 4) != 0, (classes[2] & 4) != 0 });

            // The facet's _Ctypevec starts at 8, so the table sits at 12, the delete mode at 16
            // and the name at 20; the name is freed in all three cases, the table only for a
            // nonzero mode.
            foreach (int mode in new[] { 1, -1, 0 })
            {
                byte* facet = Alloc(24);
                void* table = Module1.malloc(1 << 16);
                void* name = Module1.malloc((1 << 16) + 8);
                *(int*)(facet + 12) = (int)table;
                *(int*)(facet + 16) = mode;
                *(int*)(facet + 20) = (int)name;
                Module1.DestroyCtypeVec((std.ctype<sbyte>*)facet);
                Assert.True(Released(name, (1 << 16) + 8));
                Assert.Equal(mode != 0, Released(table, 1 << 16));
            }
        }

        [Fact]
        public void ErrorConditionsMatchOnCategoryAndValue()
        {
            // Categories are told apart by address, so two separate blocks make two categories.
            std.error_category* category = (std.error_category*)Alloc(4);
            std.error_category* other = (std.error_category*)Alloc(4);
            std.error_condition* condition = (std.error_condition*)Alloc(8);
            std.error_condition* same = (std.error_condition*)Alloc(8);
            Assert.True(Module1.MakeErrorCondition(category, condition, 5) == condition);
            Module1.SetErrorCondition(same, 5, category);
            // Conditions are equal only when both value and category match; changing either one
            // breaks it.
            Assert.True(Module1.ConditionEquals(condition, same));
            Module1.SetErrorCondition(same, 6, category);
            Assert.False(Module1.ConditionEquals(condition, same));
            Module1.SetErrorCondition(same, 5, other);
            Assert.False(Module1.ConditionEquals(condition, same));

            // Value at 0 and category pointer at 4, so the code matches only the same category and
            // value 5.
            std.error_code* code = (std.error_code*)Alloc(8);
            *(int*)code = 5;
            *(int*)((byte*)code + 4) = (int)category;
            Assert.True(Module1.CodeMatchesCondition(category, code, 5));
            Assert.False(Module1.CodeMatchesCondition(other, code, 5));
            Assert.False(Module1.CodeMatchesCondition(category, code, 6));
            Assert.True(Module1.CategoryEquals(category, category));
            Assert.False(Module1.CategoryEquals(category, other));
        }

        [Fact]
        public void DefaultStreamBuffersFailAndSeekNowhere()
        {
            Assert.Equal(-1, Module1.Overflow((StateMask*)null, 'a'));
            Assert.Equal(-1, Module1.Underflow((StateMask*)null));
            Assert.Equal(-1, Module1.PushBackFail((StateMask*)null, 'a'));
            // Char buffers report 0xFFFF as their end-of-file value, and the StateMask ones -1.
            Assert.Equal(0xFFFF, Module1.Overflow((std.basic_streambuf<char>*)null, 'a'));
            Assert.Equal(0xFFFF, Module1.Underflow((std.basic_streambuf<ushort>*)null));
            Assert.Equal(0xFFFF, Module1.PushBackFail((std.basic_streambuf<ushort>*)null, 'a'));
            byte* position = stackalloc byte[24];
            for (int i = 0; i < 24; i++)
            {
                // Filling with 0xAA shows that the seek writes every field: -1 at 0 and zero at 8
                // and 16.
                position[i] = 0xAA;
            }
            Module1.SeekOffset((StateMask*)null, (std.fpos*)position, 5, 0, 1);
            Assert.Equal(-1L, *(long*)position);
            Assert.Equal(0L, *(long*)(position + 8));
            Assert.Equal(0, *(int*)(position + 16));
            *(long*)position = 7;
            Module1.SeekPosition((std.basic_streambuf<char>*)null, (std.fpos*)position, default(std.fpos), 1);
            // Seeking to a position also reports _BADOFF, overwriting the 7.
            Assert.Equal(-1L, *(long*)position);
        }

        [Fact]
        public void AllocatorsGiveNullForZeroAndConstructCopiesPointers()
        {
            Assert.True(Module1.Allocate((std.eq*)null, 0) == null);
            sbyte* memory = Module1.Allocate((std.eo*)null, 16);
            memory[15] = 9;
            Assert.Equal(9, memory[15]);
            sbyte* value = memory;
            sbyte* target = null;
            // Construct stores the pointer value into the target; a null target is skipped without
            // a write.
            Module1.Construct((std.eq*)null, &target, &value);
            Assert.True(target == memory);
            Module1.Construct((std.eo*)null, null, &value);
        }

        [Fact]
        public void ModuleStartRunsItsInitialisers()
        {
            // Reading any field runs the static constructor first, so the infinity values and
            // their copies are already set.
            Assert.Equal(double.PositiveInfinity, Module1.bnn);
            Assert.Equal(double.PositiveInfinity, Module1.bnl);
            Assert.Equal(double.PositiveInfinity, Module1.ciy);
            Assert.Equal(double.PositiveInfinity, Module1.ciw);
            Assert.Equal(1, Module1.ckc);
            Assert.Equal(1, Module1.cjy);
        }

        [Fact]
        public void MoveAndCopyHelpersTransferTheirWords()
        {
            int* words = (int*)Alloc(16);
            words[1] = 123;
            // The word moves down into words[0], and its source word is left zero.
            Module1.MoveTimevec((std._Timevec*)words, (std._Timevec*)(words + 1));
            Assert.Equal(new[] { 123, 0 }, new[] { words[0], words[1] });

            words[0] = -1;
            words[1] = -1;
            words[2] = 77;
            words[3] = 99;
            // Only the container word is copied, and the second word comes out zero rather than
            // 99.
            Module1.CopyIteratorBase((std._Iterator_base12*)words, (std._Iterator_base12*)(words + 2));
            Assert.Equal(new[] { 77, 0 }, new[] { words[0], words[1] });

            // An exception_ptr copy takes both words, 8 bytes.
            Module1.AssignExceptionPtr((std.exception_ptr*)words, (std.exception_ptr*)(words + 2));
            Assert.Equal(new[] { 77, 99 }, new[] { words[0], words[1] });

            // Flag 0 clears the first word and returns the pointer without freeing it; flag 1 also
            // frees it.
            Assert.True(Module1.DestroyLocale((std.locale*)words, 0) == words);
            Assert.Equal(0, words[0]);
            Assert.False(Released(words, 16));
            std.locale* locale = (std.locale*)Module1.malloc((1 << 16) + 16);
            *(int*)locale = 55;
            Module1.DestroyLocale(locale, 1);
            Assert.True(Released(locale, (1 << 16) + 16));
        }
    }
}
