/*
 * Lays out and navigates ladder rungs kept as linked instruction graphs, where right/left links
 * form a chain and up/down links join the legs of a branch. Level, column and row passes place
 * each instruction on the text screen, and hit tests map a screen column and row back to a rung
 * and instruction before the cursor is moved there. Module startup and exit keep a message string
 * behind a GCHandle, share one reference-counted Monitor lock, and append exit functions to a list
 * that grows while that lock is held. Small accessors report mode flags, revision levels and hex
 * digit values. Defining DEBUG keeps the Debug.Assert checks in the lock reference counting.
 */
#define DEBUG

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
	[System.Diagnostics.DebuggerStepThrough]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal static unsafe void CleanupModule(f.LanguageSupport* support, Exception innerException)
	{
		Exception ex = null;
		bool semaphore;
		object o = null;
		try
		{
			// The decrement of fj is atomic, so only the caller that brings it to zero runs aoy;
			// aow runs on every call.
			if (Interlocked.Decrement(ref fj) == 0)
			{
				semaphore = true;
			}
			else
			{
				semaphore = false;
			}
			aow();
			if (semaphore)
			{
				aoy();
			}
		}
		catch (Exception ex2) when (ex2 is Exception)
		{
			ex = ex2;
			// The cleanup failure is passed to azc together with the startup exception that led
			// here.
			azc(innerException, ex);
		}
		catch (Exception ex3) when (ex3 is Exception)
		{
			object obj;
			if (!(ex3 is RuntimeWrappedException))
			{
				obj = ex3;
			}
			else
			{
				obj = ((RuntimeWrappedException)ex3).WrappedException;
			}
			o = obj;
			azc(innerException, null);
		}
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal static unsafe void InitializeModule(f.LanguageSupport* support)
	{
		bool flag;
		Exception ex = null;
		object o = null;
		flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// The message is stored before any startup work so that the failure path below can
			// hand it to aza.
			SetHandleString((k*)support, "The C++ module failed to load.\n");

			RuntimeHelpers.PrepareConstrainedRegions();
			// The empty try with the work in finally keeps the increment and the flag together, so
			// an asynchronous abort cannot leave one done without the other.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref fj);
				flag = true;
			}
			aov(support);
		}
		catch (Exception ex3) when (ex3 is Exception)
		{
			ex = ex3;
			// Cleanup runs only if the counter was raised, which keeps the counter balanced when
			// startup fails.
			if (flag)
			{
				CleanupModule(support, ex);
			}
			aza(GetHandleString((k*)support), ex);
		}
		catch (Exception ex4) when (ex4 is Exception)
		{
			object obj;
			if (!(ex4 is RuntimeWrappedException))
			{
				obj = ex4;
			}
			else
			{
				obj = ((RuntimeWrappedException)ex4).WrappedException;
			}
			o = obj;
			if (flag)
			{
				CleanupModule(support, null);
			}
			aza(GetHandleString((k*)support), null);
		}
	}

	internal static unsafe f.LanguageSupport* ConstructSupport(f.LanguageSupport* support)
	{
		// The handle slot has to exist before InitializeModule calls SetHandleString on it.
		AllocateHandle((k*)support);
		return support;
	}

	internal static unsafe void DestructSupport(f.LanguageSupport* support)
	{
		FreeHandle((k*)support);
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe k* AllocateHandle(k* handle)
	{
		// The GCHandle starts with no target; its IntPtr value is stored as a 32-bit int in the
		// first four bytes of the handle block.
		IntPtr intPtr = (IntPtr)(GCHandle.Alloc(null));
		*(int*)handle = (int)intPtr.ToPointer();
		return handle;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void FreeHandle(k* handle)
	{
		IntPtr intPtr = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)intPtr;
		// The slot is zeroed after Free so that a stale handle value does not stay behind in the
		// block.
		gchandle.Free();
		*(int*)handle = 0;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe k* SetHandleString(k* handle, string t)
	{
		IntPtr intPtr = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)intPtr;
		// The string is reachable through the handle until FreeHandle, so the unmanaged block can
		// keep it without pinning.
		gchandle.Target = t;
		return handle;
	}

	internal static unsafe string GetHandleString(k* handle)
	{
		IntPtr intPtr = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)intPtr;
		return (string)gchandle.Target;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe ValueType GetLockHandle()
	{
		ValueType result;
		if (ga != null)
		{
			IntPtr intPtr = new IntPtr(ga);
			result = GCHandle.FromIntPtr(intPtr);
		}
		else
		{
			result = null;
		}
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void InitializeLockObject(object value)
	{
		ga = 0;
		apk(value);
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		return apl() != null;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static void AddLockReference()
	{
		// The lock object is created on the first reference only, and the count restarts from zero
		// at that point.
		if (!IsLockInitialized())
		{
			InitializeLockObject(new object());
			gb = 0;
		}
		gb++;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static void RemoveLockReference()
	{
		// Every AddLockReference must be matched by one RemoveLockReference; when the count
		// reaches zero, apm runs.
		Debug.Assert(gb > 0, "Reference count must be greater than zero");
		gb--;
		if (gb == 0)
		{
			Debug.Assert(IsLockInitialized(), "Lock must be initialized");
			apm();
		}
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static void EnterLock()
	{
		Monitor.Enter(apl());
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static void ExitLock()
	{
		Monitor.Exit(apl());
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool result = false;
		// When no lock object exists, nothing is entered and false is returned, so callers must
		// skip the guarded work or treat it as unlocked.
		if (IsLockInitialized())
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitializeLock()
	{
		// Each call adds a reference, so every InitializeLock needs a matching ReleaseLock.
		AddLockReference();
		return IsLockInitialized();
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static void ReleaseLock()
	{
		RemoveLockReference();
	}

	/// <summary>
	/// Appends func to an exit list whose begin and end pointers are stored through _encode_pointer
	/// in four-byte slots. It returns 0 once func is recorded, or -1 when func is null, the lock is
	/// missing or memory runs out.
	/// </summary>
	internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
	{
		int result;
		delegate*<void> func2 = null;
		if (func == null)
		{
			result = -1;
		}
		else
		{
			if (TryEnterLock())
			{
				try
				{
					try
					{
						// Both pointers are read back through _decode_pointer while the lock is
						// held, so no other caller can move the list in between.
						delegate*<void>* ptr = (delegate*<void>*)_decode_pointer(*(int*)__ponexitbegin_e);
						delegate*<void>* ptr2 = (delegate*<void>*)_decode_pointer(*(int*)__ponexitend_e);
						// (end - begin) / 4 is the number of slots in use; the list grows once
						// that count reaches the recorded capacity.
						if (*__pexit_list_size - 1u < (uint)((nint)ptr2 - (nint)ptr) / 4u)
						{
							try
							{
								uint num;
								// Growth is the current capacity capped at 512 slots. For example,
								// 32 slots gives 128 extra bytes, a 256-byte block and a new
								// capacity of 64.
								if (4u * (*__pexit_list_size) < 512u * 4u)
								{
									num = 4u * (*__pexit_list_size);
								}
								else
								{
									num = 512u * 4u;
								}
								IntPtr intPtr = new IntPtr((int)(4u * (*__pexit_list_size) + num));
								IntPtr intPtr2 = new IntPtr((void*)ptr);
								IntPtr intPtr3 = Marshal.ReAllocHGlobal(intPtr2, intPtr);
								// The end pointer is rebased onto the new block by the same byte
								// offset, because the reallocation may move the list.
								ptr2 = (delegate*<void>*)((nint)intPtr3.ToPointer() + ((nint)ptr2 - (nint)ptr));
								ptr = (delegate*<void>*)intPtr3.ToPointer();
								uint num2;
								if (512u < *__pexit_list_size)
								{
									num2 = 512u;
								}
								else
								{
									num2 = *__pexit_list_size;
								}
								*__pexit_list_size = *__pexit_list_size + num2;
							}
							catch (OutOfMemoryException)
							{
								// If the larger growth fails, a much smaller reallocation is
								// tried; failure here reaches the outer catch and leaves func
								// unrecorded.
								IntPtr intPtr4 = new IntPtr((int)(4u * (*__pexit_list_size) + 8u));
								IntPtr intPtr5 = new IntPtr((void*)ptr);
								IntPtr intPtr6 = Marshal.ReAllocHGlobal(intPtr5, intPtr4);
								ptr2 = (delegate*<void>*)((nint)intPtr6.ToPointer() + ((nint)ptr2 - (nint)ptr));
								ptr = (delegate*<void>*)intPtr6.ToPointer();
								*(__pexit_list_size) += 2U;
							}
						}
						*(int*)ptr2 = (int)(void*)func;
						ptr2 = (delegate*<void>*)((nint)ptr2 + 4);
						// func2 is set only after the slot is written, so the result below reports
						// success only for a stored entry.
						func2 = func;
						*(int*)__ponexitbegin_e = (int)_encode_pointer((void*)ptr);
						*(int*)__ponexitend_e = (int)_encode_pointer((void*)ptr2);
					}
					catch (OutOfMemoryException)
					{
					}
				}
				finally
				{
					TryExitLock();
				}
			}
			int num3;
			if (func2 == null)
			{
				num3 = -1;
			}
			else
			{
				num3 = 0;
			}
			result = num3;
		}
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe int _initatexit_m()
	{
		Debug.Assert(AppDomain.CurrentDomain.IsDefaultAppDomain(), "This function must be called in the default domain");
		int num = 0;
		if (InitializeLock())
		{
			// 128 bytes hold 32 four-byte slots, which matches the starting capacity of 32 and an
			// empty list where begin equals end.
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			fy = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			fz = fy;
			fx = 32u;
			num = 1;
		}
		return num;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe int _initatexit_app_domain()
	{
		// Same setup as _initatexit_m for the app-domain list; this one returns 1 even when the
		// lock is not created.
		if (InitializeLock())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(f.ThisModule).Module.ModuleHandle;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		// The pointer value is read as a metadata token of this module, and the result is the
		// native entry point of that method.
		RuntimeMethodHandle runtimeMethodHandle = GetThisModuleHandle().ResolveMethodHandle((int)(void*)methodToken);
		return (delegate*<void*>)runtimeMethodHandle.GetFunctionPointer().ToPointer();
	}

	/// <summary>
	/// Walks the down leg of inst to its last instruction, recursing into nested type-1 legs, and
	/// raises *dn_bra_len to how far that leg reaches past start_col. For example, a last contact
	/// at col 20 with entry length 5 (widened to 8) and start_col 10 gives 20.
	/// </summary>
	internal static unsafe void FindDownBranchLength(clsInstruction inst, int start_col, int* dn_bra_len)
	{
		if (inst == null)
		{
			return;
		}
		inst = inst.getInst_down();
		if (inst == null)
		{
			return;
		}
		while (inst.getInst_right() != null)
		{
			if (inst.getInst_type() == clsInstruction.INST_SERIES)
			{
				FindDownBranchLength(inst, start_col, dn_bra_len);
			}
			inst = inst.getInst_right();
		}
		if (inst.getInst_type() == clsInstruction.INST_SERIES)
		{
			FindDownBranchLength(inst, start_col, dn_bra_len);
		}
		// Output instructions and type-2 instructions joined upward do not set the leg length.
		if (inst.isOutputInst())
		{
			return;
		}
		if (inst.getInst_type() == (int)LLData.inst.endbranch && inst.getInst_up() != null)
		{
			return;
		}
		int num;
		if (inst.isBranchInst())
		{
			num = 0;
		}
		else
		{
			num = inst.get_EntryLength(0);
			if (num < 8)
			{
				num = 8;
			}
		}
		int num2 = inst.getInst_col() + num + 2 - start_col;
		if (num2 > *dn_bra_len)
		{
			*dn_bra_len = num2;
		}
	}

	/// <summary>
	/// Assigns columns along a chain from screen_col. A branch instruction takes the current column
	/// and does not advance it; any other instruction gets a 2-column gap, then its width (at least
	/// 8). For example, starting at 0, a contact of length 5 sits at col 2 and the next starts at
	/// col 12.
	/// </summary>
	internal static void SetBranchColumns(clsInstruction inst, int screen_col)
	{
		while (inst != null)
		{
			if (inst.isBranchInst())
			{
				inst.setInst_col(screen_col);
				if (inst.getInst_type() == clsInstruction.INST_SERIES)
				{
					SetBranchColumns(inst.getInst_down(), screen_col);
				}
				// Two branch instructions in a row are set 2 columns apart so they do not overlap.
				if (inst.getInst_right() != null && inst.getInst_right().isBranchInst())
				{
					screen_col += 2;
				}
			}
			else
			{
				screen_col += 2;
				inst.setInst_col(screen_col);
				int num = inst.get_EntryLength(0);
				if (num < 8)
				{
					num = 8;
				}
				screen_col += num;
			}
			inst = inst.getInst_right();
		}
	}

	/// <summary>
	/// Adds add_col to every instruction to the right and, through type-1 down links, to every
	/// instruction in the legs below.
	/// </summary>
	internal static void ShiftColumns(clsInstruction inst, int add_col)
	{
		if (inst == null)
		{
			return;
		}
		inst.setInst_col(inst.getInst_col() + add_col);
		ShiftColumns(inst.getInst_right(), add_col);
		if (inst.getInst_type() == clsInstruction.INST_SERIES)
		{
			ShiftColumns(inst.getInst_down(), add_col);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AlignBranchColumns(clsInstruction inst)
	{
		clsInstruction hTi = null;
		bool result = false;
		for (hTi = inst.getInst_up(); hTi != null; hTi = hTi.getInst_up())
		{
			if (inst.getInst_type() == (int)LLData.inst.endbranch && hTi != null)
			{
				int num = inst.getInst_col() - hTi.getInst_col();
				// A pair that is already aligned ends the walk at once and returns false.
				if (num == 0)
				{
					return false;
				}
				result = true;
				if (0 <= num)
				{
					hTi.setInst_col(inst.getInst_col());
					ShiftColumns(hTi.getInst_right(), num);
				}
				else
				{
					inst.setInst_col(hTi.getInst_col());
					ShiftColumns(inst.getInst_right(), 0 - num);
				}
			}
			inst = hTi;
		}
		return result;
	}

	/// <summary>
	/// Returns how many columns lie between inst and the next branch or box instruction to its
	/// right, and leaves inst on that instruction. If none is found, it returns 0 and inst ends
	/// null.
	/// </summary>
	internal static int GetDistanceToNextBranch(ref clsInstruction inst)
	{
		int result;
		if (inst == null)
		{
			result = 0;
		}
		else
		{
			int num = inst.getInst_col();
			inst = inst.getInst_right();
			if (inst == null)
			{
				result = 0;
			}
			else
			{
				while (inst != null)
				{
					if (inst.isBranchInst())
					{
						return inst.getInst_col() - num;
					}
					if (inst.isBoxInst())
					{
						return inst.getInst_col() - num;
					}
					inst = inst.getInst_right();
				}
				result = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Across every leg, records the largest column of any chain-end instruction and, separately,
	/// the largest column width found at a chain end.
	/// </summary>
	internal static unsafe void find_greatest_first_col(clsInstruction inst, int* last_start_col, int* len)
	{
		while (inst != null)
		{
			if (inst.getInst_type() == clsInstruction.INST_SERIES)
			{
				find_greatest_first_col(inst.getInst_down(), last_start_col, len);
			}
			if (inst.getInst_right() == null)
			{
				if (inst.getInst_col() > *last_start_col)
				{
					*last_start_col = inst.getInst_col();
				}
				int num = inst.getInst_colwidth();
				if (num > *len)
				{
					*len = num;
				}
			}
			inst = inst.getInst_right();
		}
	}

	/// <summary>
	/// Moves every output instruction in the rung and its legs to the single column last_col, so
	/// outputs line up.
	/// </summary>
	internal static void adjust_output_cols(clsInstruction inst, int last_col)
	{
		while (inst != null)
		{
			if (inst.getInst_type() == clsInstruction.INST_SERIES)
			{
				adjust_output_cols(inst.getInst_down(), last_col);
			}
			if (inst.isOutputInst())
			{
				inst.setInst_col(last_col);
			}
			inst = inst.getInst_right();
		}
	}

	/// <summary>
	/// Box instructions go on screen_row and count their whole row height. Others go three rows per
	/// level below it, so a level-2 instruction with screen_row 10 lands on row 13 and makes the
	/// rung at least 6 rows tall.
	/// </summary>
	internal static void SetInstructionRows(rung_rec rung, clsInstruction inst, int screen_row)
	{
		if (inst == null)
		{
			return;
		}
		int num;
		if (inst.isBoxInst())
		{
			num = inst.getInst_rowheight();
			inst.setInst_row(screen_row);
		}
		else
		{
			num = inst.getInst_level() * 3;
			inst.setInst_row(num + screen_row - 3);
		}
		// The rung row count only grows here, so it must be cleared before a fresh layout pass.
		if (rung.getRung_rowcnt() < num)
		{
			rung.setRung_rowcnt(num);
		}
		SetInstructionRows(rung, inst.getInst_right(), screen_row);
		if (inst.getInst_type() == clsInstruction.INST_SERIES)
		{
			SetInstructionRows(rung, inst.getInst_down(), screen_row);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool FindDownConnection(clsInstruction inst, clsInstruction dn_con, int* max_level)
	{
		bool result;
		if (inst == null)
		{
			result = false;
		}
		else if (inst == dn_con)
		{
			result = true;
		}
		else
		{
			if (inst.getInst_type() == (int)LLData.inst.startbranch)
			{
				if (inst.getInst_down() != null)
				{
					clsInstruction hTi = inst;
					// The walk first goes down to the bottom leg to record levels, then searches
					// the legs from the bottom up, and the top leg last.
					while (inst.getInst_down() != null)
					{
						inst = inst.getInst_down();
						if (inst.getInst_level() > *max_level)
						{
							*max_level = inst.getInst_level();
						}
					}
					while (inst != hTi)
					{
						if (FindDownConnection(inst.getInst_right(), dn_con, max_level))
						{
							result = true;
							return result;
						}
						inst = inst.getInst_up();
					}
					result = FindDownConnection(inst.getInst_right(), dn_con, max_level);
				}
				else
				{
					result = FindDownConnection(inst.getInst_right(), dn_con, max_level);
				}
			}
			else if (inst.getInst_type() == (int)LLData.inst.endbranch)
			{
				if (inst.getInst_down() != null)
				{
					while (inst.getInst_down() != null)
					{
						inst = inst.getInst_down();
						if (inst.getInst_level() > *max_level)
						{
							*max_level = inst.getInst_level();
						}
					}
					result = FindDownConnection(inst.getInst_right(), dn_con, max_level);
				}
				else if (inst.getInst_up() != null)
				{
					while (inst.getInst_up() != null)
					{
						inst = inst.getInst_up();
					}
					result = FindDownConnection(inst.getInst_right(), dn_con, max_level);
				}
				else if (inst.getInst_right() != null)
				{
					result = FindDownConnection(inst.getInst_right(), dn_con, max_level);
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = FindDownConnection(inst.getInst_right(), dn_con, max_level);
			}
		}
		return result;
	}

	/// <summary>
	/// Walks left to the first instruction that has an up link, then climbs while the upper
	/// instruction has nothing to its right. It returns null when the chain to the left has no up
	/// link.
	/// </summary>
	internal static clsInstruction FindBranchTop(clsInstruction inst)
	{
		while (inst != null && inst.getInst_up() == null)
		{
			inst = inst.getInst_left();
		}
		clsInstruction result;
		if (inst == null)
		{
			result = null;
		}
		else
		{
			inst = inst.getInst_up();
			while (inst.getInst_up() != null && inst.getInst_right() == null)
			{
				inst = inst.getInst_up();
			}
			result = inst;
		}
		return result;
	}

	/// <summary>
	/// Sets level on inst and everything to its left. Any type-1 leg that would not sit below the
	/// new level is pushed to level + 1.
	/// </summary>
	internal static void SetLevelsLeftward(clsInstruction inst, int level)
	{
		while (inst != null)
		{
			if (inst.getInst_type() == clsInstruction.INST_SERIES && inst.getInst_down() != null && inst.getInst_down().getInst_level() <= level)
			{
				RaiseLevels(inst.getInst_down(), level + 1);
			}
			inst.setInst_level(level);
			inst = inst.getInst_left();
		}
	}

	internal static unsafe void AdjustBranchLevels(clsInstruction inst, bool* adjusted)
	{
		while (inst != null)
		{
			if (inst.getInst_type() == (int)LLData.inst.endbranch && inst.getInst_up() != null)
			{
				AdjustLevelBelowUp(inst, adjusted);
			}
			if (inst.getInst_type() == clsInstruction.INST_SERIES)
			{
				AdjustBranchLevels(inst.getInst_down(), adjusted);
			}
			inst = inst.getInst_right();
		}
	}

	/// <summary>
	/// Reports an instruction below level 1 with nothing to its right, either a type-1 one or a
	/// non-output one with no up link. A match in this chain stops the loop, but a later match in a
	/// nested leg overwrites an earlier one.
	/// </summary>
	internal static void find_open_branch(clsInstruction inst, ref clsInstruction open_inst)
	{
		while (inst != null)
		{
			if (inst.getInst_type() == (int)LLData.inst.startbranch && inst.getInst_level() > 1 && inst.getInst_right() == null)
			{
				open_inst = inst;
				break;
			}
			if (!inst.isOutputInst() && inst.getInst_level() > 1 && inst.getInst_right() == null && inst.getInst_up() == null)
			{
				open_inst = inst;
				break;
			}
			if (inst.getInst_type() == clsInstruction.INST_SERIES)
			{
				find_open_branch(inst.getInst_down(), ref open_inst);
			}
			inst = inst.getInst_right();
		}
	}

	/// <summary>
	/// The chain gets level, and each type-1 down leg gets one more, so nesting depth sets the
	/// level.
	/// </summary>
	internal static void SetLevels(clsInstruction inst, int level)
	{
		while (inst != null)
		{
			inst.setInst_level(level);
			if (inst.getInst_type() == clsInstruction.INST_SERIES)
			{
				SetLevels(inst.getInst_down(), level + 1);
			}
			inst = inst.getInst_right();
		}
	}

	internal static void RaiseLevels(clsInstruction inst, int level)
	{
		if (inst == null)
		{
			return;
		}
		// Legs already at or below the target level are left alone, so repeated raising stops
		// early.
		if (inst.getInst_level() >= level)
		{
			return;
		}
		while (inst != null)
		{
			inst.setInst_level(level);
			if (inst.getInst_type() == clsInstruction.INST_SERIES)
			{
				RaiseLevels(inst.getInst_down(), level + 1);
			}
			inst = inst.getInst_right();
		}
	}

	internal static unsafe void AdjustLevelBelowUp(clsInstruction inst, bool* adjusted)
	{
		if (inst == null)
		{
			return;
		}
		if (inst.getInst_up() == null)
		{
			return;
		}
		// A joined instruction must be at least one level below the one above it; if not, it and
		// everything to its left move to the upper level + 1, and *adjusted is set.
		if (inst.getInst_up().getInst_level() >= inst.getInst_level())
		{
			int level = inst.getInst_up().getInst_level() + 1;
			*(sbyte*)adjusted = 1;
			SetLevelsLeftward(inst, level);
		}
	}

	internal static unsafe void AdjustLevelsFromRight(clsInstruction inst, bool* adjusted)
	{
		if (inst == null)
		{
			return;
		}
		// The pass starts from the right end of the chain, so a level pushed down here spreads
		// leftward before the earlier instructions are checked.
		clsInstruction hTi = inst;
		while (hTi.getInst_right() != null)
		{
			hTi = hTi.getInst_right();
		}
		while (hTi != null)
		{
			if (hTi.getInst_type() == (int)LLData.inst.endbranch && hTi.getInst_up() != null)
			{
				AdjustLevelBelowUp(hTi, adjusted);
			}
			if (hTi.getInst_type() == clsInstruction.INST_SERIES)
			{
				AdjustLevelsFromRight(hTi.getInst_down(), adjusted);
			}
			hTi = hTi.getInst_left();
		}
	}

	internal static unsafe void FindMaxLevel(clsInstruction inst, int* max_level)
	{
		if (inst == null)
		{
			return;
		}
		if (inst.isBoxInst())
		{
			int num = inst.getInst_rowheight();
			// Box height is turned into levels of 3 rows, rounded up; a height of 7 counts as 3
			// levels.
			int num2 = num / 3;
			if (num % 3 != 0)
			{
				num2++;
			}
			if (num2 > *max_level)
			{
				*max_level = num2;
			}
		}
		else if (inst.getInst_level() > *max_level)
		{
			*max_level = inst.getInst_level();
		}
		FindMaxLevel(inst.getInst_right(), max_level);
		clsInstruction hTi = inst.getInst_up();

		// Legs both below and above inst are scanned, so the result covers the whole branch no
		// matter which leg inst is on.
		for (clsInstruction hTi2 = inst.getInst_down(); hTi2 != null; hTi2 = hTi2.getInst_down())
		{
			if (hTi2.getInst_level() > *max_level)
			{
				*max_level = hTi2.getInst_level();
			}
			FindMaxLevel(hTi2.getInst_right(), max_level);
		}
		while (hTi != null)
		{
			if (hTi.getInst_level() > *max_level)
			{
				*max_level = hTi.getInst_level();
			}
			FindMaxLevel(hTi.getInst_right(), max_level);
			hTi = hTi.getInst_up();
		}
	}

	internal static unsafe void AdjustOutputs(clsInstruction inst, bool* adjusted)
	{
		while (inst != null)
		{
			if (inst.isOutputInst())
			{
				aqo(inst, adjusted);
			}
			if (inst.getInst_type() == clsInstruction.INST_SERIES)
			{
				AdjustOutputs(inst.getInst_down(), adjusted);
			}
			inst = inst.getInst_right();
		}
	}

	/// <summary>
	/// *instOnRow reports a row match even when the column misses, so callers can tell "right row,
	/// wrong column" apart. The hit width is the symbol length, or the longer of symbol and entry
	/// length unless symbolHitOnly, plus the value offset.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsHitOnInstruction(clsInstruction inst, int col, int row, bool* instOnRow, [MarshalAs(UnmanagedType.U1)] bool symbolHitOnly)
	{
		bool result = false;
		int num = inst.getInst_row();
		int num2 = inst.getInst_col();
		*(sbyte*)instOnRow = 0;
		if (row >= num)
		{
			// For a type-2 instruction with a lower leg, any row above that leg's row counts,
			// which covers the vertical link; otherwise the row must fall within rowheight - 1
			// rows.
			if (inst.getInst_type() != (int)LLData.inst.endbranch || inst.getInst_down() == null || row >= inst.getInst_down().getInst_row())
			{
				if (row > num + (inst.getInst_rowheight() - 2))
				{
					return false;
				}
			}
			*(sbyte*)instOnRow = 1;
			if (col >= num2)
			{
				int num3 = inst.getInstrSymbolLength();
				if (!symbolHitOnly)
				{
					int num4 = inst.get_EntryLength(0);
					int num5;
					if (num3 > num4)
					{
						num5 = num3;
					}
					else
					{
						num5 = num4;
					}
					num3 = num5;
				}
				// For example, col 10, offset 2 and width 6 accept columns 10 through 17.
				if (col < num2 + inst.getInst_ColValueOffset() + num3)
				{
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Scans the visible rungs from the top rung through the bottom rung, skipping the begin marker
	/// and stopping at the end marker. A comment rung takes one row; any other rung covers row
	/// through row + rowcnt - 1, so row 12 with rowcnt 4 covers rows 12 to 15. A display row past
	/// the bottom rung's rows belongs to the rung after it, drawn cut off from the next row on.
	/// </summary>
	internal static rung_rec FindRungAtRow(int row)
	{
		rung_rec rung = null;
		rung = LLData.pLLData.theScreen.getTop_rung();
		while (rung != null && rung != LLData.pLLData.end_Rung)
		{
			int num = rung.getRung_row();
			if (rung != LLData.pLLData.begin_Rung)
			{
				// Rungs are laid out in screen order, so once a rung starts below row, no later
				// rung can match.
				if (num > row)
				{
					break;
				}
				if (rung.isCommentRung())
				{
					if (num == row)
					{
						return rung;
					}
				}
				else if (num + rung.getRung_rowcnt() - 1 >= row)
				{
					return rung;
				}
			}
			if (rung == LLData.pLLData.theScreen.getBottom_rung())
			{
				// Past the bottom rung, the rung after it is drawn cut off down to the last row.
				rung = rung.getNext_rung();
				if (rung != LLData.pLLData.end_Rung && row <= getNumDisplayRows())
				{
					return rung;
				}
				break;
			}
			rung = rung.getNext_rung();
		}
		return null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool FindInstAtRow(ref rung_rec rung, ref clsInstruction inst, int col, int row, bool* foundExactLocation)
	{
		rung = FindRungAtRow(row);
		inst = null;
		*(sbyte*)foundExactLocation = 0;
		if (rung != null)
		{
			// rung stays set even when no instruction is hit, so callers can still use the rung on
			// a false result.
			inst = aqs(rung.getRung_firstinst(), col, row, foundExactLocation);
		}
		bool result;
		if (inst != null)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static void GotoInstPos(clsInstruction pInst, rung_rec pRung)
	{
		// The rung is redrawn when the instruction touches the left edge or reaches past the
		// display width, before the cursor is moved.
		if (pInst.getInst_col() <= 1 || pInst.getInst_col() + pInst.getInst_colwidth() >= getNumDisplayColumns())
		{
			display_rung(pRung, pRung.getRung_row(), true);
		}
		goto_col_row(pInst.getInst_col() + CursorOffset(pInst.getInst_type()), pInst.getInst_row() + 1);
	}

	internal static void MakeCurInst(clsInstruction pInst, rung_rec pRung)
	{
		LLData.pLLData.theScreen.setCur_rung(pRung);
		LLData.pLLData.theScreen.setCur_inst(pInst);
		if (pInst != null)
		{
			pRung.setRung_saveDisplayInst(pInst);
			GotoInstPos(pInst, pRung);
			return;
		}
		// With no instruction, pRung must not be null: comment rungs put the cursor at col 3 on
		// the rung row, and others at col 10 one row down.
		if (pRung.isCommentRung())
		{
			goto_col_row(3, pRung.getRung_row());
			return;
		}
		goto_col_row(10, pRung.getRung_row() + 1);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool SelectRungAtRow(uint row)
	{
		rung_rec lVi = null;
		lVi = FindRungAtRow((int)row);
		// The current rung is replaced only when a different rung is hit; the result is true
		// whenever any rung is found.
		if (lVi != null && lVi != LLData.pLLData.theScreen.getCur_rung())
		{
			MakeCurInst(null, lVi);
		}
		bool result;
		if (lVi != null)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool FindInstAtColRow(uint col, uint row, ref rung_rec pRung, ref clsInstruction pInst, bool* foundExactLocation)
	{
		*(sbyte*)foundExactLocation = 0;
		pRung = null;
		pInst = null;
		bool result;
		// Rows beyond the display are rejected before any search, and the outputs are cleared
		// first, so they stay null on that path.
		if (row <= (uint)getNumDisplayRows())
		{
			result = FindInstAtRow(ref pRung, ref pInst, (int)col, (int)row, foundExactLocation);
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static unsafe char* wmemset(char* _S, [MarshalAs(UnmanagedType.U2)] char _C, uint _N)
	{
		char* ptr = _S;
		while (0u < _N)
		{
			*ptr = _C;
			ptr++;
			--_N;
		}
		return _S;
	}

	internal static unsafe int wmemcpy_s(char* _S1, uint _N1, char* _S2, uint _N)
	{
		// Counts are given in chars and doubled into bytes, since each char is two bytes.
		return memcpy_s(_S1, _N1 * 2u, _S2, _N * 2u);
	}

	internal static unsafe sbyte* strchr(sbyte* _Str, int _Ch)
	{
		return azs(_Str, _Ch);
	}

	internal static unsafe int GetTime(int* _Time)
	{
		// _time32 returns the current time in seconds and also stores it through _Time when that
		// pointer is not null.
		return _time32(_Time);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool LLisSimplex()
	{
		return ni;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool LLisRedundant()
	{
		return nh;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool LLisFaultTolerant()
	{
		return ng;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool LLApplicationIsRunning()
	{
		bool result;
		if (nb != 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static uint MonRev()
	{
		return mz;
	}

	internal static void setMonRev(uint rev)
	{
		mz = rev;
	}

	internal static uint LoadRev()
	{
		return na;
	}

	internal static void setLoadRev(uint rev)
	{
		na = rev;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool MonLoadRevLevelsMatch()
	{
		bool result;
		// MonLoadRevLevelsReset sets both to 0, so they match right after a reset.
		if (MonRev() == LoadRev())
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static void MonLoadRevLevelsReset()
	{
		setLoadRev(0u);
		setMonRev(0u);
	}

	/// <summary>
	/// Expects an ASCII hex digit and does not check it. Digits up to '9' give 0 to 9, 'A' to 'F'
	/// give 10 to 15, and anything above 'F' is read as lowercase, so 'c' gives 12.
	/// </summary>
	internal static ushort HexDigitToValue(byte ucC)
	{
		ushort result;
		if (ucC <= 57)
		{
			result = (ushort)(ucC - 48u);
		}
		else if (ucC <= 70)
		{
			result = (ushort)(ucC + 10u - 65u);
		}
		else
		{
			result = (ushort)(ucC + 10u - 97u);
		}
		return result;
	}

	/// <summary>
	/// Expects 0 to 15 and always returns uppercase, so 11 gives 'B'.
	/// </summary>
	internal static byte ValueToHexDigit(ushort usH)
	{
		byte result;
		if (usH <= 9)
		{
			result = (byte)(usH + 48u);
		}
		else
		{
			result = (byte)(usH - 10u + 65u);
		}
		return result;
	}
}
