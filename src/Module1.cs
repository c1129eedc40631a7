/*
 * Exposes native signal-processing routines to managed code and runs the module's load, unload,
 * lock and at-exit bookkeeping. The extern declarations cover transforms, filter design and
 * response, resampling, random arrays and array math, plus allocation, exception and runtime
 * helpers, and all of them pass raw pointers. Initialize stores an error text in a GCHandle-backed
 * slot, counts the domain in domainCount and calls kg. If that fails, Cleanup undoes the count and
 * a ModuleLoadException carries the last stored text. DomainUnload, registered through
 * InitializeUninitializer, undoes the same count once per domain, and the domain that brings it to
 * zero also calls UninitializeProcess. A reference-counted monitor object backs GlobalLock and the
 * setup of the at-exit lists.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using SMath.Manager;

internal partial class Module1
{
    /// <summary>
    /// DomainUnload sets this to 1 with Interlocked.Exchange, so its teardown body runs at most
    /// once until ResetUninitialized sets it back to 0. FixedAddressValueType keeps the static at
    /// one address for its whole lifetime, which the ref passed to Interlocked relies on.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitialized;

    /// <summary>
    /// A Progress state that ResetInitializedVtables returns to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedVtables;

    /// <summary>
    /// A Progress state that ResetInitializedNative returns to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedNative;

    /// <summary>
    /// DomainUnload does nothing while this is 0, so an unload event before initialization has no
    /// effect; ResetInitialized writes 0 again.
    /// </summary>
    [FixedAddressValueType]
    internal static int initialized;

    /// <summary>
    /// ResetIsDefaultDomain clears this flag.
    /// </summary>
    [FixedAddressValueType]
    internal static bool isDefaultDomain;

    /// <summary>
    /// A Progress state that ResetInitializedPerProcess returns to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedPerProcess;

    /// <summary>
    /// A Progress state that ResetInitializedPerAppDomain returns to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedPerAppDomain;

    /// <summary>
    /// End of the app-domain exit list. _initatexit_app_domain sets it equal to the begin pointer,
    /// which makes the list empty, and copies the encoded form of that pointer.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// A GCHandle stored as a raw pointer, where null means no handle is held. ConstructLock clears
    /// it, and GetLockHandle turns it back into a boxed GCHandle.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;

    /// <summary>
    /// Counts AddLockReference calls not yet matched by RemoveLockReference. It restarts at 0
    /// whenever a new lock object is built, so the first reference makes it 1.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockRefCount;

    /// <summary>
    /// Capacity of the app-domain exit list in entries. 32 entries of 8-byte function pointers fill
    /// the 256 bytes that _initatexit_app_domain allocates.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Start of the app-domain exit list, kept in the form returned by EncodePointer, so it must go
    /// through DecodePointer before it can be used as an address.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Kernel32 routine that turns a value produced by EncodePointer in the same process back into
    /// the original pointer.
    /// </summary>
    [DllImport("KERNEL32.dll", ExactSpelling = false, EntryPoint = "DecodePointer", PreserveSig = true, SetLastError = false)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Kernel32 routine that encodes a pointer value. Both at-exit begin pointers are stored only
    /// in this encoded form.
    /// </summary>
    [DllImport("KERNEL32.dll", ExactSpelling = false, EntryPoint = "EncodePointer", PreserveSig = true, SetLastError = false)]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Native release routine used by the ReleaseStorage overloads and by DestroyCharBuffer to free
    /// the block whose address sits in an object's first word.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void OperatorDelete(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateMemory(ulong p0);

    /// <summary>
    /// Like most native routines below, this returns an int status rather than throwing. Each
    /// double* or complex_t* argument must point to memory sized for the count passed with it.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int bessel_i0(double* p0, int p1, double* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int butter_ap(double p0, int p1, double* p2, double* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int butter_ap_zp(int p0, double p1, complex_t* p2, int* p3, complex_t* p4, int* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fft_free(fft_t* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fft_cmplx(complex_t* p0, int p1, fft_t* p2, complex_t* p3);

    /// <summary>
    /// fft_create and fft_free take the same fft_t* object type that fft, fft_cmplx, ifft_cmplx and
    /// fft_mag take.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fft_create(fft_t* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int goertzel_cmplx(complex_t* p0, int p1, int* p2, int p3, complex_t* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int cheby1_ap(double p0, int p1, double* p2, double* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int cheby1_ap_zp(int p0, double p1, complex_t* p2, int* p3, complex_t* p4, int* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int cheby2_ap(double p0, int p1, double* p2, double* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int cheby2_ap_zp(int p0, double p1, complex_t* p2, int* p3, complex_t* p4, int* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int idft_cmplx(complex_t* p0, int p1, complex_t* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ifft_cmplx(complex_t* p0, int p1, fft_t* p2, complex_t* p3);

    /// <summary>
    /// The only routine here that takes untyped void* buffers, each with a ulong argument beside
    /// it.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int concat(void* p0, ulong p1, void* p2, ulong p3, void* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int conv_cmplx(complex_t* p0, int p1, complex_t* p2, int p3, complex_t* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int decimate_cmplx(complex_t* p0, int p1, int p2, complex_t* p3, int* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int dft_cmplx(complex_t* p0, int p1, complex_t* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int dft(double* p0, int p1, complex_t* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ellip_ap(double p0, double p1, int p2, double* p3, double* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ellip_ap_zp(int p0, double p1, double p2, complex_t* p3, int* p4, complex_t* p5, int* p6);

    /// <summary>
    /// Unlike the MethodImpl-only declarations, this one and the other DllImport entries below are
    /// declared Cdecl with SetLastError set.
    /// </summary>
    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* p0);

    /// <summary>
    /// The double** parameter lets the native routine write a pointer back to the caller, unlike
    /// routines that only fill caller-supplied double* buffers; farrow_lagrange has the same shape.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int farrow_spline(double* p0, int p1, double p2, double p3, double p4, double** p5, int* p6);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int farrow_lagrange(double* p0, int p1, double p2, double p3, double p4, double** p5, int* p6);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fourier_series_dec(double* p0, double* p1, int p2, double p3, int p4, double* p5, complex_t* p6);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fft(double* p0, int p1, fft_t* p2, complex_t* p3);

    /// <summary>
    /// Moves p2 bytes from p1 to p0, and the source and destination may overlap.
    /// </summary>
    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fft_mag(double* p0, int p1, fft_t* p2, double p3, int p4, double* p5, double* p6);

    /// <summary>
    /// Takes a narrow, sbyte-based character string rather than a managed string.
    /// </summary>
    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReportError(sbyte* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void OperatorDelete(void* p0, ulong p1);

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    /// <summary>
    /// Raises a native exception from an object pointer and its throw information. Managed code
    /// does not see this as a normal return.
    /// </summary>
    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong p0);

    /// <summary>
    /// Win32 conversion from a UTF-16 buffer to a multibyte buffer. The two int length arguments
    /// bound source and destination, and the return value is the number of bytes written, or needed
    /// when the destination size is zero.
    /// </summary>
    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, ulong p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fft_shift(double* p0, int p1, double* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int filter_freq_resp(double* p0, double* p1, int p2, double* p3, int p4, int p5, double* p6, double* p7, double* p8);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int filter_iir(double* p0, double* p1, int p2, double* p3, int p4, double* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fir_linphase(int p0, double p1, double p2, int p3, int p4, double p5, double* p6);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int flipip_cmplx(complex_t* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int freqs(double* p0, double* p1, int p2, double* p3, int p4, complex_t* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int freqz(double* p0, double* p1, int p2, double* p3, int p4, complex_t* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fourier_series_rec(double* p0, complex_t* p1, int p2, double* p3, int p4, complex_t* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int goertzel(double* p0, int p1, int* p2, int p3, complex_t* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int group_delay(double* p0, double* p1, int p2, int p3, double* p4, int p5, double* p6);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int iir(double p0, double p1, int p2, double p3, double p4, int p5, double* p6, double* p7);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int linspace(double p0, double p1, int p2, int p3, double* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int logspace(double p0, double p1, int p2, int p3, double* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ones(double* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int phase_delay(double* p0, double* p1, int p2, int p3, double* p4, int p5, double* p6);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int randb(double* p0, int p1, random_t* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int randb2(double* p0, int p1, random_t* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int randi(int* p0, int p1, int p2, int p3, random_t* p4);

    /// <summary>
    /// random_init prepares the random_t* state that randb, randb2, randi, randn and randu all
    /// take.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int random_init(random_t* p0, int p1, void* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int randn(double* p0, int p1, double p2, double p3, random_t* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int randu(double* p0, int p1, random_t* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int array_scale_lin(double* p0, int p1, double p2, double p3, double p4, double p5, double* p6);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int sum(double* p0, int p1, double* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int sum_sqr(double* p0, int p1, double* p2);

    /// <summary>
    /// Writes its results into the p0 buffer of length p1, with an int selector and a double
    /// parameter.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int window(double* p0, int p1, int p2, double p3);

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    /// <summary>
    /// The __Cxx helpers here work with native exception objects passed as void*: registration,
    /// rethrow detection, size query and filtering.
    /// </summary>
    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// _Init_thread_lock, _Init_thread_unlock, _Init_thread_wait and _Init_thread_notify are
    /// runtime helpers that guard one-time initialization across threads.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_wait(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_unlock();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception_context();

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("", ExactSpelling = false, EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception();

    /// <summary>
    /// The object's first 8 bytes hold a storage pointer, and zero means nothing was allocated, so
    /// no delete is issued. The slot is not cleared afterwards, so the object must not be released
    /// a second time.
    /// </summary>
    internal static unsafe void ReleaseStorage(std.o* self)
    {
        ulong storage = *(ulong*)self;
        if (storage != 0L)
        {
            OperatorDelete((void*)storage);
        }
    }

    /// <summary>
    /// Same first-word check and delete as the std.o overload.
    /// </summary>
    internal static unsafe void ReleaseStorage(std.p* self)
    {
        ulong storage = *(ulong*)self;
        if (storage != 0L)
        {
            OperatorDelete((void*)storage);
        }
    }

    /// <summary>
    /// Same first-word check and delete as the std.o overload.
    /// </summary>
    internal static unsafe void ReleaseStorage(std.r* self)
    {
        ulong storage = *(ulong*)self;
        if (storage != 0L)
        {
            OperatorDelete((void*)storage);
        }
    }

    /// <summary>
    /// Passes the same address to gp under two different pointer types.
    /// </summary>
    internal static unsafe void Tidy(std.ab* self)
    {
        gp((std.ae*)self, (std.ag*)self);
    }

    internal static unsafe std.ad* Allocate(std.ag* self, ulong _Count)
    {
        // The element size is 72 bytes, so this bound keeps _Count * 72 from overflowing a 64-bit
        // size; larger counts go to ThrowLengthError() before any multiplication.
        if (_Count > 256204778801521550uL)
        {
            ThrowLengthError();
        }
        // With _Count 3, size is 216, under 4096, so @new serves it. With _Count 57, size is 4104,
        // so AllocateLargeBlock serves it.
        ulong size = _Count * 72;
        void* result;
        // Requests of 4096 bytes or more go through AllocateLargeBlock, while smaller non-zero
        // requests use plain operator new, so a matching release must use the same path for the
        // same size class.
        if (size >= 4096)
        {
            result = (void*)AllocateLargeBlock(size);
        }
        else if (size != 0L)
        {
            result = @new(size);
        }
        else
        {
            // A zero count allocates nothing and returns null.
            result = null;
        }
        return (std.ad*)result;
    }

    internal static unsafe void Destroy(std.ak* self)
    {
        ha((std.aj*)self);
    }

    /// <summary>
    /// Ignores self and always returns 9223372036854775807 as a ulong.
    /// </summary>
    internal static unsafe ulong MaxSize(std.ac* self)
    {
        return long.MaxValue;
    }

    /// <summary>
    /// Has no work to do, so callers can invoke it unconditionally.
    /// </summary>
    internal static unsafe void DestroyBuffer(std.am._Bxty* self)
    {
    }

    internal static unsafe void DestroyAllocator(std.an* self)
    {
    }

    /// <summary>
    /// Hands the first word to OperatorDelete with no zero check, unlike ReleaseStorage.
    /// </summary>
    internal static unsafe void DestroyCharBuffer(msclr.interop.details.char_buffer* self)
    {
        OperatorDelete((void*)(*(ulong*)self));
    }

    /// <summary>
    /// Converts each section with ArgumentConverter.Convert in order, so the result has the same
    /// length as args. A null args array makes Select throw ArgumentNullException.
    /// </summary>
    internal static ArgumentInfo[] SectionsToInfo(ArgumentSections[] args)
    {
        return args.Select(ArgumentConverter.Convert).ToArray();
    }

    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        // nestedException may be null; Cleanup passes null when the secondary failure is not an
        // Exception.
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the shared _ModuleUninitializer instance; InitializeUninitializer uses
    /// this to hook DomainUnload.
    /// </summary>
    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        // A reason of 0 or 1 gives false; any other value, for example 2, gives true.
        uint reason = __scrt_native_dllmain_reason;
        if (reason == 0 || reason == 1)
        {
            return false;
        }
        return true;
    }

    [SecuritySafeCritical]
    internal static unsafe int DoNothing(void* cookie)
    {
        // Ignores cookie and returns 0, the same value UninitializeDefaultDomain returns.
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        // True in either of two cases. In the first, jo() holds and fg is false. In the second,
        // jp() holds, fm is false and native startup is still uninitialized.
        return (jo() && !fg) || (jp() && !fm && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsUninitialization()
    {
        return fe;
    }

    /// <summary>
    /// Each Reset method here returns one field to the value that means nothing has been done: 0,
    /// false or Progress.NotStarted.
    /// </summary>
    internal static void ResetInitialized()
    {
        initialized = 0;
    }

    internal static void ResetUninitialized()
    {
        uninitialized = 0;
    }

    internal static void ResetIsDefaultDomain()
    {
        isDefaultDomain = false;
    }

    internal static void ResetInitializedPerProcess()
    {
        initializedPerProcess = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void ResetInitializedVtables()
    {
        initializedVtables = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void ResetInitializedPerAppDomain()
    {
        initializedPerAppDomain = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void ResetInitializedNative()
    {
        initializedNative = CrtImplementationDetails.Progress.NotStarted;
    }

    [SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* self)
    {
        // The message is stored before js runs. If js throws, a caller that reads the slot, as
        // Initialize's catch blocks do, reports this step.
        SetHandleTarget((gcroot*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        js();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* self)
    {
        // Stores its own failure text before registering DomainUnload, so a registration failure
        // is reported with it.
        SetHandleTarget((gcroot*)self, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(DomainUnload);
    }

    [SecurityCritical]
    internal static void UninitializeAppDomain()
    {
        // Runs the app-domain exit callbacks; both DomainUnload and Cleanup call it before any
        // process-wide teardown.
        _app_exit_callback();
    }

    [SecurityCritical]
    internal static unsafe int UninitializeDefaultDomain(void* cookie)
    {
        // Exit callbacks run first, then the flags are cleared. _cexit runs only while fj is set,
        // and clearing fj right after stops a second call from running it again.
        _exit_callback();
        fg = false;
        if (fj)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            fj = false;
        }
        fm = false;
        return 0;
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [PrePrepareMethod]
    internal static void DomainUnload(object sender, EventArgs e)
    {
        // The first caller swaps uninitialized from 0 to 1 and proceeds, while every later caller
        // reads 1 and skips. A domain that never set initialized also skips.
        if (initialized != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
        {
            // Only the last domain to leave brings domainCount to zero, and only that one runs the
            // process-wide teardown in UninitializeProcess after its own domain exit callbacks.
            bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
            UninitializeAppDomain();
            if (lastDomain)
            {
                UninitializeProcess();
            }
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void Cleanup(CrtImplementationDetails.LanguageSupport* self, Exception innerException)
    {
        try
        {
            // Mirrors DomainUnload's decrement, releasing the reference Initialize took. Here any
            // failure is wrapped with the original load error instead of escaping on its own.
            bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
            UninitializeAppDomain();
            if (lastDomain)
            {
                UninitializeProcess();
            }
        }
        catch (Exception nestedException)
        {
            // ThrowNestedModuleLoadException always throws, so a failure during cleanup replaces
            // the ModuleLoadException that Initialize would otherwise throw next.
            ThrowNestedModuleLoadException(innerException, nestedException);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    [SecurityCritical]
    internal static unsafe CrtImplementationDetails.LanguageSupport* ConstructLanguageSupport(CrtImplementationDetails.LanguageSupport* self)
    {
        // Gives self an empty GCHandle in its first word; GetHandleTarget, SetHandleTarget and
        // FreeHandle all need this to have run first.
        AllocHandle((gcroot*)self);
        return self;
    }

    [SecurityCritical]
    internal static unsafe void DestructLanguageSupport(CrtImplementationDetails.LanguageSupport* self)
    {
        // Releases the handle made by ConstructLanguageSupport; the stored word is zeroed by
        // FreeHandle.
        FreeHandle((gcroot*)self);
    }

    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static unsafe void Initialize(CrtImplementationDetails.LanguageSupport* self)
    {
        bool referenceTaken = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // Default text for the whole load. Later steps can overwrite it through
            // SetHandleTarget, so the thrown exception reports the last step that set a message
            // before the failure.
            SetHandleTarget((gcroot*)self, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The increment sits in a finally block inside a constrained region so it cannot be
            // interrupted between incrementing domainCount and setting referenceTaken; Cleanup then
            // only undoes a reference that was actually taken.
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref domainCount);
                referenceTaken = true;
            }
            // kg runs only after the count is taken, so any throw from it reaches a catch block
            // with referenceTaken true and the count is undone.
            kg(self);
        }
        catch (Exception innerException)
        {
            // Cleanup runs only when domainCount was incremented, so the count never drops below
            // what was added.
            if (referenceTaken)
            {
                Cleanup(self, innerException);
            }
            // ThrowModuleLoadException always throws, so Initialize never returns normally once a
            // failure is caught.
            ThrowModuleLoadException(GetHandleTarget((gcroot*)self), innerException);
        }
        catch
        {
            if (referenceTaken)
            {
                Cleanup(self, null);
            }
            ThrowModuleLoadException(GetHandleTarget((gcroot*)self), null);
        }
    }

    [SecuritySafeCritical]
    internal static unsafe string GetHandleTarget(gcroot* self)
    {
        // The first eight bytes of the gcroot struct store a GCHandle as an integer; AllocHandle
        // must have run before any get, set or free.
        IntPtr value = new IntPtr(*(long*)self);
        GCHandle gCHandle = (GCHandle)value;
        // A null target gives null, and a target that is not a string would fail this cast; every
        // setter in this class stores a string.
        return (string)gCHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot* SetHandleTarget(gcroot* handle, string text)
    {
        IntPtr value = new IntPtr(*(long*)handle);
        GCHandle gCHandle = (GCHandle)value;
        // Replaces the earlier text and keeps the same handle, so the gcroot word is unchanged.
        gCHandle.Target = text;
        return handle;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(gcroot* self)
    {
        IntPtr value = new IntPtr(*(long*)self);
        GCHandle gCHandle = (GCHandle)value;
        // After Free the handle value is no longer valid, and the word is zeroed so that value is
        // not kept.
        gCHandle.Free();
        *(ulong*)self = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot* AllocHandle(gcroot* self)
    {
        // Alloc(null) creates a normal handle whose target is null until SetHandleTarget stores a
        // string. The handle value is then written as a 64-bit integer into self.
        IntPtr value = (IntPtr)GCHandle.Alloc(null);
        *(long*)self = (long)value;
        return self;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ValueType GetLockHandle()
    {
        // Returns null when no handle is held, otherwise a boxed GCHandle rebuilt from the stored
        // pointer.
        if (lockHandle != null)
        {
            IntPtr value = new IntPtr(lockHandle);
            return (ValueType)GCHandle.FromIntPtr(value);
        }
        return null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void ConstructLock(object value)
    {
        // The handle slot is cleared before SetLockObject stores the new lock object.
        lockHandle = null;
        SetLockObject(value);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockInitialized()
    {
        // The lock counts as ready once GetLockObject returns a non-null object.
        return GetLockObject() != null;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AddLockReference()
    {
        // With no lock object, a fresh one is built and the count restarts. A first call therefore
        // ends with lockRefCount 1, and a second call without a release ends with 2.
        if (!IsLockInitialized())
        {
            ConstructLock(new object());
            lockRefCount = 0;
        }
        lockRefCount++;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void RemoveLockReference()
    {
        // When the last reference is dropped, ReleaseLockObject frees the lock object; calls must
        // stay balanced with AddLockReference.
        lockRefCount--;
        // With a count of 2 the lock stays after one release; the release that takes it from 1 to
        // 0 frees it.
        if (lockRefCount == 0)
        {
            ReleaseLockObject();
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void EnterLock()
    {
        // Monitor.Enter blocks until the lock is free. The same thread must later call ExitLock,
        // since Monitor.Exit from a thread that does not hold the lock throws
        // SynchronizationLockException.
        Monitor.Enter(GetLockObject());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitLock()
    {
        Monitor.Exit(GetLockObject());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GlobalLock()
    {
        bool result = false;
        // With no lock object this returns false without blocking. Callers should call
        // GlobalUnlock only after getting true here.
        if (IsLockInitialized())
        {
            EnterLock();
            result = true;
        }
        return result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GlobalUnlock()
    {
        bool result = false;
        // Returns false and exits nothing when there is no lock object.
        if (IsLockInitialized())
        {
            ExitLock();
            result = true;
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AllocGlobalLock()
    {
        // The reference is taken first, so the lock object exists before the check. A true result
        // leaves one reference that DeallocGlobalLock must later drop.
        AddLockReference();
        return IsLockInitialized();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void DeallocGlobalLock()
    {
        // Drops the reference taken by AllocGlobalLock; after the last one is dropped, the lock
        // object is released.
        RemoveLockReference();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_m()
    {
        int result = 0;
        if (AllocGlobalLock())
        {
            // AllocHGlobal throws OutOfMemoryException rather than returning zero. The 256-byte
            // block gives 32 pointer slots, which matches __exit_list_size_m.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            // Begin and end hold the same encoded value, so the list starts empty.
            __onexitend_m = __onexitbegin_m;
            __exit_list_size_m = 32uL;
            result = 1;
        }
        // Returns 1 after setting up the list and 0 when no lock could be obtained.
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        if (AllocGlobalLock())
        {
            // Same 256-byte, 32-entry setup as _initatexit_m, but for the app-domain list.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }
        // Returns 1 whether or not the lock and list were set up.
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        // Uses the module that defines ThisModule, so tokens resolved here belong to that same
        // module.
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
    {
        // The pointer value is used as a metadata token, and the cast to int keeps only its low 32
        // bits. An invalid token makes ResolveMethodHandle throw, while a valid one yields the
        // method's native entry address.
        IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
