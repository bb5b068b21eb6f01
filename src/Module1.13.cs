/*
 * [link] Placeholder: the controller link and loading, running and stopping programs A and B.
 */
using System;

partial class Module1
{
    internal static void EndNetConnect(uint nSocket) { if (nSocket != 0) throw new NotImplementedException("[link]"); }
    internal static unsafe int send(uint nSocket, sbyte* szPacket, int iStrLen, int flags) { throw new NotImplementedException("[link]"); }
    internal static bool GetCtrlPgmRdyInfo() { throw new NotImplementedException("[link]"); }
    internal static bool PrepareToLoad() { throw new NotImplementedException("[link]"); }
    internal static bool LoadLL(int iAorB) { throw new NotImplementedException("[link]"); }
    internal static bool RunLL(int iAorB) { throw new NotImplementedException("[link]"); }
    internal static bool StopLL() { throw new NotImplementedException("[link]"); }
}

namespace LL2
{
    public partial class DlgLoadRunProgram
    {
        private string RevToStr(uint rev) { throw new NotImplementedException("[link]"); }
    }
}
