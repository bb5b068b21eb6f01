/*
 * Turns program data into controller addresses and message bytes, and is driven by a shared set of
 * base addresses (of, oe, od and the rest) that SelectAddresses loads from the A or B block before
 * GetValueAddress or ConvertEntriesToAddresses compute any address. Each address is a base plus an
 * index times a record stride, with timer and counter fields at fixed offsets inside their
 * records. Checksum helpers work in place on zero-terminated byte strings. The remaining methods
 * walk the shared LLData.pLLData tables and rungs. They clear and read per-record used/set flags,
 * size redundancy data from runs of set records, reorder constant tables while keeping instruction
 * references in step, and report the first unmatched latch.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Sums the string as character pairs, the first of each pair weighted by 16, then writes the
    /// two's complement of that sum's low byte as two characters after the data and re-terminates.
    /// The buffer needs room for three more bytes. A string shorter than two characters returns 23
    /// and leaves the buffer untouched.
    /// </summary>
    internal static unsafe ushort AppendHexChecksum(byte* szBuff)
    {
        // Integer division counts whole pairs only, so with an odd length the last character is
        // not summed and is the first byte overwritten by the checksum.
        ushort num = (ushort)(strlen((sbyte*)szBuff) / 2);
        ushort result;
        if (num == 0)
        {
            result = 23;
        }
        else
        {
            byte* ptr = szBuff;
            ushort num2 = 0;
            // Post-decrement loop: the test reads the count before it drops, so it runs exactly
            // num times and leaves ptr just past the last summed pair, where the checksum goes.
            while (true)
            {
                ushort num3 = num;
                num -= 1;
                if (num3 == 0)
                {
                    break;
                }
                num2 = (ushort)(num2 + HexDigitToValue(*ptr) * 16);
                ptr++;
                num2 += HexDigitToValue(*ptr);
                ptr++;
            }
            // Negating makes data plus checksum add up to zero in the low byte, the test
            // VerifyHexChecksum applies. Example: a sum of 44 (0x2C) gives 0xFFD4, so ValueToHexDigit gets 13
            // and then 4.
            num2 = (ushort)(-num2);
            *ptr = ValueToHexDigit((ushort)((num2 & 240U) / 16U));
            ptr++;
            *ptr = ValueToHexDigit((ushort)(num2 & 15U));
            ptr++;
            *(sbyte*)ptr = 0;
            result = 0;
        }
        return result;
    }
    /// <summary>
    /// Checks a string written by AppendHexChecksum. It reads the last two characters as the stored
    /// checksum, adds the data pairs in front of them, and expects the low byte to be zero. On
    /// success it cuts the checksum off by writing the terminator where it began. A mismatch
    /// returns 25 and leaves the buffer as it was. An empty string returns 23.
    /// </summary>
    internal static unsafe ushort VerifyHexChecksum(byte* szBuff)
    {
        ushort num = (ushort)strlen((sbyte*)szBuff);
        byte* ptr;
        ushort result;
        if (num == 0)
        {
            result = 23;
        }
        else
        {
            // The stored checksum seeds the running sum, so a correct message ends at a multiple
            // of 256. Example: data summing to 0x2C plus a stored 0xD4 gives 0x100.
            ushort num2 = (ushort)(HexDigitToValue(szBuff[num - 2]) * 16 + HexDigitToValue(szBuff[num - 1]));
            // Drops the two checksum characters before counting data pairs, so the loop below
            // stops exactly where the checksum starts.
            num = (ushort)((num - 2) / 2);
            ptr = szBuff;
            while (true)
            {
                ushort num3 = num;
                num -= 1;
                if (num3 == 0)
                {
                    break;
                }
                num2 = (ushort)(num2 + HexDigitToValue(*ptr) * 16);
                ptr++;
                num2 += HexDigitToValue(*ptr);
                ptr++;
            }
            // Only the low byte is compared because the checksum was made from the low byte alone.
            // Carries above bit 7 from long messages do not matter.
            if ((num2 & 255U) != 0U)
            {
                result = 25;
            }
            else
            {
                *(sbyte*)ptr = 0;
                result = 0;
            }
        }
        return result;
    }
    /// <summary>
    /// Maps a value record to an absolute address written through lAddr, returning 0. Unknown types
    /// or suffixes return 27 and leave lAddr unwritten. The array type is shifted down by one, so
    /// case k handles type k+1. Type 4 has no case and falls to the error.
    /// </summary>
    internal static unsafe ushort GetValueAddress(val_rec pVal, int* lAddr)
    {
        ushort result;
        int type = pVal.get_array_type();
        type--;
        // Most cases are base plus index times 4. Example: type 1, index 7 gives ol + 28.
        switch (type)
        {
            case 0:
                *lAddr = (int)ol + pVal.get_array_index() * 4;
                break;
            case 1:
                *lAddr = (int)oj + pVal.get_array_index() * 4;
                break;
            case 2:
                *lAddr = (int)ok + pVal.get_array_index() * 4;
                break;
            case 4:
                *lAddr = (int)oi + pVal.get_array_index() * 4;
                break;
            case 5:
                *lAddr = (int)og + pVal.get_array_index() * 4;
                break;
            case 6:
                *lAddr = (int)oh + pVal.get_array_index() * 4;
                break;
            case 7:
                *lAddr = (int)op + pVal.get_array_index() * 4;
                break;
            case 8:
                *lAddr = (int)oq + pVal.get_array_index() * 4;
                break;
            case 9:
                *lAddr = (int)os + pVal.get_array_index() * 4;
                break;
            // Type 11 uses 32-byte records. No suffix or "dn" is offset 0, "on" 4, "rg" 8 and
            // "cur" 12. "tar" (16) and "rem" (20) are accepted only when NewTimerType() is true.
            // Suffixes are matched ignoring case. Example: index 3 with "CUR" gives oo + 96 + 12 =
            // oo + 108.
            case 10:
                if (!pVal.hasSuffixStr() || string.Compare(pVal.get_SuffixStr(), "dn", true) == 0)
                {
                    *lAddr = (int)oo + pVal.get_array_index() * 32;
                }
                else if (string.Compare(pVal.get_SuffixStr(), "on", true) == 0)
                {
                    *lAddr = (int)oo + pVal.get_array_index() * 32 + 4;
                }
                else if (string.Compare(pVal.get_SuffixStr(), "rg", true) == 0)
                {
                    *lAddr = (int)oo + pVal.get_array_index() * 32 + 8;
                }
                else if (string.Compare(pVal.get_SuffixStr(), "cur", true) == 0)
                {
                    *lAddr = (int)oo + pVal.get_array_index() * 32 + 12;
                }
                else if (NewTimerType() && string.Compare(pVal.get_SuffixStr(), "tar", true) == 0)
                {
                    *lAddr = (int)oo + pVal.get_array_index() * 32 + 16;
                }
                else
                {
                    if (!NewTimerType() || string.Compare(pVal.get_SuffixStr(), "rem", true) != 0)
                    {
                        result = 27;
                        return result;
                    }
                    *lAddr = (int)oo + pVal.get_array_index() * 32 + 20;
                }
                break;
            // Type 12 uses 20-byte records and accepts only dn, on, rg and cur at offsets 0 to 12.
            // Any other suffix returns 27.
            case 11:
                if (!pVal.hasSuffixStr() || string.Compare(pVal.get_SuffixStr(), "dn", true) == 0)
                {
                    *lAddr = (int)om + pVal.get_array_index() * 20;
                }
                else if (string.Compare(pVal.get_SuffixStr(), "on", true) == 0)
                {
                    *lAddr = (int)om + pVal.get_array_index() * 20 + 4;
                }
                else if (string.Compare(pVal.get_SuffixStr(), "rg", true) == 0)
                {
                    *lAddr = (int)om + pVal.get_array_index() * 20 + 8;
                }
                else
                {
                    if (string.Compare(pVal.get_SuffixStr(), "cur", true) != 0)
                    {
                        result = 27;
                        return result;
                    }
                    *lAddr = (int)om + pVal.get_array_index() * 20 + 12;
                }
                break;
            case 12:
                *lAddr = (int)ob + pVal.get_array_index() * 4;
                break;
            case 13:
                *lAddr = (int)oc + pVal.get_array_index() * 4;
                break;
            case 14:
                *lAddr = (int)od + pVal.get_array_index() * 4;
                break;
            // Type 16 is the one stride not fixed here: it comes from getTimerByteSize(), so
            // records at this base change size with that setting.
            case 15:
                *lAddr = (int)oa + pVal.get_array_index() * getTimerByteSize();
                break;
            case 16:
                *lAddr = (int)nz + pVal.get_array_index() * 4;
                break;
            default:
                result = 27;
                return result;
        }
        result = 0;
        return result;
    }
    /// <summary>
    /// Clears my before ending the connection and zeroes the handle, so a second call passes 0 to
    /// EndNetConnect. Always returns 0.
    /// </summary>
    internal static ushort ClosePort()
    {
        my = false;
        EndNetConnect(ne);
        ne = 0U;
        return 0;
    }
    /// <summary>
    /// When my is set, mx is held true across Sleep(500) before closing. my is read again after the
    /// wait, and ClosePort runs only if it is still true then. Nothing happens when my is false.
    /// </summary>
    internal static void CarefullyClosePort()
    {
        if (my)
        {
            mx = true;
            Sleep(500U);
            mx = false;
        }
        if (my)
        {
            ClosePort();
        }
    }
    /// <summary>
    /// Splits a seconds count into 365-day years at byte 0, days as a 16-bit value at offset 6,
    /// then hours, minutes and seconds at bytes 1 to 3. Each step divides and keeps the remainder
    /// for the next field. Example: 90061 is 0 years, 1 day, 1 hour, 1 minute, 1 second. Leap days
    /// are not counted, and a year count above 127 does not fit the signed byte.
    /// </summary>
    internal static unsafe void SecondsToTimeRec(time_rec* pTimeVal, uint ulVal)
    {
        *(sbyte*)pTimeVal = (sbyte)(ulVal / 31536000U);
        uint num = ulVal % 31536000U;
        *(short*)((byte*)pTimeVal + 6) = (short)(num / 86400U);
        num %= 86400U;
        *((sbyte*)pTimeVal + 1) = (sbyte)(num / 3600U);
        num %= 3600U;
        *((sbyte*)pTimeVal + 2) = (sbyte)(num / 60U);
        num %= 60U;
        *((sbyte*)pTimeVal + 3) = (sbyte)num;
    }
    /// <summary>
    /// Reverses SecondsToTimeRec using the same offsets and factors. Fields are read as unsigned,
    /// so a record from SecondsToTimeRec converts back to the same total while each field fits its
    /// width.
    /// </summary>
    internal static unsafe uint TimeRecToSeconds(time_rec* pTimeVal)
    {
        return *(byte*)pTimeVal * 31536000U + *(ushort*)((byte*)pTimeVal + 6) * 86400U + *((byte*)pTimeVal + 1) * 3600U + *((byte*)pTimeVal + 2) * 60U + *((byte*)pTimeVal + 3);
    }
    /// <summary>
    /// Rewrites two zero-terminated lists of 8-byte entries in place. A list ends at the first
    /// entry whose first int is zero. The second int holds a tag in its top byte and an index in
    /// its low 20 bits, and it is replaced with base plus index times the tag's stride. Tag 0
    /// entries stay as they are. An unknown tag returns 27 at once, so entries before it stay
    /// converted and later ones do not.
    /// </summary>
    internal static unsafe ushort ConvertEntriesToAddresses(entry* epProg, entry* epLoad)
    {
        while (*(int*)epProg != 0)
        {
            // Top byte only (mask 0xFF000000). Example: 570425344 is 0x22000000, so an entry of
            // 0x22000005 has tag 0x22000000 and index 5 and becomes ob + 20.
            uint num = (uint)(*(int*)((byte*)epProg + 4) & -16777216);
            uint num2 = (uint)(*(int*)((byte*)epProg + 4) & 1048575);
            if (num == 0U)
            {
            }
            else if (num == 268435456U)
            {
                *(int*)((byte*)epProg + 4) = (int)of + (int)num2 * 8;
            }
            else if (num == 536870912U)
            {
                *(int*)((byte*)epProg + 4) = (int)od + (int)num2 * 4;
            }
            else if (num == 553648128U)
            {
                *(int*)((byte*)epProg + 4) = (int)oc + (int)num2 * 4;
            }
            else if (num == 570425344U)
            {
                *(int*)((byte*)epProg + 4) = (int)ob + (int)num2 * 4;
            }
            else if (num == 587202560U)
            {
                *(int*)((byte*)epProg + 4) = (int)oa + (int)num2 * getTimerByteSize();
            }
            else if (num == 805306368U)
            {
                *(int*)((byte*)epProg + 4) = (int)os + (int)num2 * 4;
            }
            else if (num == 822083584U)
            {
                *(int*)((byte*)epProg + 4) = (int)oq + (int)num2 * 4;
            }
            else if (num == 838860800U)
            {
                *(int*)((byte*)epProg + 4) = (int)op + (int)num2 * 4;
            }
            else if (num == 855638016U)
            {
                // Bits 20 to 23 (mask 0xF00000) select a field inside the 32-byte record. The
                // offsets match GetValueAddress's type-11 layout: codes 0 and 0x400000 give 0,
                // 0x500000 gives 4 and 0x600000 gives 8.
                uint num3 = (uint)(*(int*)((byte*)epProg + 4) & 15728640);
                if (num3 == 0U || num3 == 4194304U)
                {
                    *(int*)((byte*)epProg + 4) = (int)oo + (int)num2 * 32;
                }
                else if (num3 == 5242880U)
                {
                    *(int*)((byte*)epProg + 4) = (int)oo + (int)num2 * 32 + 4;
                }
                else if (num3 == 6291456U)
                {
                    *(int*)((byte*)epProg + 4) = (int)oo + (int)num2 * 32 + 8;
                }
                else if (Module1.NewTimerType())
                {
                    // Codes 0x200000 (offset 12) and 0x700000 (offset 20) are accepted only when
                    // NewTimerType() is true. Without it, any code other than the first three
                    // returns 27.
                    if (num3 == 2097152U)
                    {
                        *(int*)((byte*)epProg + 4) = (int)oo + (int)num2 * 32 + 12;
                    }
                    else if (num3 == 3145728U)
                    {
                        // This code only reports the error. The entry keeps its encoded value and
                        // the walk goes on.
                        SystemError_Message("Unexpected case in LLtoAddr (tar_code)");
                    }
                    else
                    {
                        if (num3 != 7340032U)
                        {
                            return 27;
                        }
                        *(int*)((byte*)epProg + 4) = (int)oo + (int)num2 * 32 + 20;
                    }
                }
                else
                {
                    return 27;
                }
            }
            else if (num == 872415232U)
            {
                // Same field codes for the 20-byte records at om. Only offsets 0, 4, 8 and 12
                // exist, so codes other than 0, 0x400000, 0x500000 and 0x600000 must be 0x200000
                // or the call returns 27.
                uint num3 = (uint)(*(int*)((byte*)epProg + 4) & 15728640);
                if (num3 == 0U || num3 == 4194304U)
                {
                    *(int*)((byte*)epProg + 4) = (int)om + (int)num2 * 20;
                }
                else if (num3 == 5242880U)
                {
                    *(int*)((byte*)epProg + 4) = (int)om + (int)num2 * 20 + 4;
                }
                else if (num3 == 6291456U)
                {
                    *(int*)((byte*)epProg + 4) = (int)om + (int)num2 * 20 + 8;
                }
                else
                {
                    if (num3 != 2097152U)
                    {
                        return 27;
                    }
                    *(int*)((byte*)epProg + 4) = (int)om + (int)num2 * 20 + 12;
                }
            }
            else if (num == 1073741824U)
            {
                *(int*)((byte*)epProg + 4) = (int)ol + (int)num2 * 4;
            }
            else if (num == 1090519040U)
            {
                *(int*)((byte*)epProg + 4) = (int)ok + (int)num2 * 4;
            }
            else if (num == 1107296256U)
            {
                *(int*)((byte*)epProg + 4) = (int)oj + (int)num2 * 4;
            }
            else if (num == 1342177280U)
            {
                *(int*)((byte*)epProg + 4) = (int)oi + (int)num2 * 4;
            }
            else if (num == 1358954496U)
            {
                *(int*)((byte*)epProg + 4) = (int)oh + (int)num2 * 4;
            }
            else if (num == 1375731712U)
            {
                *(int*)((byte*)epProg + 4) = (int)og + (int)num2 * 4;
            }
            else if (num == 1610612736U)
            {
                *(int*)((byte*)epProg + 4) = (int)nx + (int)num2 * 4;
            }
            else if (num == 1627389952U)
            {
                *(int*)((byte*)epProg + 4) = (int)nv + (int)num2 * 4;
            }
            else if (num == 1644167168U)
            {
                *(int*)((byte*)epProg + 4) = (int)nt + (int)num2 * 4;
            }
            else if (num == 1660944384U)
            {
                *(int*)((byte*)epProg + 4) = (int)nr + (int)num2 * 4;
            }
            else if (num == 1677721600U)
            {
                *(int*)((byte*)epProg + 4) = (int)np + (int)num2 * 4;
            }
            else if (num == 1694498816U)
            {
                *(int*)((byte*)epProg + 4) = (int)nn + (int)num2 * 4;
            }
            else
            {
                if (num != 1879048192U)
                {
                    return 27;
                }
                *(int*)((byte*)epProg + 4) = (int)nm + (int)num2 * 4;
            }
            // Steps one 8-byte entry. The loop test reads the first int of the next entry to find
            // the terminator.
            epProg = (entry*)((byte*)epProg + 8);
        }
        // The load list accepts fewer tags than the program list, and tag 603979776 maps to nz
        // here only. Timer and counter tags here always take field offset 0, because bits 20 to 23
        // are not read.
        while (*(int*)epLoad != 0)
        {
            uint num = (uint)(*(int*)((byte*)epLoad + 4) & -16777216);
            uint num2 = (uint)(*(int*)((byte*)epLoad + 4) & 1048575);
            if (num == 0U)
            {
            }
            else if (num == 855638016U)
            {
                *(int*)((byte*)epLoad + 4) = (int)oo + (int)num2 * 32;
            }
            else if (num == 872415232U)
            {
                *(int*)((byte*)epLoad + 4) = (int)om + (int)num2 * 20;
            }
            else if (num == 553648128U)
            {
                *(int*)((byte*)epLoad + 4) = (int)oc + (int)num2 * 4;
            }
            else if (num == 587202560U)
            {
                *(int*)((byte*)epLoad + 4) = (int)oa + (int)num2 * getTimerByteSize();
            }
            else if (num == 603979776U)
            {
                *(int*)((byte*)epLoad + 4) = (int)nz + (int)num2 * 4;
            }
            else if (num == 822083584U)
            {
                *(int*)((byte*)epLoad + 4) = (int)oq + (int)num2 * 4;
            }
            else if (num == 1090519040U)
            {
                *(int*)((byte*)epLoad + 4) = (int)ok + (int)num2 * 4;
            }
            else if (num == 1358954496U)
            {
                *(int*)((byte*)epLoad + 4) = (int)oh + (int)num2 * 4;
            }
            else if (num == 1610612736U)
            {
                *(int*)((byte*)epLoad + 4) = (int)nx + (int)num2 * 4;
            }
            else if (num == 1627389952U)
            {
                *(int*)((byte*)epLoad + 4) = (int)nv + (int)num2 * 4;
            }
            else if (num == 1644167168U)
            {
                *(int*)((byte*)epLoad + 4) = (int)nt + (int)num2 * 4;
            }
            else if (num == 1660944384U)
            {
                *(int*)((byte*)epLoad + 4) = (int)nr + (int)num2 * 4;
            }
            else if (num == 1677721600U)
            {
                *(int*)((byte*)epLoad + 4) = (int)np + (int)num2 * 4;
            }
            else if (num == 1694498816U)
            {
                *(int*)((byte*)epLoad + 4) = (int)nn + (int)num2 * 4;
            }
            else
            {
                if (num != 1879048192U)
                {
                    return 27;
                }
                *(int*)((byte*)epLoad + 4) = (int)nm + (int)num2 * 4;
            }
            epLoad = (entry*)((byte*)epLoad + 8);
        }
        return 0;
    }
    /// <summary>
    /// Counts runs of consecutive records with a nonzero set value and charges 12 bytes per run,
    /// whatever the run's length. Example: set values 0,1,1,0,1 make two runs, giving 24.
    /// </summary>
    internal static int GetSetRangeBytes(val_rec[] tbl, int numvals)
    {
        int num = 0;
        int num2 = -1;
        // The loop runs one step past the last record (i == numvals) so a run reaching the end of
        // the table is closed and counted.
        for (int i = 0; i <= numvals; i++)
        {
            if (i < numvals && tbl[i].get_set() != (int)Program.Ladder.ValRec.Clear)
            {
                if (num2 == -1)
                {
                    num2 = i;
                }
            }
            else
            {
                if (num2 >= 0)
                {
                    num += 12;
                }
                num2 = -1;
            }
        }
        return num;
    }
    /// <summary>
    /// Returns 0 unless LLisRedundant(). Otherwise it is a fixed 12 bytes plus the run cost of
    /// eight tables. The set values must come from a fresh marking pass after init_set_used, or
    /// stale runs are counted.
    /// </summary>
    internal static int GetRedundantDataSize()
    {
        int num = 0;
        int result;
        if (!Module1.LLisRedundant())
        {
            result = 0;
        }
        else
        {
            num += 12;
            num += Module1.GetSetRangeBytes(LLData.pLLData.ll_b_ValRecs, LLData.pLLData.ll_b_Cnt);
            num += Module1.GetSetRangeBytes(LLData.pLLData.ll_i_ValRecs, LLData.pLLData.ll_i_Cnt);
            num += Module1.GetSetRangeBytes(LLData.pLLData.ll_r_ValRecs, LLData.pLLData.ll_r_Cnt);
            num += Module1.GetSetRangeBytes(LLData.pLLData.ll_t_ValRecs, LLData.pLLData.ll_t_Cnt);
            num += Module1.GetSetRangeBytes(LLData.pLLData.ll_c_ValRecs, LLData.pLLData.ll_c_Cnt);
            num += Module1.GetSetRangeBytes(LLData.pLLData.mw_b_ValRecs, LLData.pLLData.mw_b_Cnt);
            num += Module1.GetSetRangeBytes(LLData.pLLData.mw_i_ValRecs, LLData.pLLData.mw_i_Cnt);
            num += Module1.GetSetRangeBytes(LLData.pLLData.mw_r_ValRecs, LLData.pLLData.mw_r_Cnt);
            result = num;
        }
        return result;
    }
    /// <summary>
    /// Makes the A or B address block current. 2 selects B and any other value selects A, while nk
    /// keeps the raw argument. Ten 4-byte fields are copied in order into of through nl and the
    /// load revision. GetValueAddress and ConvertEntriesToAddresses read these bases, so this must
    /// run before them.
    /// </summary>
    internal static unsafe void SelectAddresses(int iAorB)
    {
        nk = iAorB;
        Addresses* ptr;
        if (iAorB == 2)
        {
            ptr = pB_Addresses;
        }
        else
        {
            ptr = pA_Addresses;
        }
        of = (uint)(*(int*)ptr);
        oe = (uint)(*(int*)((byte*)ptr + 4));
        od = (uint)(*(int*)((byte*)ptr + 8));
        oc = (uint)(*(int*)((byte*)ptr + 12));
        ob = (uint)(*(int*)((byte*)ptr + 16));
        oa = (uint)(*(int*)((byte*)ptr + 20));
        nz = (uint)(*(int*)((byte*)ptr + 24));
        nm = (uint)(*(int*)((byte*)ptr + 28));
        nl = (uint)(*(int*)((byte*)ptr + 32));
        setLoadRev((uint)(*(int*)((byte*)ptr + (int)AddrIdx.REV * 4)));
    }
    /// <summary>
    /// Writes the current bases and LoadRev() at the offsets SelectAddresses reads, so storing into
    /// a block and then selecting it gives the same values back.
    /// </summary>
    internal static unsafe void StoreAddresses(Addresses* pAddresses)
    {
        *(int*)pAddresses = (int)of;
        *(int*)((byte*)pAddresses + 4) = (int)oe;
        *(int*)((byte*)pAddresses + 8) = (int)od;
        *(int*)((byte*)pAddresses + 12) = (int)oc;
        *(int*)((byte*)pAddresses + 16) = (int)ob;
        *(int*)((byte*)pAddresses + 20) = (int)oa;
        *(int*)((byte*)pAddresses + 24) = (int)nz;
        *(int*)((byte*)pAddresses + 28) = (int)nm;
        *(int*)((byte*)pAddresses + 32) = (int)nl;
        *(int*)((byte*)pAddresses + (int)AddrIdx.REV * 4) = (int)LoadRev();
    }
    /// <summary>
    /// Scans from the end for the last record with an array name and returns its index plus one, or
    /// 0 when none has a name. Unnamed gaps below it are counted. Example: five records named only
    /// at 0 and 2 give 3. The next four methods do the same for the i, b, t and c tables.
    /// </summary>
    internal static uint GetUsedConsRCount()
    {
        for (int i = LLData.pLLData.cons_r_Cnt - 1; i >= 0; i--)
        {
            if (LLData.pLLData.cons_r_ValRecs[i].hasArrayName())
            {
                return (uint)(i + 1);
            }
        }
        return 0U;
    }
    internal static uint GetUsedConsICount()
    {
        for (int i = LLData.pLLData.cons_i_Cnt - 1; i >= 0; i--)
        {
            if (LLData.pLLData.cons_i_ValRecs[i].hasArrayName())
            {
                return (uint)(i + 1);
            }
        }
        return 0U;
    }
    internal static uint GetUsedConsBCount()
    {
        for (int i = LLData.pLLData.cons_b_Cnt - 1; i >= 0; i--)
        {
            if (LLData.pLLData.cons_b_ValRecs[i].hasArrayName())
            {
                return (uint)(i + 1);
            }
        }
        return 0U;
    }
    internal static uint GetUsedConsTCount()
    {
        for (int i = LLData.pLLData.cons_t_Cnt - 1; i >= 0; i--)
        {
            if (LLData.pLLData.cons_t_ValRecs[i].hasArrayName())
            {
                return (uint)(i + 1);
            }
        }
        return 0U;
    }
    internal static uint GetUsedConsCCount()
    {
        for (int i = LLData.pLLData.cons_c_Cnt - 1; i >= 0; i--)
        {
            if (LLData.pLLData.cons_c_ValRecs[i].hasArrayName())
            {
                return (uint)(i + 1);
            }
        }
        return 0U;
    }
    /// <summary>
    /// Visits every rung after begin_Rung, which is never passed itself, and hands each rung's
    /// first instruction to arx along with func, p2 and p3 unchanged.
    /// </summary>
    internal static unsafe void ForEachInstruction(delegate*<clsInstruction, int, val_rec, val_rec, void> func, val_rec p2, val_rec p3)
    {
        rung_rec next = null;
        for (next = LLData.pLLData.begin_Rung.getNext_rung(); next != null; next = next.getNext_rung())
        {
            Module1.arx(func, next.getRung_firstinst(), p2, p3);
        }
    }
    /// <summary>
    /// Compares by reference, not by value. A parameter pointing at either record is re-pointed at
    /// the other, and any other parameter is left alone.
    /// </summary>
    internal static void SwapInstValRec(clsInstruction inst, int iParam, val_rec pGlobalSwap1, val_rec pGlobalSwap2)
    {
        if (object.ReferenceEquals(inst.getInstValRec(iParam), pGlobalSwap1))
        {
            inst.setInstValRec(iParam, pGlobalSwap2);
        }
        else if (object.ReferenceEquals(inst.getInstValRec(iParam), pGlobalSwap2))
        {
            inst.setInstValRec(iParam, pGlobalSwap1);
        }
    }
    /// <summary>
    /// After the names are exchanged, every instruction parameter that referred to one record is
    /// switched to the other. This walks every rung, so the cost grows with program size.
    /// </summary>
    internal static unsafe void SwapConstantNames(val_rec[] cons_val_recs, int Index1, int Index2)
    {
        val_rec.swap_array_names(cons_val_recs[Index1], cons_val_recs[Index2]);
        Module1.ForEachInstruction(&SwapInstValRec, cons_val_recs[Index1], cons_val_recs[Index2]);
    }
    /// <summary>
    /// Moves the constant this parameter uses to the slot at the matching cursor, exchanging
    /// values, names and instruction references with whatever was there. The cursor then advances.
    /// Type 13 uses the float table and types 14 and 15 the int tables. Other types change nothing.
    /// Example: cursor 2 and index 5 swap slots 2 and 5, and the cursor becomes 3.
    /// </summary>
    internal static unsafe void CompactConstant(clsInstruction inst, int iParam, int* GlobalRCurIndex, int* GlobalICurIndex, int* GlobalBCurIndex)
    {
        int array_index = inst.getInstValRec(iParam).get_array_index();
        int type = inst.getInstValRec(iParam).get_array_type();
        switch (type)
        {
            case (int)Program.Ladder.ArrayData.Cons_r_array:
                // When the constant is already at the cursor nothing is swapped, but the cursor
                // still advances so the next constant lands in the following slot.
                if (*GlobalRCurIndex != array_index)
                {
                    float num = *(float*)((byte*)LLData.pLLData.cons_r_Vals + *GlobalRCurIndex * 4);
                    *(float*)((byte*)LLData.pLLData.cons_r_Vals + *GlobalRCurIndex * 4) = *(float*)((byte*)LLData.pLLData.cons_r_Vals + array_index * 4);
                    *(float*)((byte*)LLData.pLLData.cons_r_Vals + array_index * 4) = num;
                    // Runs after the value swap so the name and every instruction reference move
                    // to the slot the value now occupies.
                    Module1.SwapConstantNames(LLData.pLLData.cons_r_ValRecs, array_index, *GlobalRCurIndex);
                }
                (*GlobalRCurIndex)++;
                break;
            case (int)Program.Ladder.ArrayData.Cons_i_array:
                if (*GlobalICurIndex != array_index)
                {
                    int num2 = *(int*)((byte*)LLData.pLLData.cons_i_Vals + *GlobalICurIndex * 4);
                    *(int*)((byte*)LLData.pLLData.cons_i_Vals + *GlobalICurIndex * 4) = *(int*)((byte*)LLData.pLLData.cons_i_Vals + array_index * 4);
                    *(int*)((byte*)LLData.pLLData.cons_i_Vals + array_index * 4) = num2;
                    Module1.SwapConstantNames(LLData.pLLData.cons_i_ValRecs, array_index, *GlobalICurIndex);
                }
                (*GlobalICurIndex)++;
                break;
            case (int)Program.Ladder.ArrayData.Cons_b_array:
                if (*GlobalBCurIndex != array_index)
                {
                    int num3 = *(int*)((byte*)LLData.pLLData.cons_b_Vals + *GlobalBCurIndex * 4);
                    *(int*)((byte*)LLData.pLLData.cons_b_Vals + *GlobalBCurIndex * 4) = *(int*)((byte*)LLData.pLLData.cons_b_Vals + array_index * 4);
                    *(int*)((byte*)LLData.pLLData.cons_b_Vals + array_index * 4) = num3;
                    Module1.SwapConstantNames(LLData.pLLData.cons_b_ValRecs, array_index, *GlobalBCurIndex);
                }
                (*GlobalBCurIndex)++;
                break;
        }
    }
    /// <summary>
    /// No bounds check. rg must be a valid index for theComp_dn_mov_cnt, and InitDnMovLists
    /// prepares entries 0 through 8.
    /// </summary>
    internal static int getDnMovCnt(int rg)
    {
        return LLData.pLLData.theComp_dn_mov_cnt[rg];
    }
    internal static val_rec getDnMovRoot(int rg)
    {
        return LLData.pLLData.theComp_dn_mov_root[rg];
    }
    /// <summary>
    /// Resets slots 0 to 8: counts go to -1, and root and last to null. Every mr_b, mr_r and mr_i
    /// record also gets a dn index of -1 and no next link, so lists built later do not pick up old
    /// links.
    /// </summary>
    internal static void InitDnMovLists()
    {
        for (int i = 8; i >= 0; i--)
        {
            LLData.pLLData.theComp_dn_mov_cnt[i] = -1;
            LLData.pLLData.theComp_dn_mov_root[i] = null;
            LLData.pLLData.theComp_dn_mov_last[i] = null;
        }
        int num = 0;
        while (num < LLData.pLLData.mr_b_Cnt)
        {
            LLData.pLLData.mr_b_ValRecs[num].set_dn_index(-1);
            LLData.pLLData.mr_b_ValRecs[num].set_dn_mov_next(null);
            num++;
        }
        num = 0;
        while (num < LLData.pLLData.mr_r_Cnt)
        {
            LLData.pLLData.mr_r_ValRecs[num].set_dn_index(-1);
            LLData.pLLData.mr_r_ValRecs[num].set_dn_mov_next(null);
            num++;
        }
        num = 0;
        while (num < LLData.pLLData.mr_i_Cnt)
        {
            LLData.pLLData.mr_i_ValRecs[num].set_dn_index(-1);
            LLData.pLLData.mr_i_ValRecs[num].set_dn_mov_next(null);
            num++;
        }
    }
    /// <summary>
    /// Clears the used flag and the set value on every record, including records chained through
    /// getNextSuffixValRec in the mw_i, ll_i, ll_t and ll_c tables. GetSetRangeBytes and
    /// FindUnmatchedLatch read these set values.
    /// </summary>
    internal static void init_set_used()
    {
        // The mw loops run through Cnt inclusive, so those arrays must hold Cnt+1 entries. The ll
        // loops below stop before Cnt.
        for (int i = 0; i <= LLData.pLLData.mw_b_Cnt; i++)
        {
            LLData.pLLData.mw_b_ValRecs[i].set_used(false);
            LLData.pLLData.mw_b_ValRecs[i].set_set((int)Program.Ladder.ValRec.Clear);
        }
        for (int i = 0; i <= LLData.pLLData.mw_r_Cnt; i++)
        {
            LLData.pLLData.mw_r_ValRecs[i].set_used(false);
            LLData.pLLData.mw_r_ValRecs[i].set_set((int)Program.Ladder.ValRec.Clear);
        }
        for (int i = 0; i <= LLData.pLLData.mw_i_Cnt; i++)
        {
            LLData.pLLData.mw_i_ValRecs[i].set_used(false);
            LLData.pLLData.mw_i_ValRecs[i].set_set((int)Program.Ladder.ValRec.Clear);
            if (LLData.pLLData.mw_i_ValRecs[i].hasNextSuffixValRec())
            {
                for (val_rec val_rec = LLData.pLLData.mw_i_ValRecs[i].getNextSuffixValRec(); val_rec != null; val_rec = val_rec.getNextSuffixValRec())
                {
                    val_rec.set_used(false);
                    val_rec.set_set((int)Program.Ladder.ValRec.Clear);
                }
            }
        }
        for (int i = 0; i < LLData.pLLData.ll_b_Cnt; i++)
        {
            LLData.pLLData.ll_b_ValRecs[i].set_used(false);
            LLData.pLLData.ll_b_ValRecs[i].set_set((int)Program.Ladder.ValRec.Clear);
        }
        for (int i = 0; i < LLData.pLLData.ll_r_Cnt; i++)
        {
            LLData.pLLData.ll_r_ValRecs[i].set_used(false);
            LLData.pLLData.ll_r_ValRecs[i].set_set((int)Program.Ladder.ValRec.Clear);
        }
        for (int i = 0; i < LLData.pLLData.ll_i_Cnt; i++)
        {
            val_rec val_rec2 = LLData.pLLData.ll_i_ValRecs[i];
            val_rec2.set_used(false);
            val_rec2.set_set((int)Program.Ladder.ValRec.Clear);
            if (val_rec2.hasNextSuffixValRec())
            {
                for (val_rec val_rec = val_rec2.getNextSuffixValRec(); val_rec != null; val_rec = val_rec.getNextSuffixValRec())
                {
                    val_rec.set_used(false);
                    val_rec.set_set((int)Program.Ladder.ValRec.Clear);
                }
            }
        }
        for (int i = 0; i < LLData.pLLData.ll_t_Cnt; i++)
        {
            val_rec val_rec2 = LLData.pLLData.ll_t_ValRecs[i];
            val_rec2.set_used(false);
            val_rec2.set_set((int)Program.Ladder.ValRec.Clear);
            if (val_rec2.hasNextSuffixValRec())
            {
                for (val_rec val_rec = val_rec2.getNextSuffixValRec(); val_rec != null; val_rec = val_rec.getNextSuffixValRec())
                {
                    val_rec.set_used(false);
                    val_rec.set_set((int)Program.Ladder.ValRec.Clear);
                }
            }
        }
        for (int i = 0; i < LLData.pLLData.ll_c_Cnt; i++)
        {
            val_rec val_rec2 = LLData.pLLData.ll_c_ValRecs[i];
            val_rec2.set_used(false);
            val_rec2.set_set((int)Program.Ladder.ValRec.Clear);
            if (val_rec2.hasNextSuffixValRec())
            {
                for (val_rec val_rec = val_rec2.getNextSuffixValRec(); val_rec != null; val_rec = val_rec.getNextSuffixValRec())
                {
                    val_rec.set_used(false);
                    val_rec.set_set((int)Program.Ladder.ValRec.Clear);
                }
            }
        }
    }
    /// <summary>
    /// The bool is marshalled as one byte. Reports only the first record found: mw_b from index 1
    /// through mw_b_Cnt, then ll_b from 0. It sends one Error_Message, stores the record through
    /// pReturn and returns true. Otherwise it stores null and returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FindUnmatchedLatch(val_rec* pReturn)
    {
        for (int i = 1; i <= LLData.pLLData.mw_b_Cnt; i++)
        {
            val_rec val_rec = LLData.pLLData.mw_b_ValRecs[i];
            // Set value 2 is reported as latched without an unlatch, and 3 as the reverse. Other
            // nonzero values are not reported.
            if (val_rec.get_set() == (int)Program.Ladder.ValRec.Set || val_rec.get_set() == (int)Program.Ladder.ValRec.Unset)
            {
                string text = "";
                if (val_rec.get_set() == (int)Program.Ladder.ValRec.Set)
                {
                    text = string.Format("{0} was latched but not unlatched!", val_rec.get_ArrayName());
                }
                if (val_rec.get_set() == (int)Program.Ladder.ValRec.Unset)
                {
                    text = string.Format("{0} was unlatched but not latched!", val_rec.get_ArrayName());
                }
                Error_Message(text);
                *pReturn = val_rec;
                return true;
            }
        }
        for (int i = 0; i < LLData.pLLData.ll_b_Cnt; i++)
        {
            val_rec val_rec = LLData.pLLData.ll_b_ValRecs[i];
            if (val_rec.get_set() == (int)Program.Ladder.ValRec.Set || val_rec.get_set() == (int)Program.Ladder.ValRec.Unset)
            {
                string text = "";
                if (val_rec.get_set() == (int)Program.Ladder.ValRec.Set)
                {
                    text = string.Format("{0} was latched but not unlatched!", val_rec.get_ArrayName());
                }
                if (val_rec.get_set() == (int)Program.Ladder.ValRec.Unset)
                {
                    text = string.Format("{0} was unlatched but not latched!", val_rec.get_ArrayName());
                }
                Error_Message(text);
                *pReturn = val_rec;
                return true;
            }
        }
        *pReturn = null;
        return false;
    }
}
