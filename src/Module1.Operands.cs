/*
 * Helper routines for the ladder-logic editor that connect the shared operand tables in
 * LLData.pLLData to the instruction-parameter dialog, the instruction tree and the controller
 * settings. Operand records are found by array type and index, checked against per-type ranges, or
 * chained as suffix records, and constant slots are handed out first-free. Entered text is parsed
 * into constants in an order set by the instruction's permissions and output type. Callbacks
 * passed to TraverseAllInsts mark how outputs use their records, collect counter names and find
 * timer targets. Instructions are numbered and searched by walking right chains first and then
 * startbranch down chains.
 */
using System;
using System.Windows.Forms;

internal partial class Module1
{
    #region Ladder Editor Functions

    /// <summary>
    /// Offers the dn, rg and on suffixes of the counter records whose set state is 0, scanning from
    /// index 0 across ll_c_Cnt entries; the two flags are the reverse of the Set variants.
    /// </summary>
    internal static void AddAllUnSetBoolCounterLLSuffixVals( LL2.DlgInstrValues dlg, int iParam )
    {
        AddBoolSuffixVals( dlg, iParam, LLData.pLLData.ll_c_ValRecs, 0u, (uint)LLData.pLLData.ll_c_Cnt, false, true );
    }

    /// <summary>
    /// Offers the dn, rg and on suffixes of the timer records whose set state is nonzero, over
    /// indexes 0..ll_t_Cnt-1; only the final two flags differ from
    /// AddAllUnSetBoolTimerLLSuffixVals.
    /// </summary>
    internal static void AddAllSetBoolTimerLLSuffixVals( LL2.DlgInstrValues dlg, int iParam )
    {
        AddBoolSuffixVals( dlg, iParam, LLData.pLLData.ll_t_ValRecs, 0u, (uint)LLData.pLLData.ll_t_Cnt, true, false );
    }

    internal static void AddAllUnSetBoolTimerLLSuffixVals( LL2.DlgInstrValues dlg, int iParam )
    {
        AddBoolSuffixVals( dlg, iParam, LLData.pLLData.ll_t_ValRecs, 0u, (uint)LLData.pLLData.ll_t_Cnt, false, true );
    }

    /// <summary>
    /// Adds to the combo every boolean record whose set state equals iLatchType, mw records first
    /// and then ll records. It stops at the first add that returns a negative index, and it returns
    /// 0 in every case.
    /// </summary>
    internal static int AddUnMatchedLatchedVals( LL2.DlgInstrValues dlg, int iParam, int iLatchType )
    {
        int i;
        val_rec pValRec = null;

        // The mw arrays are scanned from 1 through mw_b_Cnt inclusive, which matches the 1-based
        // range IsValidArrayIndex accepts for them; the ll loop below is 0-based.
        for ( i = 1; i <= LLData.pLLData.mw_b_Cnt; i++ )
        {
            pValRec = LLData.pLLData.mw_b_ValRecs[i];
            if ( pValRec.get_set() == iLatchType )
            {
                if ( dlg.InstrParamAddComboItem( iParam, MakeCBNameString( pValRec ), pValRec ) < 0 )
                {
                    return 0;
                }
            }
        }

        for ( i = 0; i < LLData.pLLData.ll_b_Cnt; i++ )
        {
            pValRec = LLData.pLLData.ll_b_ValRecs[i];
            if ( pValRec.get_set() == iLatchType )
            {
                if ( dlg.InstrParamAddComboItem( iParam, MakeCBNameString( pValRec ), pValRec ) < 0 )
                {
                    return 0;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// TraverseAllInsts callback. For each instruction of the wanted type that has an operand 0, it
    /// adds that operand's name to the shared dialog's combo, so each name appears once however
    /// many instructions use it.
    /// </summary>
    internal static void AddCountCmds( clsInstruction inst, int traverseSearchCountCmdsInstType, int traverseSearchCountCmdsiParam )
    {
        string s = null;
        val_rec pValRec = null;
        
        if ( inst.getInst_type() == traverseSearchCountCmdsInstType && inst.getInstValRec(0) != null )
        {
            pValRec = inst.getInstValRec(0);
            s = MakeCBNameString( pValRec );
            // The exact-match search is what keeps out duplicates; a record used by three
            // instructions still gives one entry.
            if ( LL2.DlgInstrValues.pDlgInstrValues.InstrParamFindStringExact( traverseSearchCountCmdsiParam, s ) < 0 )
            {
                LL2.DlgInstrValues.pDlgInstrValues.InstrParamAddComboItem( traverseSearchCountCmdsiParam, s, pValRec );
            }
        }
    }

    /// <summary>
    /// Adds only the first record in state Clear and returns its combo name. It returns an empty
    /// string when all ll_cnt records are already marked, so callers can test for "" and know
    /// nothing was added.
    /// </summary>
    internal static string AddNextUnSetLLVal( LL2.DlgInstrValues dlg, int iParam, val_rec[] ll_val_recs, int ll_cnt )
    {
        int index;
        string pString = null;

        for ( index = 0; index < ll_cnt; index++ )
        {
            if ( ll_val_recs[index].get_set() == (int)Program.Ladder.ValRec.Clear ) /* == 0 */
            {
                pString = MakeCBNameString( ll_val_recs[index] );
                dlg.InstrParamAddComboItem( iParam, pString , ll_val_recs[index] );
                return pString;
            }
        }
        return "";
    }

    /// <summary>
    /// Makes sure the dialog instruction's operand 0 appears in its combo and selects it. A missing
    /// entry is inserted at position 0. The result is the selected index, or -1 when the
    /// instruction has no operand 0 or the insert fails.
    /// </summary>
    internal static int AddAndSelectCurInstVal( LL2.DlgInstrValues dlg )
    {
        int index, iParam = 0;
        string s = null;
        val_rec pValRec = null;

        index = -1;

        if ( dlg.getDlgInst().hasInstValRec( iParam ) == false )
        {
            return -1;
        }
        pValRec = dlg.getDlgInst().getInstValRec( iParam );
        s = MakeCBNameString( pValRec );
        if ( s != null )
        {
            index = dlg.InstrParamFindStringExact( iParam, s );
            if ( index < 0 )
            {
                index = dlg.InstrParamInsertComboItem( iParam, 0, s, pValRec );
            }
            if ( index >= 0 )
            {
                dlg.InstrParamSetSelected( iParam, index );
            }
        }
        return index;
    }

    /// <summary>
    /// TraverseAllInsts callback that records how an output instruction uses its operand 0. Latch
    /// and unlatch keep track of each other, so a record that is both latched and unlatched ends up
    /// as Update. For example, a record is first latched and becomes Set; a later unlatch sees Set
    /// and changes it to Update. Every other output type sets Used, which overwrites any earlier
    /// latch state.
    /// </summary>
    internal static void MarkInstSet( clsInstruction inst )
    {
        val_rec pValRec = null;

        // Input instructions and instructions without an operand are skipped, so their records
        // keep the state init_set_used gave them.
        if ( inst.hasInstValRec(0) && inst.isOutputInst() )
        {
            pValRec = inst.getInstValRec(0);
            switch ( inst.getInst_type() )
            {
            case (int)LLData.inst.latch :
                if ( pValRec.get_set() == (int)Program.Ladder.ValRec.Unset  /* 3 */ || pValRec.get_set() == (int)Program.Ladder.ValRec.Update /* 4 */ )
                {
                    pValRec.set_set( (int)Program.Ladder.ValRec.Update /* 4 */ );
                }
                else
                {
                    pValRec.set_set( (int)Program.Ladder.ValRec.Set /* 2 */ );
                }
                break;
            
            case (int)LLData.inst.unlatch :
                if ( pValRec.get_set() == (int)Program.Ladder.ValRec.Set /* 2 */ || pValRec.get_set() == (int)Program.Ladder.ValRec.Update /* 4 */ )
                {
                    pValRec.set_set( (int)Program.Ladder.ValRec.Update /* 4 */ );
                }
                else
                {
                    pValRec.set_set( (int)Program.Ladder.ValRec.Unset /* 3 */ );
                }
                break;
            
            default :
                pValRec.set_set( (int)Program.Ladder.ValRec.Used /* 1 */ );
                break;
            }
        }
    }

    /// <summary>
    /// init_set_used must run before the traversal, because MarkInstSet derives each new state from
    /// the current one.
    /// </summary>
    internal static unsafe void MarkSet()
    {
        init_set_used();
        TraverseAllInsts( ( delegate*<clsInstruction, void>)&MarkInstSet );
    }

    /// <summary>
    /// TraverseAllInsts callback. When operand 0 matches the given array type and index, operand 1
    /// is written through the out pointer and qm is set. Every later match overwrites the value
    /// written earlier.
    /// </summary>
    internal static unsafe void FindTimerTargetValRec( clsInstruction inst, int traverseSearchArrayType, int traverseSearchArrayIndex, val_rec* traverseSearchTmrTargetValRec)
    {
        if (
            inst.hasInstValRec(0) &&
            inst.getInstValRec(0).get_array_index() == traverseSearchArrayIndex &&
            inst.getInstValRec(0).get_array_type() == traverseSearchArrayType &&
            inst.hasInstValRec(1))
        {
            *traverseSearchTmrTargetValRec = inst.getInstValRec(1);
            qm = true;
        }
    }

    /// <summary>
    /// Removes a ':' suffix and trims the part before it, so "Tmr1 : DN" gives "Tmr1". Text with no
    /// colon, or with a colon at position 0, is returned unchanged and untrimmed.
    /// </summary>
    internal static string StripSuffix( string s )
    {
	    int i = s.IndexOf(':');
	    if (i > 0)
	    {
		    s = s.Substring(0, i).Trim();
	    }

        return s;
    }

    /// <summary>
    /// Takes a display name from entries of the form "name @ operand". The trimmed text before the
    /// first '@' goes to UpdateDisplayNm with the record's current useDisplayName flag. Empty
    /// entries, constants and entries without '@' return false and leave the record unchanged.
    /// </summary>
    internal static unsafe bool CheckAddDisplayNm( sbyte* szEntry, val_rec pValRec )
    {
        string s = null;

        if ( szEntry == null || strlen( szEntry ) == 0 )
        {
            return false;
        }

        if ( bIsConstant( szEntry ) )
        {
            return false;
        }

        s = new string(szEntry);

        int i = s.IndexOf('@');
        if ( i < 0 )
        {
            return false;
        }
        s = s.Substring( 0, i );
        s = s.Trim();
        return UpdateDisplayNm( pValRec, s, pValRec.useDisplayName(), true );
    }

    /// <summary>
    /// Thin wrapper over the CRT _ctime32_s, which formats *_Time into a buffer of _SizeInBytes
    /// bytes. The result is its error code, with 0 meaning success.
    /// </summary>
    internal static unsafe int CTime32( sbyte* _Buffer, uint _SizeInBytes, int* _Time )
    {
        return _ctime32_s( _Buffer, _SizeInBytes, _Time );
    }

    /// <summary>
    /// Opens the load/run dialog only after GetCtrlPgmRdyInfo succeeds. Edit/monitor configuration
    /// is re-enabled only when the dialog returns OK, and only then does the method return true.
    /// </summary>
    internal static bool DoLoadRunStopDlg()
    {
        LL2.DlgLoadRunProgram flDlg = null;

        if ( !GetCtrlPgmRdyInfo() )
        {
            return false;
        }

        flDlg = new LL2.DlgLoadRunProgram();

        DialogResult rtnVal = flDlg.ShowDialog();
        flDlg.Dispose();
        if ( rtnVal != DialogResult.OK )
        {
            return false;
        }

        LLFormEnableEditMonitorModeConfiguration();
        return true;
    }

    /// <summary>
    /// Fills the port dialog from the current settings and writes the edited values back. Only
    /// Cancel discards the edits; any other dialog result stores all four settings and returns
    /// true.
    /// </summary>
    internal static bool GetPortInfo()
    {
        LL2.DlgPortConfig dlgPortConfig = null;

        dlgPortConfig = new LL2.DlgPortConfig();
        dlgPortConfig.setControlApplicationTimeStampLabel(getControlApplicationDateStamp());
        dlgPortConfig.setRemoteIPAddr(getRmtAddr());
        dlgPortConfig.setPortNumber(getNetPort());
        dlgPortConfig.setPortTimeOut(getTimeOut());
        dlgPortConfig.setReqRetries(getRequestRetries());

        if ( dlgPortConfig.ShowDialog() == DialogResult.Cancel )
        {
            dlgPortConfig.Dispose();
            return false;
        }
        setRmtAddr(dlgPortConfig.getRemoteIPAddr());
        setNetPort(dlgPortConfig.getPortNumber());
        setTimeOut((uint)dlgPortConfig.getPortTimeOut());
        setRequestRetries((uint)dlgPortConfig.getReqRetries());
        dlgPortConfig.Dispose();
        // The next request connects to the controller now named.
        ClosePort();
        return true;
    }

    /// <summary>
    /// Throttles the permission check. GetTickCount counts milliseconds, so atc() runs at most once
    /// every 120000 ms, which is two minutes. In between, the method returns true without checking.
    /// </summary>
    internal static bool PeriodicallyCheckPermission()
    {
        tl = GetTickCount();

        if ( tl - tk > 120000 )
        {
            // tk is updated before atc() runs, so a failing check is not repeated until another
            // full interval has passed.
            tk = tl;
            return atc();
        }

        return true;
    }

    #endregion

    #region Ladder New LMD Functions

    /// <summary>
    /// Hands out the first integer-constant slot that has no array name. When all cons_i_Cnt slots
    /// are named, it shows an error and returns null, so callers must handle null.
    /// </summary>
    internal static val_rec GetUnusedIntConstant()
    {
        int i;

        for (i = 0; i < LLData.pLLData.cons_i_Cnt; i++)
        {
            if (!LLData.pLLData.cons_i_ValRecs[i].hasArrayName())
            {
                return LLData.pLLData.cons_i_ValRecs[i];
            }
        }

        SystemError_Message( "Too many Integer Constants used in application" );
        return null;
    }

    /// <summary>
    /// Same first-free search as GetUnusedIntConstant, applied to the real-constant table.
    /// </summary>
    internal static val_rec GetUnusedRealConstant()
    {
        int i;

        for (i = 0; i < LLData.pLLData.cons_r_Cnt; i++)
        {
            if (!LLData.pLLData.cons_r_ValRecs[i].hasArrayName())
            {
                return LLData.pLLData.cons_r_ValRecs[i];
            }
        }

        SystemError_Message( "Too many Real Constants used in application" );
        return null;
    }

    /// <summary>
    /// Same first-free search over the boolean-constant table; it also returns null after the error
    /// message when the table is full.
    /// </summary>
    internal static val_rec GetUnusedBoolConstant()
    {
        int i;

        for (i = 0; i < LLData.pLLData.cons_b_Cnt; i++)
        {
            if (!LLData.pLLData.cons_b_ValRecs[i].hasArrayName())
            {
                return LLData.pLLData.cons_b_ValRecs[i];
            }
        }

        SystemError_Message( "Too many Boolean Constants used in application" );
        return null;
    }

    /// <summary>
    /// Maps a location letter and a type letter to an ArrayData code. For example, ('l','t') gives
    /// Ll_t_array. Only the 'l' location accepts 't' and 'c'. Any other pair, such as ('r','t'),
    /// gives Noarray.
    /// </summary>
    internal static int get_arraytype(sbyte loc, sbyte type)
    {
        if ( loc == 'r' )
        {
            switch ( type )
            {
            case (sbyte)'b' :
                return (int)Program.Ladder.ArrayData.Mr_b_array;
            case (sbyte)'r' :
                return (int)Program.Ladder.ArrayData.Mr_r_array;
            case (sbyte)'i' :
                return (int)Program.Ladder.ArrayData.Mr_i_array;
            }
        }
        else if ( loc == 'l' )
        {
            switch ( type )
            {
            case (sbyte)'b' :
                return (int)Program.Ladder.ArrayData.Ll_b_array;
            case (sbyte)'i' :
                return (int)Program.Ladder.ArrayData.Ll_i_array;
            case (sbyte)'r' :
                return (int)Program.Ladder.ArrayData.Ll_r_array;
            case (sbyte)'t' :
                return (int)Program.Ladder.ArrayData.Ll_t_array;
            case (sbyte)'c' :
                return (int)Program.Ladder.ArrayData.Ll_c_array;
            }
        }
        else if ( loc == 'w' )
        {
            switch ( type )
            {
            case (sbyte)'b' :
                return (int)Program.Ladder.ArrayData.Mw_b_array;
            case (sbyte)'r' :
                return (int)Program.Ladder.ArrayData.Mw_r_array;
            case (sbyte)'i' :
                return (int)Program.Ladder.ArrayData.Mw_i_array;
            }
        }

        return (int)Program.Ladder.ArrayData.Noarray;
    }

    /// <summary>
    /// Indexes the chosen table directly, with no range check, so arrayindex must meet the
    /// IsValidArrayIndex rules, including the 1-based mw tables. Types not listed, such as Noarray,
    /// return null.
    /// </summary>
    internal static val_rec find_val_rec( int arraytype, int arrayindex )
    {
        switch ( arraytype )
        {
        case (int)Program.Ladder.ArrayData.Mr_b_array :
            return LLData.pLLData.mr_b_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Mr_r_array :
            return LLData.pLLData.mr_r_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Mr_i_array :
            return LLData.pLLData.mr_i_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Mw_b_array :
            return LLData.pLLData.mw_b_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Mw_r_array :
            return LLData.pLLData.mw_r_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Mw_i_array :
            return LLData.pLLData.mw_i_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Ll_r_array :
            return LLData.pLLData.ll_r_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Ll_i_array :
            return LLData.pLLData.ll_i_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Ll_b_array :
            return LLData.pLLData.ll_b_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Ll_t_array :
            return LLData.pLLData.ll_t_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Ll_c_array :
            return LLData.pLLData.ll_c_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Cons_r_array :
            return LLData.pLLData.cons_r_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Cons_i_array :
            return LLData.pLLData.cons_i_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Cons_b_array :
            return LLData.pLLData.cons_b_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Cons_t_array :
            return LLData.pLLData.cons_t_ValRecs[arrayindex];
        case (int)Program.Ladder.ArrayData.Cons_c_array :
            return LLData.pLLData.cons_c_ValRecs[arrayindex];
        }
        return null;
    }

    /// <summary>
    /// The location-specific permission (MR, MW or LL) is checked first. If it fails, any-form is
    /// accepted, and new-time form is accepted only when NewTimerType() holds. Constant and unknown
    /// array types return false at once and never reach these fallbacks.
    /// </summary>
    internal static bool IsOperEditFormAllowed( int arraytype, clsInstruction inst, int iParam )
    {
        switch ( arraytype )
        {
        case (int)Program.Ladder.ArrayData.Mr_b_array :
        case (int)Program.Ladder.ArrayData.Mr_r_array :
        case (int)Program.Ladder.ArrayData.Mr_i_array :
            if ( inst.isOperEditMRFormAllowed( iParam ) )
            {
                return true;
            }
            break;

        case (int)Program.Ladder.ArrayData.Mw_b_array :
        case (int)Program.Ladder.ArrayData.Mw_r_array :
        case (int)Program.Ladder.ArrayData.Mw_i_array :
            if ( inst.isOperEditMWFormAllowed( iParam ) )
            {
                return true;
            }
            break;

        case (int)Program.Ladder.ArrayData.Ll_r_array :
        case (int)Program.Ladder.ArrayData.Ll_i_array :
        case (int)Program.Ladder.ArrayData.Ll_b_array :
        case (int)Program.Ladder.ArrayData.Ll_t_array :
        case (int)Program.Ladder.ArrayData.Ll_c_array :
            if ( inst.isOperEditLLFormAllowed( iParam ) )
            {
                return true;
            }
            break;

        default :
            return false;
        }

        if ( inst.isOperEditAnyFormAllowed( iParam ) )
        {
            return true;
        }
        else if ( NewTimerType() && inst.isOperEditNewTimeFormAllowed( iParam ) )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Range rules per table. mr indexes must be below the count and the record must have a moe
    /// name. ll and cons indexes run from 0 up to Cnt-1. mw indexes run from 1 through Cnt
    /// inclusive, so with mw_b_Cnt 8, indexes 1..8 pass and 0 fails. Negative indexes always fail.
    /// </summary>
    internal static bool IsValidArrayIndex( int arraytype, int arrayindex )
    {
        if ( arrayindex < 0 )
        {
            return false;
        }
        else if ( arraytype == (int)Program.Ladder.ArrayData.Mr_b_array )
        {
            if ( arrayindex < LLData.pLLData.mr_b_Cnt && LLData.pLLData.mr_b_ValRecs[arrayindex].hasMoeName() )
            {
                return true;
            }
        }
        else if ( arraytype == (int)Program.Ladder.ArrayData.Mr_r_array )
        {
            if ( arrayindex < LLData.pLLData.mr_r_Cnt && LLData.pLLData.mr_r_ValRecs[arrayindex].hasMoeName() )
            {
                return true;
            }
        }
        else if ( arraytype == (int)Program.Ladder.ArrayData.Mr_i_array )
        {
            if ( arrayindex < LLData.pLLData.mr_i_Cnt && LLData.pLLData.mr_i_ValRecs[arrayindex].hasMoeName() )
            {
                return true;
            }
        }
        else if ( arraytype == (int)Program.Ladder.ArrayData.Ll_b_array )
        {
            if ( arrayindex < LLData.pLLData.ll_b_Cnt )
            {
                return true;
            }
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Ll_r_array )
        {
            if ( arrayindex < LLData.pLLData.ll_r_Cnt )
            {
                return true;
            }
        }
        else if ( arraytype == (int)Program.Ladder.ArrayData.Ll_i_array )
        {
            if ( arrayindex < LLData.pLLData.ll_i_Cnt )
            {
                return true;
            }
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Ll_t_array )
        {
            if ( arrayindex < LLData.pLLData.ll_t_Cnt )
            {
                return true;
            }
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Ll_c_array )
        {
            if ( arrayindex < LLData.pLLData.ll_c_Cnt )
            {
                return true;
            }
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Cons_b_array )
        {
            if ( arrayindex < LLData.pLLData.cons_b_Cnt )
            {
                return true;
            }
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Cons_r_array )
        {
            if ( arrayindex < LLData.pLLData.cons_r_Cnt )
            {
                return true;
            }
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Cons_i_array )
        {
            if ( arrayindex < LLData.pLLData.cons_i_Cnt )
            {
                return true;
            }
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Cons_t_array )
        {
            if ( arrayindex < LLData.pLLData.cons_t_Cnt )
            {
                return true;
            }
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Cons_c_array )
        {
            if ( arrayindex < LLData.pLLData.cons_c_Cnt )
            {
                return true;
            }
        }       
        else if ( arrayindex < 1 )
        {
            return false;
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Mw_b_array )
        {
            if ( arrayindex <= LLData.pLLData.mw_b_Cnt )
            {
                return true;
            }
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Mw_r_array )
        {
            if ( arrayindex <= LLData.pLLData.mw_r_Cnt )
            {
                return true;
            }
        }        
        else if ( arraytype == (int)Program.Ladder.ArrayData.Mw_i_array )
        {
            if ( arrayindex <= LLData.pLLData.mw_i_Cnt )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Walks the suffix chain that hangs off orig_rec and matches names of the form "base:suffix"
    /// without regard to case. orig_rec itself is never compared, and null means no suffix record
    /// exists yet.
    /// </summary>
    internal static val_rec find_suffix_val_rec( val_rec orig_rec, string suffix )
    {
        val_rec pValRec;
        string szTmp = null;

        pValRec = null;
        szTmp = orig_rec.get_ArrayName() + ":" + suffix;
        pValRec = orig_rec;

        while ( pValRec.hasNextSuffixValRec() )
        {
            pValRec = pValRec.getNextSuffixValRec();
            if ( string.Compare( pValRec.get_ArrayName(), szTmp, true ) == 0  /* 0 == exact_match */ )
            {
                return pValRec;
            }
        }
        return null;
    }

    /// <summary>
    /// Find-or-create version of find_suffix_val_rec. A second call with the same suffix returns
    /// the existing record instead of adding a duplicate.
    /// </summary>
    internal static unsafe val_rec FindOrAddSuffixValRec( val_rec orig_rec, sbyte* suffix )
    {
        val_rec pValRec, lastRec;
        string sVal = null;
        string arrayName = null;
    
        lastRec = null;
        pValRec = null;
        sVal = new string(suffix);
        arrayName = orig_rec.get_ArrayName() + ":" + sVal;
        lastRec = orig_rec;
        // The loop leaves lastRec on the tail of the chain, so a new record can be appended
        // without a second walk.
        while ( lastRec.hasNextSuffixValRec() )
        {
            lastRec = lastRec.getNextSuffixValRec();
            if ( string.Compare( lastRec.get_ArrayName(), arrayName, true ) == 0  /* 0 == exact_match */ )
            {
                return lastRec;
            }
        }

        // The new record takes the parent's array type, md type and index, so it addresses the
        // same operand with a suffix. Its display name, if the parent has one, gets the same
        // ":suffix".
        pValRec = alloc_val_rec( orig_rec.get_array_type(), orig_rec.get_md_type(), arrayName );
    
        pValRec.set_array_index( orig_rec.get_array_index() );
        pValRec.set_SuffixStr( sVal );
        pValRec.setSuffixParentValRec( orig_rec );
    
        if ( orig_rec.hasDisplayName() )
        {
            pValRec.set_DisplayName( orig_rec.get_DisplayName() + ":" + sVal );
        }
        pValRec.set_useDisplayName( orig_rec.useDisplayName() );
    
        lastRec.setNextSuffixValRec( pValRec );
        return pValRec;
    }

    /// <summary>
    /// A timer or counter operand at iParam is paired with the constant record at iParam+1 that has
    /// the same index in Cons_t or Cons_c. Other array types leave the instruction unchanged.
    /// </summary>
    internal static void setup_time_or_count_cons( clsInstruction inst, int iParam, int arraytype, int arrayindex )
    {
        if ( arraytype == (int)Program.Ladder.ArrayData.Ll_t_array )
        {
            inst.setInstValRec( iParam + 1, find_val_rec( (int)Program.Ladder.ArrayData.Cons_t_array, arrayindex ) );
        }
        else if ( arraytype == (int)Program.Ladder.ArrayData.Ll_c_array )
        {
            inst.setInstValRec( iParam + 1, find_val_rec( (int)Program.Ladder.ArrayData.Cons_c_array, arrayindex ) );
        }
    }

    /// <summary>
    /// Tries to read entry_str as a constant for operand iParam. It returns true when one parser
    /// accepts the text. error_msg[0] becomes true once a message has been shown, which tells
    /// callers not to report the failure again.
    /// </summary>
    internal static unsafe bool edit_constant(
        sbyte* entry_str,
        clsInstruction inst,
        int iParam,
        bool* error_msg,
        bool bTypeMustStaySame,
        int iOutType )
    {
        if ( !inst.isOperEditConstFormAllowed( iParam ) && !inst.isOperEditAnyFormAllowed( iParam ) )
        {
            return false;
        }

        /* rem numbers longer than 25 characters are not allowed, and not otherwise recognized, give an error message */
        if ( strlen( entry_str ) > 25 )
        {
            // Long text that does not start with a digit fails without a message, so the caller
            // can still read it some other way, for example as a name.
            if ( entry_str[0] >= '0' && entry_str[0] <= '9' )
            {
                Error_Message( inst.getOperPrompt( iParam ) + "  Constant string is too long." );
                error_msg[0] = true;
            }
            return false;
        }
        // When the operand must keep its type, only the parser for the current constant table is
        // tried. An integer entry the integer parser rejects without an error gets one more try
        // with the mask parser before "improperly formatted" is reported.
        if ( inst.hasInstValRec( iParam ) && bTypeMustStaySame )
        {
            switch ( inst.getInstValRec( iParam ).get_array_type() )
            {
            case (int)Program.Ladder.ArrayData.Cons_r_array :
                if ( atn( entry_str, inst, iParam, error_msg ) )
                {
                    return true;
                }
                break;
            case (int)Program.Ladder.ArrayData.Cons_i_array :
                if ( ato( entry_str, inst, iParam, error_msg ) )
                {
                    return true;
                }
                else if ( error_msg[0] == false )
                {
                    if ( atr( entry_str, inst, iParam, error_msg ) )
                    {
                        return true;
                    }
                    else
                    {
                        Error_Message( inst.getOperPrompt( iParam ) + "  Integer constant is improperly formatted." );
                        error_msg[0] = true;
                    }
                }
                break;
            case (int)Program.Ladder.ArrayData.Cons_b_array :
                if ( atm( entry_str, inst, iParam, error_msg ) )
                {
                    return true;
                }
                break;
            case (int)Program.Ladder.ArrayData.Cons_t_array :
                if ( atp( entry_str, inst, iParam, error_msg ) )
                {
                    return true;
                }
                break;
            case (int)Program.Ladder.ArrayData.Cons_c_array :
                if ( atq( entry_str, inst, iParam, error_msg ) )
                {
                    return true;
                }
                break;
            default :
                break;
            }
        }
        else
        {
            // For Int, Bool and Count outputs, real is tried before integer. For other outputs,
            // integer comes first, and a reported integer error ends the attempt. After that,
            // bool, time, count and mask are tried in that order, each only if the instruction
            // allows it.
            switch ( iOutType )
            {
            case (int)LLData.num.Int_LL_DATA :
            case (int)LLData.num.Bool_LL_DATA :
            case (int)LLData.num.Count_LL_DATA :
                if ( inst.isOperEditRealAllowed( iParam ) )
                {
                    if ( atn( entry_str, inst, iParam, error_msg ) )
                    {
                        return true;
                    }
                }
                if ( inst.isOperEditIntAllowed( iParam ) )
                {
                    if ( ato( entry_str, inst, iParam, error_msg ) )
                    {
                        return true;
                    }
                }
                break;
            default :
                if ( inst.isOperEditIntAllowed( iParam ) )
                {
                    if ( ato( entry_str, inst, iParam, error_msg ) )
                    {
                        return true;
                    }
                    else if ( error_msg[0] )
                    {
                        return false;
                    }
                }
                if ( inst.isOperEditRealAllowed( iParam ) )
                {
                    if ( atn( entry_str, inst, iParam, error_msg ) )
                    {
                        return true;
                    }
                }
                break;
            }
            if ( inst.isOperEditBoolAllowed( iParam ) )
            {
                if ( atm( entry_str, inst, iParam, error_msg ) )
                {
                    return true;
                }
            }
            if ( inst.isOperEditTimeAllowed( iParam ) )
            {
                if ( atp( entry_str, inst, iParam, error_msg ) )
                {
                    return true;
                }
            }
            if ( inst.isOperEditCountAllowed( iParam ) )
            {
                if ( atq( entry_str, inst, iParam, error_msg ) )
                {
                    return true;
                }
            }
            if ( inst.isOperEditMaskAllowed( iParam ) )
            {
                if ( atr( entry_str, inst, iParam, error_msg ) )
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Copies with strcpy_s into a destination assumed to hold 256 bytes. It returns the CRT error
    /// code; source text that does not fit is an error and is not truncated.
    /// </summary>
    internal static unsafe int CopyBufString( d.ag* _Dest, sbyte* _Source )
    {
        return strcpy_s( (sbyte*)_Dest, 256u, _Source );
    }

    /// <summary>
    /// Same copy as CopyBufString, but with a destination size of 10 bytes.
    /// </summary>
    internal static unsafe int CopyTimeZoneString( d.cr* _Dest, sbyte* _Source )
    {
        return strcpy_s( (sbyte*)_Dest, 10u, _Source );
    }

    /// <summary>
    /// Zeroes every field and returns the same pointer, so calls can be chained.
    /// </summary>
    internal static unsafe time_rec* InitTimeRec(time_rec* a)
    {
        a->hour = 0;
        a->min = 0;
        a->sec = 0;
        a->hund = 0;
        a->ticks = 0;
        a->time_base = 0;

        return a;
    }

    /// <summary>
    /// Zeroes the scalar fields and both embedded time records through InitTimeRec.
    /// </summary>
    internal static unsafe timer_rec* InitTimerRec(timer_rec* a)
    {
        a->tm_pre = 0;
        a->pfn_acc = 0;
        a->pfn_acc_ms = 0;

        InitTimeRec( &a->tm_pre_time_rec );

        a->pfn_acc_secs = 0;
        InitTimeRec( &a->pfn_acc_time_rec );

        return a;
    }

    /// <summary>
    /// Zeroes all counter fields and returns the pointer for chaining.
    /// </summary>
    internal static unsafe counter_rec* InitCounterRec(counter_rec* a)
    {
        a->counter = 0;
        a->count_max = 0;
        a->count_mask = 0;
        a->mask_mode = 0;
        a->rolling_count = 0;

        return a;
    }

    internal static bool MoeNameErrorDuringInstructionLoad()
    {
        return vx;
    }

    internal static bool ControlIsVer205orAbove()
    {
        return vw;
    }

    internal static bool NewTimerType()
    {
        return vv;
    }

    internal static int getTimerByteSize()
    {
        return vu;
    }

    /// <summary>
    /// Returns vt, which CountMrMoeNames sets to the number of mr boolean records that have a moe
    /// name. The value stays the same until CountMrMoeNames runs again.
    /// </summary>
    internal static int getTotal_mr_b_s()
    {
        return vt;
    }

    /// <summary>
    /// Returns vs, which CountMrMoeNames sets to the count of named mr real records.
    /// </summary>
    internal static int getTotal_mr_r_s()
    {
        return vs;
    }

    /// <summary>
    /// Returns vq, which CountMrMoeNames sets to the count of named mr integer records.
    /// </summary>
    internal static int getTotal_mr_i_s()
    {
        return vq;
    }

    /// <summary>
    /// Numbers instructions in preorder. Each instruction takes the next value of *i_num_ptr, the
    /// whole right chain is numbered next, and a startbranch's down chain is numbered only after
    /// that. For example, in A, S, B with S a startbranch over C, A gets 0, S gets 1, B gets 2 and
    /// C gets 3. Recursion depth grows with the length of the chain.
    /// </summary>
    internal static unsafe void NumberInsts( clsInstruction inst, int* i_num_ptr )
    {
        if ( inst == null )
        {
            return;
        }
        inst.setInst_inum( i_num_ptr[0]++ );
        NumberInsts( inst.getInst_right(), i_num_ptr );

        if ( inst.getInst_type() == (int)LLData.inst.startbranch )
        {
            NumberInsts( inst.getInst_down(), i_num_ptr );
        }
    }

    /// <summary>
    /// Returns 0 for null, which is also the number NumberInsts gives the first instruction when it
    /// starts from 0.
    /// </summary>
    internal static int GetInstNumber( clsInstruction inst )
    {
        if ( inst != null )
        {
            return inst.getInst_inum();
        }
        return 0;
    }

    /// <summary>
    /// Depth-first search that tries the right chain before the down link of every instruction, not
    /// only of startbranches. It returns the first instruction with the number, or null.
    /// </summary>
    internal static clsInstruction FindInstByNumber( clsInstruction inst, int i_num )
    {
        clsInstruction found = null;

        if ( inst == null )
        {
            return null;
        }
        if ( inst.getInst_inum() == i_num )
        {
            return inst;
        }
        found = FindInstByNumber( inst.getInst_right(), i_num );
        if ( found == null )
        {
            found = FindInstByNumber( inst.getInst_down(), i_num );
        }
        return found;
    }

    /// <summary>
    /// Creates a record that marks a name which did not resolve. The record is of type Unused_array
    /// with md type -1, its moe name is "NOT FOUND: " followed by the original text, and it keeps
    /// the given display name. It always returns true.
    /// </summary>
    internal static unsafe bool MakeNotFoundValRec( val_rec* ppValRec, sbyte* moe_str, sbyte* disp_str )
    {
        string moe = null, disp = null;
        ppValRec[0] = alloc_val_rec( (int)Program.Ladder.ArrayData.Unused_array, -1, "ERROR!!" );
        moe = "NOT FOUND: " + new string( moe_str );
        disp = new string(disp_str);
        ppValRec[0].set_MoeName(moe);
        ppValRec[0].set_DisplayName(disp);
        return true;
    }

    /// <summary>
    /// Recounts the named records in each mr table into vt, vs and vq, which the getTotal_mr_*
    /// getters return.
    /// </summary>
    internal static void CountMrMoeNames()
    {
        vt = 0;
        for ( int i = 0; i < LLData.pLLData.mr_b_Cnt; i++ )
        {
            if ( LLData.pLLData.mr_b_ValRecs[i].hasMoeName() )
            {
                vt++;
            }
        }
        vs = 0;
        for ( int i = 0; i < LLData.pLLData.mr_r_Cnt; i++ )
        {
            if ( LLData.pLLData.mr_r_ValRecs[i].hasMoeName() )
            {
                vs++;
            }
        }
        vq = 0;
        for ( int i = 0; i < LLData.pLLData.mr_i_Cnt; i++ )
        {
            if ( LLData.pLLData.mr_i_ValRecs[i].hasMoeName() )
            {
                vq++;
            }
        }
    }

    /// <summary>
    /// Starts a new application with a fresh monitor revision and flags it as changed since the
    /// last save.
    /// </summary>
    internal static void init_new_ll_app()
    {
        setMonRev(GetNewMonRev());
        setAppChangedSinceSave(true);
    }

    /* ========================================================================== */
/*    testcount -																 */
/*		test the count of the branch statements in the rungs.                 */
/* ========================================================================== */
    internal static clsInstruction testcount( rung_rec rung, clsInstruction firstinst )
    {
        clsInstruction curInst;
        int branchlevel;
        clsInstruction exit = null;

        clsInstruction rtnInst = null;

        curInst = null;

        branchlevel = 0;

        // Walks the rung left to right and recurses into each branch's down chain. The result of
        // each nested call is discarded.
        for ( curInst = firstinst; curInst != null; curInst = curInst.getInst_right() )
        {
            switch ( curInst.getInst_type() )
            {
            case (int)LLData.inst.startbranch :
                branchlevel++;
                rtnInst = testcount( rung, curInst.getInst_down() );
                break;
            case (int)LLData.inst.endbranch :
                branchlevel--;
                // An endbranch counts only when it is the last instruction of the walked chain;
                // that instruction is returned, otherwise the result is null.
                if ( curInst.getInst_right() == null )
                {
                    exit = curInst;
                }
                break;
            default :
                break;
            }
        }

        return exit;
    }

    /* ========================================================================== */
/*    testbalance -																 */
/*		test balance of the insts in rungs in ll program.                      */
/* ========================================================================== */
    internal static void testbalance()
    {
        rung_rec trung = null;

        // Starts after the begin_Rung sentinel and stops at end_Rung, so neither sentinel is
        // tested. Comment rungs have no instructions to walk.
        for ( trung = LLData.pLLData.begin_Rung.getNext_rung(); trung != null && trung != LLData.pLLData.end_Rung; trung = trung.getNext_rung() )
        {
            if ( trung.isCommentRung() ) continue;
            testcount( trung, trung.getRung_firstinst() );
        }
    }

    /// <summary>
    /// Stores the text between the first two double quotes of in_line as the control application
    /// stamp. It returns true when that text contains a ':'. The line must contain both quotes,
    /// because neither loop checks for the end of the string.
    /// </summary>
    internal static unsafe bool ReadControlApplicationDateStamp( sbyte* in_line )
    {
        int i;
        bool hasColon = false;

        /* Control Application:  11/20/2009 8:36:30 */

        while ( *in_line++ != '"' )	; /* increment to and past quote, "Control Application..." */

        /* now look for ending quote and check if contains last modified info */
        i = 0;
        // The search skips the first character after the opening quote, and the closing quote is
        // overwritten with 0 so the stamp ends there in the caller's buffer.
        while ( in_line[++i] != '"' )
        {
            if ( in_line[i] == ':' ) hasColon = true;
        }
        in_line[i] = 0;

        setszControlApplicationDateStamp(in_line);
        return hasColon;
    }

    /// <summary>
    /// Imports rungs from fptr, which is stored in vp, until aue returns false. Afterwards the
    /// cursor moves to the rung following the one that was current at the start, positioned on its
    /// first instruction, and the scroll range is updated.
    /// </summary>
    internal static unsafe bool ImportRungs( _iobuf* fptr )
    {
        rung_rec onRung = null;

        vp = fptr;

        onRung = LLData.pLLData.theScreen.getCur_rung();
        // Saving the current instruction on the starting rung lets that rung show the same
        // position when the user returns to it.
        onRung.setRung_saveDisplayInst( LLData.pLLData.theScreen.getCur_inst() );

        while ( aue( true, true ) )
        {		/* import each rung */
            ;
        }

        LLData.pLLData.theScreen.setCur_rung( onRung.getNext_rung() );
        LLData.pLLData.theScreen.getCur_rung().setRung_saveDisplayInst( LLData.pLLData.theScreen.getCur_rung().getRung_firstinst() );
        LLData.pLLData.theScreen.setCur_inst( LLData.pLLData.theScreen.getCur_rung().getRung_saveDisplayInst() );

        UpdateScrollRange();
        return true;
    }

    /// <summary>
    /// True only for registerType.ChildChild; the two checks below compare against ParentW and
    /// ChildW in the same way.
    /// </summary>
    internal static bool IsChildChildType( int type )
    {
        return type == (int)registerType.ChildChild ? true : false;
    }

    internal static bool IsParentWType( int type )
    {
        return type == (int)registerType.ParentW ? true : false;
    }

    internal static bool IsChildWType( int type )
    {
        return type == (int)registerType.ChildW ? true : false;
    }

    #endregion
}
