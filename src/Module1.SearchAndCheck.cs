/*
 * Searches the ladder for a name and checks it for completeness. do_search_string keeps the last
 * search text in szSearchString, so Find Next repeats it without the dialog. completeness_check
 * marks the used and set flags of every value record and returns the codes LLData maps: 0 when
 * the ladder is complete, 1 when it fails, 2 when the "set more than once" warnings are listed in
 * DlgCCErrors.
 */
using System;
using System.Runtime.InteropServices;

partial class Module1
{
    /// <summary>
    /// The last search text, upper-cased by ayc, which is why it has ayc's 256 bytes.
    /// </summary>
    internal static d.ag szSearchString;
    /// <summary>
    /// Results of the completeness traversal: an instruction that refers to an error record, and
    /// an output that wrote a record already written.
    /// </summary>
    internal static bool bCCFailed;
    internal static bool bCCWarnings;

    /// <summary>
    /// A given SearchStr becomes the search text. With bInvokeDialog, or when nothing was searched
    /// yet, the search dialog asks for it, and the search starts at the current rung; without the
    /// dialog (Find Next) it starts at the rung after the current one, so a repeated search moves
    /// on. Instruction names are searched through axu, comment rungs only when check-comments is
    /// on and bOutputOnly is off. A hit is shown and gives true; otherwise the user is told and the
    /// result is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool do_search_string(sbyte* SearchStr, [MarshalAs(UnmanagedType.U1)] bool bOutputOnly, [MarshalAs(UnmanagedType.U1)] bool bInvokeDialog)
    {
        rung_rec rung;
        clsInstruction found_inst;
        string searchStr;
        string comment;
        bool bMatchWholeStr;

        fixed (d.ag* pSearch = &szSearchString)
        {
            sbyte* szSearch = (sbyte*)pSearch;
            if (SearchStr != null)
            {
                strcpy_s(szSearch, 256, SearchStr);
            }
            rung = LLData.pLLData.theScreen.getCur_rung();
            if (bInvokeDialog || *szSearch == 0)
            {
                // Cancel or an empty text ends the search without a message.
                if (!GetSearchStr(szSearch))
                {
                    return false;
                }
            }
            else
            {
                rung = rung.getNext_rung();
            }
            /* axu compares against upper-cased names */
            ayc(szSearch);
            searchStr = new string(szSearch);
            bMatchWholeStr = getMatchWholeString();

            if (rung == LLData.pLLData.begin_Rung)
            {
                rung = rung.getNext_rung();
            }
            for (; rung != null && rung != LLData.pLLData.end_Rung; rung = rung.getNext_rung())
            {
                if (rung.isCommentRung())
                {
                    if (!bOutputOnly && getCheckComments() && rung.hasCommentString())
                    {
                        comment = new string(rung.getCommentString()).ToUpper();
                        if ((String.Compare(comment, searchStr) == 0) || (bMatchWholeStr == false && comment.IndexOf(searchStr) >= 0))
                        {
                            MakeRungShow(rung);
                            return true;
                        }
                    }
                }
                else
                {
                    found_inst = null;
                    axu(rung.getRung_firstinst(), szSearch, ref found_inst, bMatchWholeStr, bOutputOnly);
                    if (found_inst != null)
                    {
                        MakeInstShow(found_inst, rung);
                        return true;
                    }
                }
            }
            TellUser(string.Format("\"{0}\" was not found.", searchStr), "Search");
            return false;
        }
    }

    /// <summary>
    /// TraverseAllInsts callback of completeness_check: an error record stops the walk, and every
    /// output marks its record set (and its other operands used).
    /// </summary>
    internal static void CCMarkInst(clsInstruction inst)
    {
        if (!CheckInstValRecs(inst))
        {
            bCCFailed = true;
            bStopTraverse = true;
        }
        else if (inst.isOutputInst() && inst.hasInstValRec(0) && !MarkOutputSet(inst))
        {
            bCCWarnings = true;
        }
    }

    /// <summary>
    /// MarkAllUsedValRecs clears every used and set flag (init_set_used) and marks the records the
    /// instructions read, so it runs before the outputs are marked set. An error record, a value
    /// read but never written and a latch without its unlatch each give an error message and 1
    /// (COMPLETENESS_CHECK_FAIL).
    /// </summary>
    internal static unsafe int completeness_check()
    {
        val_rec pValRec = null;

        InitCCWarningWnd();
        bCCFailed = false;
        bCCWarnings = false;
        MarkAllUsedValRecs();
        TraverseAllInsts(&CCMarkInst);
        if (bCCFailed)
        {
            return (int)LLData.CompletionCheckStatus.COMPLETENESS_CHECK_FAIL;
        }
        pValRec = FindUsedUnsetValRec();
        if (pValRec != null)
        {
            Error_Message(string.Format("{0} is used but never set!", MakeCBNameString(pValRec)));
            return (int)LLData.CompletionCheckStatus.COMPLETENESS_CHECK_FAIL;
        }
        if (FindUnmatchedLatch(&pValRec))
        {
            return (int)LLData.CompletionCheckStatus.COMPLETENESS_CHECK_FAIL;
        }
        if (bCCWarnings)
        {
            ShowMultSetWarningWnd();
            return (int)LLData.CompletionCheckStatus.COMPLETENESS_CHECK_HAS_WARNINGS;
        }
        return (int)LLData.CompletionCheckStatus.COMPLETENESS_CHECK_OK;
    }
}
