/*
 * [check] Placeholder: the search and the completeness check.
 */
using System;

partial class Module1
{
    internal static unsafe bool do_search_string(sbyte* SearchStr, bool bOutputOnly, bool bInvokeDialog) { throw new NotImplementedException("[check]"); }
    internal static int completeness_check() { throw new NotImplementedException("[check]"); }
}
