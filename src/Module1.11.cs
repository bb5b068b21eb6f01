/*
 * [files] Placeholder: reading rungs, the monitor revision of a new ladder and printing.
 */
using System;

partial class Module1
{
    internal static int amp, amz, ana, anc;
    internal static bool aue(bool b1, bool b2) { throw new NotImplementedException("[files]"); }
    internal static uint GetNewMonRev() { throw new NotImplementedException("[files]"); }
    internal static unsafe void print_ladder(sbyte* filename) { throw new NotImplementedException("[files]"); }
    internal static void awi() { throw new NotImplementedException("[files]"); }
    internal static void axm(x_ref head, clsInstruction inst, int rung_num) { throw new NotImplementedException("[files]"); }
    internal static void axp(x_ref node) { throw new NotImplementedException("[files]"); }
    internal static void axb(rung_rec rung) { throw new NotImplementedException("[files]"); }
    internal static void axe(bool fold) { throw new NotImplementedException("[files]"); }
    internal static void axg() { throw new NotImplementedException("[files]"); }
}
