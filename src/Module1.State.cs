/*
 * What the other Module1 files share and read: the C runtime calls they make (bound to msvcrt.dll
 * as Module1.ChecksAndLists.cs binds its own), the module start-up glue of Module1.cs, the
 * instruction walks that TraverseAllInsts and ForEachInstruction hand each rung to, and the plain
 * state fields that one routine sets and another reads: link and controller state, the base
 * addresses that SelectAddresses loads, the monitor and permission timers and the counts of the
 * load tables.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

partial class Module1
{
    [DllImport("msvcrt.dll", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void free(void* p0);
    [DllImport("msvcrt.dll", EntryPoint = "_strdup", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* _strdup(sbyte* p0);
    [DllImport("msvcrt.dll", EntryPoint = "strcat_s", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int strcat_s(sbyte* p0, uint p1, sbyte* p2);
    [DllImport("msvcrt.dll", EntryPoint = "memcpy_s", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int memcpy_s(void* p0, uint p1, void* p2, uint p3);
    [DllImport("msvcrt.dll", EntryPoint = "wcslen", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint wcslen(char* p0);
    [DllImport("msvcrt.dll", EntryPoint = "_time32", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _time32(int* p0);
    [DllImport("msvcrt.dll", EntryPoint = "_ctime32_s", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _ctime32_s(sbyte* p0, uint p1, int* p2);
    [DllImport("msvcrt.dll", EntryPoint = "exit", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern void exit(int p0);
    /// <summary>
    /// strchr and strstr of the C runtime.
    /// </summary>
    [DllImport("msvcrt.dll", EntryPoint = "strchr", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* azs(sbyte* p0, int p1);
    [DllImport("msvcrt.dll", EntryPoint = "strstr", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* azt(sbyte* p0, sbyte* p1);

    /// <summary>
    /// C++ operator new and delete for the unmanaged buffers the cross-reference code keeps.
    /// </summary>
    internal static unsafe void* @new(uint size)
    {
        return Marshal.AllocHGlobal((int)size).ToPointer();
    }

    internal static unsafe void delete(void* p)
    {
        Marshal.FreeHGlobal(new IntPtr(p));
    }

    internal static void Sleep(uint ms)
    {
        Thread.Sleep((int)ms);
    }

    internal static uint GetTickCount()
    {
        return (uint)Environment.TickCount;
    }

    /* module start-up glue */
    internal static int fj;
    internal static uint fx;
    internal static unsafe delegate*<void>* fy;
    internal static unsafe delegate*<void>* fz;
    internal static int ga;
    internal static int gb;
    internal static uint __exit_list_size_app_domain;
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    internal static unsafe void* _encode_pointer(void* p) { return p; }
    internal static unsafe void* _decode_pointer(int p) { return (void*)p; }

    /// <summary>
    /// Start-up work of the module: the exit lists.
    /// </summary>
    internal static unsafe void aov(f.LanguageSupport* support)
    {
        _initatexit_m();
        _initatexit_app_domain();
    }

    /// <summary>
    /// Runs on every cleanup: nothing is registered per call.
    /// </summary>
    internal static void aow() { }

    /// <summary>
    /// Last cleanup: drops the lock reference that start-up took.
    /// </summary>
    internal static void aoy()
    {
        if (IsLockInitialized()) ReleaseLock();
    }

    internal static void aza(string message, Exception inner)
    {
        throw new ModuleLoadException(message, inner);
    }

    internal static void azc(Exception inner, Exception nested)
    {
        throw new ModuleLoadException("The C++ module failed to unload.", (nested != null) ? nested : inner);
    }

    internal class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Keeps the lock object behind a GCHandle in ga; apl gives it back and apm frees it.
    /// </summary>
    internal static void apk(object value)
    {
        ga = (int)GCHandle.ToIntPtr(GCHandle.Alloc(value));
    }

    internal static object apl()
    {
        return (ga == 0) ? null : GCHandle.FromIntPtr(new IntPtr(ga)).Target;
    }

    internal static void apm()
    {
        GCHandle.FromIntPtr(new IntPtr(ga)).Free();
        ga = 0;
    }

    /* state that one routine sets and another reads */
    internal static bool bStopTraverse;
    internal static bool bTuneConstantOnly;
    internal static bool bUnlockedSinceScreenDraw;
    internal static int m_iScrollRange;
    internal static bool ahe, ahg, ahh;
    internal static bool mx, my;
    internal static uint mz, na;
    internal static int nb;
    internal static uint ne;
    internal static bool ng, nh, ni;
    internal static int nk;
    internal static uint nl, nm, nn, np, nr, nt, nv, nx, nz;
    internal static uint oa, ob, oc, od, oe, of, og, oh, oi, oj, ok, ol, om, oo, op, oq, os;
    internal static unsafe Addresses* pA_Addresses = (Addresses*)Marshal.AllocHGlobal(40);
    internal static unsafe Addresses* pB_Addresses = (Addresses*)Marshal.AllocHGlobal(40);
    internal static ushort usStatusPgmA, usStatusPgmB;
    internal static bool qm;
    internal static uint tk, tl;
    internal static int vq, vs, vt, vu = 32;
    internal static bool vv, vw, vx;
    internal static unsafe _iobuf* vp;

    internal enum OBC_CTL_STATUS : ushort { CTL_NOT_LOAD = 0, CTL_RUNNING = 2, CTL_SIMULATING = 3 }

    /// <summary>
    /// Calls func on inst, on the branch below a series instruction and on the rest of the row to
    /// the right, in that order, so a rung is visited from left to right.
    /// </summary>
    internal static unsafe void TraverseInstChain(clsInstruction inst, delegate*<clsInstruction, void> func)
    {
        for (; inst != null; inst = inst.getInst_right())
        {
            func(inst);
            if (inst.getInst_type() == clsInstruction.INST_SERIES)
                TraverseInstChain(inst.getInst_down(), func);
        }
    }

    internal static unsafe void TraverseInstChain(clsInstruction inst, delegate*<clsInstruction, int, int, void> func, int p2, int p3)
    {
        for (; inst != null; inst = inst.getInst_right())
        {
            func(inst, p2, p3);
            if (inst.getInst_type() == clsInstruction.INST_SERIES)
                TraverseInstChain(inst.getInst_down(), func, p2, p3);
        }
    }

    internal static unsafe void TraverseInstChain(clsInstruction inst, delegate*<clsInstruction, int, int, string, void> func, int p2, int p3, string p4)
    {
        for (; inst != null; inst = inst.getInst_right())
        {
            func(inst, p2, p3, p4);
            if (inst.getInst_type() == clsInstruction.INST_SERIES)
                TraverseInstChain(inst.getInst_down(), func, p2, p3, p4);
        }
    }

    /// <summary>
    /// The same walk as TraverseInstChain, calling func once for every operand slot that holds a
    /// record, with the slot number.
    /// </summary>
    internal static unsafe void arx(delegate*<clsInstruction, int, val_rec, val_rec, void> func, clsInstruction inst, val_rec p2, val_rec p3)
    {
        for (; inst != null; inst = inst.getInst_right())
        {
            for (int iParam = 0; iParam < inst.getNumInstrAndParams(); iParam++)
            {
                if (inst.hasInstValRec(iParam)) func(inst, iParam, p2, p3);
            }
            if (inst.getInst_type() == clsInstruction.INST_SERIES)
                arx(func, inst.getInst_down(), p2, p3);
        }
    }
}
