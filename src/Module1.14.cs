/*
 * [monitor] Placeholder: monitor mode, the value pages, tuning constants and locking booleans.
 */
using System;

partial class Module1
{
    internal static void EnterMonitorMode() { throw new NotImplementedException("[monitor]"); }
    internal static unsafe bool monitor_ll_val(sbyte type, bool bNewPage, int numlines, int first_i, int* last_i, int* iTotal) { throw new NotImplementedException("[monitor]"); }
    internal static unsafe bool monitor_ll_t_or_c(sbyte type, bool bNewPage, int numlines, int first_i, int* last_i, int* iTotal) { throw new NotImplementedException("[monitor]"); }
    internal static unsafe bool monitor_moe_read_val(sbyte type, bool bNewPage, int numlines, int first_i, int* last_i, int* iTotal) { throw new NotImplementedException("[monitor]"); }
    internal static unsafe bool monitor_moe_write_val(sbyte type, bool bNewPage, int numlines, int first_i, int* last_i, int* iTotal) { throw new NotImplementedException("[monitor]"); }
    internal static void do_bool_lock_menu(sbyte ch) { throw new NotImplementedException("[monitor]"); }
    internal static void avs(val_rec pValRec) { throw new NotImplementedException("[monitor]"); }
    internal static void axv(clsInstruction inst) { throw new NotImplementedException("[monitor]"); }
    internal static bool atc() { throw new NotImplementedException("[monitor]"); }
}
