using System.Runtime.InteropServices;
using System.Security;

namespace IntelIpp {
/// <summary>
/// Static P/Invoke bindings to the signal library. Every call needs an unsafe context, and any
/// managed buffer passed as a pointer must stay pinned for the whole call. Each returns IppStatus:
/// in IPP, errors are negative and warnings positive, so a check for &lt; 0 accepts warnings such
/// as zero input to Log10, while a check for != NoErr rejects them. SuppressUnmanagedCodeSecurity
/// skips the per-call permission stack walk for these entries.
/// </summary>
public class IppSignal {
/// <summary>
/// Every import below resolves against this single library. It is loaded on the first call, so a
/// missing DLL surfaces as DllNotFoundException there, not when the class loads. Entry points are
/// looked up by the names given in EntryPoint, not by the C# method names.
/// </summary>
internal const string libname = "picoipp.dll";
/* signal auxiliary functions */

/* /////////////////////////////////////////////////////////////////////////////
//  Name:       ippsLog10_32f_A21, ippsLog10_64f_A50
//  Purpose:    Performs an element-by-element calculation of the decimal
//              logarithm of the elements of the input vector.
//  Return:
//   ippStsNoErr             Ok
//   ippStsDivByZeroWrn      Input value is equal to 0.0f or 0.0;
//                           function is supressing the error
//   ippStsSrcDataErr        Input value is less than 0.0f or 0.0
//   ippStsSizeErr           Length is less or equal to 0
//  Parameters:
//   pSrc                    Pointer to the source vector.
//   pDest                   Pointer to the destination vector.
//   length                  Length of the vectors.
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsLog10_32f_A21")]
unsafe public static extern IppStatus ippsLog10_32f_A21(float * pSrc, float * pDest, int length);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsLog10_64f_A50")]
unsafe public static extern IppStatus ippsLog10_64f_A50(double * pSrc, double * pDest, int length);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:      ippsSignChangeRate_Count0_32f
//  Purpose:   calculate the number of sign changes and nuber of zero crossings
//  Parameters:
//    pSrc     source vector
//    len      length of the vector
//    pRes     Sign changing rate ( (sign changes) / (dataLen - 1) )
//  Return:
//   ippStsNoErr      OK
//   ippStsNullPtrErr pSrc==NULL
//   ippStsSizeErr    len<=0
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSignChangeRate_Count0_32f")]
unsafe public static extern IppStatus ippsSignChangeRate_Count0_32f(float * pSrc, int len, float * pRes);
/* ////////////////////////////////////////////////////////////////////////////
//  Names:      ippsAbs_32f_I, ippsAbs_32s_I, ippsAbs_64f_I
//
//  Purpose: calculate pointwise the absolut value of a signal
//  Parameters:
//   pSrcDst   pointer to the input/output vector
//   len    length of the vectors
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsAbs_32f_I")]
unsafe public static extern IppStatus ippsAbs_32f_I(float * pSrcDst, int len);
/// <summary>
/// In place: the signed input is overwritten, so copy it first if it is needed later.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsAbs_32s_I")]
unsafe public static extern IppStatus ippsAbs_32s_I(int * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsAbs_64f_I")]
unsafe public static extern IppStatus ippsAbs_64f_I(double * pSrcDst, int len);
/* ////////////////////////////////////////////////////////////////////////////
//  Names:      ippsAdd_64f_I,
//              ippsAdd_32f_I,
//              ippsAdd_16s_I,
//
//  Purpose: calculate the sum (item-by-item) of source vectors
//  Parameters:
//   pSrc      pointer to the input vector
//   pSrcDst pointer to the input/output vector
//   len       length of the vector(s)
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsAdd_16s_I")]
unsafe public static extern IppStatus ippsAdd_16s_I(short * pSrc, short * pSrcDst, int len);
/// <summary>
/// pSrcDst[i] += pSrc[i]. Both buffers must hold at least len floats.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsAdd_32f_I")]
unsafe public static extern IppStatus ippsAdd_32f_I(float * pSrc, float * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsAdd_64f_I")]
unsafe public static extern IppStatus ippsAdd_64f_I(double * pSrc, double * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsAutoCorr_32f")]
unsafe public static extern IppStatus ippsAutoCorr_32f(float * pSrc, int srcLen, float * pDst, int dstLen);
/// <summary>
/// Only lenDst samples of the linear convolution are written, starting bias samples into the full
/// result. This lets a caller extract a window without allocating the whole output.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsConvBiased_32f")]
unsafe public static extern IppStatus ippsConvBiased_32f(float * pSrc1, int len1, float * pSrc2, int len2, float * pDst, int lenDst, int bias);
/* ////////////////////////////////////////////////////////////////////////////
//  Name:       ippsConvCyclic8x8_32f
//
//  Purpose:    Performs 8x8 cyclic convolution on real vectors
//  Parameters:
//  x - pointer to the input array of length 8.
//  h - pointer to the input array of length 8.
//  y - pointer to the output array.
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsConvCyclic8x8_32f")]
unsafe public static extern IppStatus ippsConvCyclic8x8_32f(float * x, float * h, float * y);
/// <summary>
/// Full linear convolution writes lenSrc1 + lenSrc2 - 1 samples, so 100 and 16 inputs need a
/// 115-float destination.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsConv_32f")]
unsafe public static extern IppStatus ippsConv_32f(float * pSrc1, int lenSrc1, float * pSrc2, int lenSrc2, float * pDst);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:   ippsConvert_Sfs
//  Purpose: convert signal from one type to another
//           (like (float ->32u) or (16s ->float) 
//  Arguments:
//    pSrc      - pointer to the source vector
//    pDst      - pointer to the destination vector
//    len       - vector's length
//    rndMode   - rounding mode (roundzero value for integer functions only)
//    scaleFactor  - scale factor (integer functions only) 
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsConvert_16s32f")]
unsafe public static extern IppStatus ippsConvert_16s32f(short * pSrc, float * pDst, int len);
/// <summary>
/// The integer input is multiplied by 2^-scaleFactor. For example, scaleFactor 15 turns 16384 into
/// 0.5.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsConvert_16s64f_Sfs")]
unsafe public static extern IppStatus ippsConvert_16s64f_Sfs(short * pSrc, double * pDst, int len, int scaleFactor);
/// <summary>
/// Widening from float to double is exact, so no rounding occurs.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsConvert_32f64f")]
unsafe public static extern IppStatus ippsConvert_32f64f(float * pSrc, double * pDst, int len);
/// <summary>
/// Each value is multiplied by 2^-scaleFactor, rounded by rndMode, then saturated to the short
/// range. For example, 0.5 with scaleFactor -15 gives 16384, and anything beyond ±32767 clips
/// rather than wraps.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsConvert_64f16s_Sfs")]
unsafe public static extern IppStatus ippsConvert_64f16s_Sfs(double * pSrc, short * pDst, int len, IppRoundMode rndMode, int scaleFactor);
/// <summary>
/// Narrowing to float rounds each value to the nearest float.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsConvert_64f32f")]
unsafe public static extern IppStatus ippsConvert_64f32f(double * pSrc, float * pDst, int len);
/* /////////////////////////////////////////////////////////////////////////
//  Names:
//              ippsCopy_32f,
//              ippsCopy_64f
//  Purpose: copy source vector values to destination vector
//  Parameters:
//    pSrc     pointer to the source vector
//    pDst     pointer to the destination vector
//    len      vector's length
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsCopy_32f")]
unsafe public static extern IppStatus ippsCopy_32f(float * pSrc, float * pDst, int len);
/// <summary>
/// len counts elements, not bytes.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsCopy_64f")]
unsafe public static extern IppStatus ippsCopy_64f(double * pSrc, double * pDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsDivC_32f_I")]
unsafe public static extern IppStatus ippsDivC_32f_I(float val, float * pSrcDst, int len);
/// <summary>
/// Releases a spec from ippsFFTInitAlloc_R_32f. Free each spec exactly once and do not use the
/// pointer afterwards.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFFTFree_R_32f")]
unsafe public static extern IppStatus ippsFFTFree_R_32f(IppsFFTSpec_R_32f * pFFTSpec);
/// <summary>
/// Only specs from ippsFFTInitAlloc_R_64f belong here, and the pointer types keep them from being
/// mixed with 32f specs.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFFTFree_R_64f")]
unsafe public static extern IppStatus ippsFFTFree_R_64f(IppsFFTSpec_R_64f * pFFTSpec);
/// <summary>
/// The output is in CCS form: for N = 2^order real samples it writes N + 2 floats as Re0, Im0, Re1,
/// Im1 … Re(N/2), Im(N/2), with Im0 and Im(N/2) always zero. For example, order 10 needs a
/// 1024-float source and a 1026-float destination. pBuffer may be null, in which case the library
/// allocates its own work buffer on every call.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFFTFwd_RToCCS_32f")]
unsafe public static extern IppStatus ippsFFTFwd_RToCCS_32f(float * pSrc, float * pDst, IppsFFTSpec_R_32f * pFFTSpec, byte * pBuffer);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFFTFwd_RToCCS_64f")]
unsafe public static extern IppStatus ippsFFTFwd_RToCCS_64f(double * pSrc, double * pDst, IppsFFTSpec_R_64f * pFFTSpec, byte * pBuffer);
/// <summary>
/// order is log2 of the transform length, so order 10 means 1024 samples. flag selects where the
/// 1/N normalization goes and is passed through unchecked. The spec is written to *ppFFTSpec and is
/// owned by the caller until ippsFFTFree_R_32f releases it.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFFTInitAlloc_R_32f")]
unsafe public static extern IppStatus ippsFFTInitAlloc_R_32f(IppsFFTSpec_R_32f ** ppFFTSpec, int order, int flag, IppHintAlgorithm hint);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFFTInitAlloc_R_64f")]
unsafe public static extern IppStatus ippsFFTInitAlloc_R_64f(IppsFFTSpec_R_64f ** ppFFTSpec, int order, int flag, IppHintAlgorithm hint);
/// <summary>
/// The source must hold N + 2 floats in CCS form and the destination receives N reals. A forward
/// then inverse pass returns the original samples only if the flag given at init puts the 1/N
/// factor on one of the two sides.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFFTInv_CCSToR_32f")]
unsafe public static extern IppStatus ippsFFTInv_CCSToR_32f(float * pSrc, float * pDst, IppsFFTSpec_R_32f * pFFTSpec, byte * pBuffer);
/// <summary>
/// In place, the buffer must still hold N + 2 floats because the input is CCS. The real result
/// occupies the first N of them.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFFTInv_CCSToR_32f_I")]
unsafe public static extern IppStatus ippsFFTInv_CCSToR_32f_I(float * pSrcDst, IppsFFTSpec_R_32f * pFFTSpec, byte * pBuffer);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFFTInv_CCSToR_64f")]
unsafe public static extern IppStatus ippsFFTInv_CCSToR_64f(double * pSrc, double * pDst, IppsFFTSpec_R_64f * pFFTSpec, byte * pBuffer);
/* /////////////////////////////////////////////////////////////////////////////
//  Names:      ippsFIR64f_32f
//   Purpose:   FIR filter (single rate version) for float data type.
//  Arguments:
//   pSrc   pointer to the input vector
//   pDst   pointer to the output vector
//   numIters    number of iterations
//   pState  pointer to the filter state
//  Returns:
//   ippStsNoErr    Ok
//   ippStsNullPtrErr      pointer(s) to the data is NULL
//   ippStsSizeErr          length is less or equal zero
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIR64f_32f")]
unsafe public static extern IppStatus ippsFIR64f_32f(float * pSrc, float * pDst, int numIters, IppsFIRState64f_32f * pState);
/* /////////////////////////////////////////////////////////////////////////////
//                  Filters
///////////////////////////////////////////////////////////////////////////// */
/* /////////////////////////////////////////////////////////////////////////////
//  Name:       ippsFIRFree, ippsFIR64fFree
//  Purpose:    free memory allocated previously for the FIR filter state structure
//  Arguments:
//   pState    pointer to the filter state
//  Return:
//   ippStsNoErr     Ok.
//   ippStsNullPtrErr          pState == NULL
//   ippStsContextMatchErr     pState->idCtx != idCtxFIR
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRFree64f_32f")]
unsafe public static extern IppStatus ippsFIRFree64f_32f(IppsFIRState64f_32f * pState);
/// <summary>
/// Pass only states from ippsFIRInitAlloc_32f. Another state kind is rejected with
/// ippStsContextMatchErr.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRFree_32f")]
unsafe public static extern IppStatus ippsFIRFree_32f(IppsFIRState_32f * pState);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRFree_64f")]
unsafe public static extern IppStatus ippsFIRFree_64f(IppsFIRState_64f * pState);
/// <summary>
/// Cut-offs are fractions of the sample rate with 0 &lt; rLowFreq &lt; rHighFreq &lt; 0.5. For
/// example, 1 kHz to 3 kHz at 48 kHz gives 0.0208 and 0.0625. taps must hold tapsLen doubles.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRGenBandpass_64f")]
unsafe public static extern IppStatus ippsFIRGenBandpass_64f(double rLowFreq, double rHighFreq, double * taps, int tapsLen, IppWinType winType, IppBool doNormal);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRGenBandstop_64f")]
unsafe public static extern IppStatus ippsFIRGenBandstop_64f(double rLowFreq, double rHighFreq, double * taps, int tapsLen, IppWinType winType, IppBool doNormal);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRGenHighpass_64f")]
unsafe public static extern IppStatus ippsFIRGenHighpass_64f(double rfreq, double * taps, int tapsLen, IppWinType winType, IppBool doNormal);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRGenLowpass_64f")]
unsafe public static extern IppStatus ippsFIRGenLowpass_64f(double rfreq, double * taps, int tapsLen, IppWinType winType, IppBool doNormal);
/// <summary>
/// pDlyLine must hold tapsLen doubles.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRGetDlyLine_64f")]
unsafe public static extern IppStatus ippsFIRGetDlyLine_64f(IppsFIRState_64f * pState, double * pDlyLine);
/* /////////////////////////////////////////////////////////////////////////////
//                  FIR
///////////////////////////////////////////////////////////////////////////// */
/* /////////////////////////////////////////////////////////////////////////////
//  Name:       ippsFIRGetTaps_32f
//  Purpose:   get taps values from the FIR filter state structure
//  Parameters:
//   pTaps     pointer to the array (taps) to be gotten
//   pState    pointer to the filter state
//  Returns:
//   ippStsNoErr        no errors
//   ippStsNullPtrErr   pState == NULL || pTaps == NULL ;
//   ippStsContextMatchErr    !ownFIRCreateTapsGetTaps_,pState->idCtx == idCtxFIR
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRGetTaps_32f")]
unsafe public static extern IppStatus ippsFIRGetTaps_32f(IppsFIRState_32f * pState, float * pTaps);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:       ippsFIRInitAlloc, ippsFIR64fInitAlloc
//  Purpose:    initialize and allocate memory for the FIR filter state structure
//  Parameters:
//   pTaps        pointer to the taps values (bandpass FIR filter coefficients)
//   tapsLen       length of array of the taps
//   pDlyLine      pointer to the array, containing delay line values
//                 or NULL for zero initialization
//   pState       pointer to the pointer to the FIR filter state structure
//                 that is to be initializate
//  Return:
//   ippStsNoErr       Ok
//   ippStsNullPtrErr       pState==NULL or pTaps == NULL
//   ippStsMemAllocErr      error occured in memory allocation
//   ippStsFIRLenErr        tapsLen <= 0
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRInitAlloc64f_32f")]
unsafe public static extern IppStatus ippsFIRInitAlloc64f_32f(IppsFIRState64f_32f ** pState, double * pTaps, int tapsLen, float * pDlyLine);
/// <summary>
/// pDlyLine, when given, holds tapsLen values, and null starts from zeros. The state is owned by
/// the caller and must be released with ippsFIRFree_32f, not the 64f or 64f_32f free.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRInitAlloc_32f")]
unsafe public static extern IppStatus ippsFIRInitAlloc_32f(IppsFIRState_32f ** pState, float * pTaps, int tapsLen, float * pDlyLine);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRInitAlloc_64f")]
unsafe public static extern IppStatus ippsFIRInitAlloc_64f(IppsFIRState_64f ** pState, double * pTaps, int tapsLen, double * pDlyLine);
/// <summary>
/// Multirate FIR that uses the caller's own delay line instead of a state object. Each iteration
/// reads downFactor samples and writes upFactor samples, so up 3, down 2 and 100 iterations read
/// 200 samples and write 300. Phases must lie in 0 ≤ phase &lt; factor. pDlyLine is updated in
/// place, so passing the same array to the next call continues the signal without a seam.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRMR32f_Direct_16s_Sfs")]
unsafe public static extern IppStatus ippsFIRMR32f_Direct_16s_Sfs(short * pSrc, short * pDst, int numIters, float * pTaps, int tapsLen, int upFactor, int upPhase, int downFactor, int downPhase, short * pDlyLine, int scaleFactor);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRMR64f_Direct_32f")]
unsafe public static extern IppStatus ippsFIRMR64f_Direct_32f(float * pSrc, float * pDst, int numIters, double * pTaps, int tapsLen, int upFactor, int upPhase, int downFactor, int downPhase, float * pDlyLine);
/// <summary>
/// The in-place buffer must be large enough for both numIters × downFactor inputs and numIters ×
/// upFactor outputs, whichever is larger.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRMR64f_Direct_32f_I")]
unsafe public static extern IppStatus ippsFIRMR64f_Direct_32f_I(float * pSrcDst, int numIters, double * pTaps, int tapsLen, int upFactor, int upPhase, int downFactor, int downPhase, float * pDlyLine);
/// <summary>
/// The delay line holds tapsLen floats, the sample type, even though the taps are double.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRSetDlyLine64f_32f")]
unsafe public static extern IppStatus ippsFIRSetDlyLine64f_32f(IppsFIRState64f_32f * pState, float * pDlyLine);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:        ippsFIRSetDlyLine_32f,
//               ippsFIRSetDlyLine_64f
//  Purpose:   set values to the filter delay line
//  Parameters:
//   pDlyLine      pointer to the delay line values
//   pState       pointer to the filter state.
//  Return:
//   ippStsNoErr            Ok
//   ippStsNullPtrErr       pState == NULL or pDlyLine == NULL
//   ippStsContextMatchErr  pState->idCtx == idCtxFIR
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRSetDlyLine_32f")]
unsafe public static extern IppStatus ippsFIRSetDlyLine_32f(IppsFIRState_32f * pState, float * pDlyLine);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIRSetDlyLine_64f")]
unsafe public static extern IppStatus ippsFIRSetDlyLine_64f(IppsFIRState_64f * pState, double * pDlyLine);
/// <summary>
/// Reads and writes numIters samples. The delay line in pState carries between calls, so feeding a
/// signal in blocks gives the same output as one long call.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIR_32f")]
unsafe public static extern IppStatus ippsFIR_32f(float * pSrc, float * pDst, int numIters, IppsFIRState_32f * pState);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFIR_64f")]
unsafe public static extern IppStatus ippsFIR_64f(double * pSrc, double * pDst, int numIters, IppsFIRState_64f * pState);
/// <summary>
/// maskSize should be odd. IPP reduces an even size by one and returns a warning status instead of
/// an error.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsFilterMedian_32f_I")]
unsafe public static extern IppStatus ippsFilterMedian_32f_I(float * pSrcDst, int len, int maskSize);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsHilbertFree_32f32fc")]
unsafe public static extern IppStatus ippsHilbertFree_32f32fc(IppsHilbertSpec_32f32fc * pSpec);
/// <summary>
/// The spec is tied to one length, so a different block size needs a new spec. Release it with
/// ippsHilbertFree_32f32fc.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsHilbertInitAlloc_32f32fc")]
unsafe public static extern IppStatus ippsHilbertInitAlloc_32f32fc(IppsHilbertSpec_32f32fc ** pSpec, int length, IppHintAlgorithm hint);
/// <summary>
/// Writes length complex samples into pDst. The real part repeats the input and the imaginary part
/// is its Hilbert transform, which gives the analytic signal. length must equal the value the spec
/// was created with.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsHilbert_32f32fc")]
unsafe public static extern IppStatus ippsHilbert_32f32fc(float * pSrc, [In,Out] Ipp32fc[] pDst, IppsHilbertSpec_32f32fc * pSpec);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:       ippsIIR64f_32f
//  Arguments:
//   pState
//   pSrc
//   pDst
//   len
//  Returns:
//   ippStsNoErr          Ok
//   ippStsNullPtrErr     pState == NULL; pSrc == NULL; pDst == NULL
//   ippStsSizeErr        len <= 0
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsIIR64f_32f")]
unsafe public static extern IppStatus ippsIIR64f_32f(float * pSrc, float * pDst, int len, IppsIIRState64f_32f * pState);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:       ippsIIRFree
//  Purpose:    Frees memory allocated for the IIR filter state structure
//  Arguments:
//   pState    Pointer to the IIR filter state structure to be freed
//  Return:
//   ippStsNoErr          Ok
//   ippStsNullPtrErr     pState == NULL
//   ippStsContextMatchErr   pState->idCtx != idCtxIIR
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsIIRFree64f_32f")]
unsafe public static extern IppStatus ippsIIRFree64f_32f(IppsIIRState64f_32f * pState);
/// <summary>
/// Releases a state from ippsIIRInitAlloc_64f. The pointer is invalid afterwards.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsIIRFree_64f")]
unsafe public static extern IppStatus ippsIIRFree_64f(IppsIIRState_64f * pState);
/// <summary>
/// rFreq is normalized to the sample rate and must lie in (0, 0.5). pTaps must hold 2 × (order + 1)
/// doubles, for example 10 for order 4, laid out as ippsIIRInitAlloc expects. ripple only matters
/// for Chebyshev designs.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsIIRGenHighpass_64f")]
unsafe public static extern IppStatus ippsIIRGenHighpass_64f(double rFreq, double ripple, int order, double * pTaps, IppsIIRFilterType filterType);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsIIRGenLowpass_64f")]
unsafe public static extern IppStatus ippsIIRGenLowpass_64f(double rFreq, double ripple, int order, double * pTaps, IppsIIRFilterType filterType);
/// <summary>
/// pTaps holds 2 × (order + 1) values: order + 1 numerator coefficients, then order + 1 denominator
/// coefficients, and the first denominator coefficient must be non-zero. For order 2 that is 6
/// taps, and a supplied delay line holds 2 values. Release the state with ippsIIRFree64f_32f.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsIIRInitAlloc64f_32f")]
unsafe public static extern IppStatus ippsIIRInitAlloc64f_32f(IppsIIRState64f_32f ** ppState, double * pTaps, int order, double * pDlyLine);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsIIRInitAlloc_64f")]
unsafe public static extern IppStatus ippsIIRInitAlloc_64f(IppsIIRState_64f ** ppState, double * pTaps, int order, double * pDlyLine);
/// <summary>
/// The delay line is double even though the signal is float, because this state filters in 64-bit
/// internally.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsIIRSetDlyLine64f_32f")]
unsafe public static extern IppStatus ippsIIRSetDlyLine64f_32f(IppsIIRState64f_32f * pState, double * pDlyLine);
/// <summary>
/// The filter history lives in pState, so successive blocks continue the same signal. Use a fresh
/// or reset state for unrelated data.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsIIR_64f")]
unsafe public static extern IppStatus ippsIIR_64f(double * pSrc, double * pDst, int len, IppsIIRState_64f * pState);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:      ippsMagnitude
//  Purpose:   compute complex vector magnitude
//  Parameters:
//   pSrc   pointer to the input complex vector
//   pDst    pointer to the output magnitude vector
//   len     length of the vectors
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMagnitude_32fc")]
unsafe public static extern IppStatus ippsMagnitude_32fc([In,Out] Ipp32fc[] pSrc, float * pDst, int len);
/// <summary>
/// Same native entry as the array overload above. This one takes a raw pointer, so the caller must
/// keep the memory pinned with fixed or allocate it natively.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMagnitude_32fc")]
unsafe public static extern IppStatus ippsMagnitude_32fc(Ipp32fc * pSrc, float * pDst, int len);
/// <summary>
/// The array overload hands the managed array to the marshaler, which keeps it in place for the
/// call. The pointer overload below needs caller-pinned memory.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMagnitude_64fc")]
unsafe public static extern IppStatus ippsMagnitude_64fc([In,Out] Ipp64fc[] pSrc, double * pDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMagnitude_64fc")]
unsafe public static extern IppStatus ippsMagnitude_64fc(Ipp64fc * pSrc, double * pDst, int len);
/// <summary>
/// If the maximum occurs more than once, the index of the first occurrence is returned.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMaxIndx_16s")]
unsafe public static extern IppStatus ippsMaxIndx_16s(short * pSrc, int len, short * pMax, int * pIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMaxIndx_32f")]
unsafe public static extern IppStatus ippsMaxIndx_32f(float * pSrc, int len, float * pMax, int * pIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMaxIndx_32s")]
unsafe public static extern IppStatus ippsMaxIndx_32s(int * pSrc, int len, int * pMax, int * pIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMaxIndx_64f")]
unsafe public static extern IppStatus ippsMaxIndx_64f(double * pSrc, int len, double * pMax, int * pIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMax_16s")]
unsafe public static extern IppStatus ippsMax_16s(short * pSrc, int len, short * pMax);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMax_32f")]
unsafe public static extern IppStatus ippsMax_32f(float * pSrc, int len, float * pMax);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMax_32s")]
unsafe public static extern IppStatus ippsMax_32s(int * pSrc, int len, int * pMax);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMax_64f")]
unsafe public static extern IppStatus ippsMax_64f(double * pSrc, int len, double * pMax);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:      ippsMean
//  Purpose:   find mean of vector's values
//  Parameters:
//   pSrc    pointer to the input vector
//   pMean   pointer to the output result.
//   len     length of the vector
//   hint    ippAlgHintAccurate high-accuracy (for 32f version only)
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMean_32f")]
unsafe public static extern IppStatus ippsMean_32f(float * pSrc, int len, float * pMean, IppHintAlgorithm hint);
/// <summary>
/// Unlike the 32f version there is no hint parameter, since the accuracy option applies only to
/// 32f.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMean_64f")]
unsafe public static extern IppStatus ippsMean_64f(double * pSrc, int len, double * pMean);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinIndx_16s")]
unsafe public static extern IppStatus ippsMinIndx_16s(short * pSrc, int len, short * pMin, int * pIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinIndx_32f")]
unsafe public static extern IppStatus ippsMinIndx_32f(float * pSrc, int len, float * pMin, int * pIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinIndx_32s")]
unsafe public static extern IppStatus ippsMinIndx_32s(int * pSrc, int len, int * pMin, int * pIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinIndx_64f")]
unsafe public static extern IppStatus ippsMinIndx_64f(double * pSrc, int len, double * pMin, int * pIndx);
/// <summary>
/// Finds both extremes and their indices in one pass over the data, instead of separate Min and Max
/// calls.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinMaxIndx_16s")]
unsafe public static extern IppStatus ippsMinMaxIndx_16s(short * pSrc, int len, short * pMin, int * pMinIndx, short * pMax, int * pMaxIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinMaxIndx_32f")]
unsafe public static extern IppStatus ippsMinMaxIndx_32f(float * pSrc, int len, float * pMin, int * pMinIndx, float * pMax, int * pMaxIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinMaxIndx_32s")]
unsafe public static extern IppStatus ippsMinMaxIndx_32s(int * pSrc, int len, int * pMin, int * pMinIndx, int * pMax, int * pMaxIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinMaxIndx_64f")]
unsafe public static extern IppStatus ippsMinMaxIndx_64f(double * pSrc, int len, double * pMin, int * pMinIndx, double * pMax, int * pMaxIndx);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinMax_16s")]
unsafe public static extern IppStatus ippsMinMax_16s(short * pSrc, int len, short * pMin, short * pMax);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinMax_32f")]
unsafe public static extern IppStatus ippsMinMax_32f(float * pSrc, int len, float * pMin, float * pMax);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinMax_32s")]
unsafe public static extern IppStatus ippsMinMax_32s(int * pSrc, int len, int * pMin, int * pMax);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMinMax_64f")]
unsafe public static extern IppStatus ippsMinMax_64f(double * pSrc, int len, double * pMin, double * pMax);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMin_16s")]
unsafe public static extern IppStatus ippsMin_16s(short * pSrc, int len, short * pMin);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMin_32f")]
unsafe public static extern IppStatus ippsMin_32f(float * pSrc, int len, float * pMin);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMin_32s")]
unsafe public static extern IppStatus ippsMin_32s(int * pSrc, int len, int * pMin);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMin_64f")]
unsafe public static extern IppStatus ippsMin_64f(double * pSrc, int len, double * pMin);
/* /////////////////////////////////////////////////////////////////////////
//  Names:      ippsMulC_32f_I, ippsMulC_64f_I,
//              ippsMul_32f_I, ippsMul_64f_I
//  Purpose: multiplies the elements of source vectors by coefficients item-by-item
//  Parameters:
//   val        constant value
//   pSrc      pointer to the input vector
//   pSrcDst    pointer to the input/output vector
//   len       length of the vector(s)
//  Return:
//   ippStsNoErr       Ok
//   ippStsNullPtrErr  pSrc == NULL or pSrcDst == NULL
//   ippStsSizeErr     len is less or equal to zero.
// */
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMulC_32f_I")]
unsafe public static extern IppStatus ippsMulC_32f_I(float val, float * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMulC_64f_I")]
unsafe public static extern IppStatus ippsMulC_64f_I(double val, double * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMul_32f_I")]
unsafe public static extern IppStatus ippsMul_32f_I(float * pSrc, float * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsMul_64f_I")]
unsafe public static extern IppStatus ippsMul_64f_I(double * pSrc, double * pSrcDst, int len);
/* /////////////////////////////////////////////////////////////////////////////
//                  Vector Linear Transforms
///////////////////////////////////////////////////////////////////////////// */
/* /////////////////////////////////////////////////////////////////////////////
//  Name:       ippsNormalize
//  Purpose:    normalizes values of input vector.
//  Arguments:
//   pSrc    pointer to the input vector
//   pDst    pointer to the output vector
//   len     length of the vectors
//   vsub    value subtraced from each vector element
//   vdiv    value used for divide every vector element
//  Returns:
//   ippStsNoErr       Ok
//   ippStsNullPtrErr  pSrc == NULL or pDst == NULL
//   ippStsDivByZero   vdiv == 0
//   ippStsSizeErr     len is less or equal to zero.
// */
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsNormalize_32f")]
unsafe public static extern IppStatus ippsNormalize_32f(float * pSrc, float * pDst, int len, float vsub, float vdiv);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:       ippsSampleDown
//  Purpose:   lowers sampling rate of a source vector by factor and phase
//  Arguments:
//   pSrc        pointer to the source vector
//   srcLen      length of the source vector
//   pDst        pointer to the destination vector
//   dstLen      pointer to the length of the destination vector
//   factor      down-sampling rate factor
//   phase       pointer to the down-sampling phase offset
//  Returns:
//   ippStsNoErr        Ok
//   ippStsNullPtrErr   pSrc == NULL or pDst == NULL
//   ippStsFIRDivFactorErr     factor <= 0
//   ippStsFIRDivPhaseErr      phase <= 0 or phase >= factor
//   ippStsSizeErr      srcLen < factor
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSampleDown_32f")]
unsafe public static extern IppStatus ippsSampleDown_32f(float * pSrc, int srcLen, float * pDst, int * dstLen, int factor, int * phase);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:       ippsSampleUp
//  Purpose:   increases sampling rate of a source vector by factor and phase
//  Arguments:
//   pSrc       pointer to the source vector
//   srcLen     length of the source vector
//   pDst       pointer to the destination vector
//   dstLen     pointer to the length of the destination vector
//   factor     up-sampling rate factor
//   phase      pointer to the up-sampling phase offset
//  Returns:
//   ippStsNoErr        Ok
//   ippStsNullPtrErr   pSrc == NULL or pDst == NULL
//   ippStsFIRDivFactorErr     factor <= 0
//   ippStsFIRDivPhaseErr      phase < 0 or phase >= factor
//   ippStsSizeErr      srcLen < factor
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSampleUp_32f")]
unsafe public static extern IppStatus ippsSampleUp_32f(float * pSrc, int srcLen, float * pDst, int * dstLen, int factor, int * phase);
/* ////////////////////////////////////////////////////////////////////////////
//  Names:      ippsSet_16s, ippsSet_32f, ippsSet_32fc,
//              ippsSet_32s, ippsSet_64f, ippsSet_64fc
//  Purpose:    set the elements of vector to a constant value.
//  Parameters:
//   pDst    pointer to the destination vector.
//   val     scalar value for vector initializing.
//   len     length of the vector
//  Return:
//   ippStsNoErr  OK
//   ippStsNullPtrErr   pDst == NULL
//   ippStsSizeErr      len is less or equal to zero.
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSet_16s")]
unsafe public static extern IppStatus ippsSet_16s(short val, short * pDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSet_32f")]
unsafe public static extern IppStatus ippsSet_32f(float val, float * pDst, int len);
/// <summary>
/// The fill value is passed by value and the array is marshaled in both directions so the filled
/// elements come back. len must not exceed the array length.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSet_32fc")]
unsafe public static extern IppStatus ippsSet_32fc(Ipp32fc val, [In,Out] Ipp32fc[] pDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSet_32s")]
unsafe public static extern IppStatus ippsSet_32s(int val, int * pDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSet_64f")]
unsafe public static extern IppStatus ippsSet_64f(double val, double * pDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSet_64fc")]
unsafe public static extern IppStatus ippsSet_64fc(Ipp64fc val, [In,Out] Ipp64fc[] pDst, int len);
/* /////////////////////////////////////////////////////////////////////////
//  Name:      ippsSortAscend
//  Purpose:   sorts vector's elements in ascending order
//  Arguments:
//   pSrcDst -  pointer to the input/output array
//   len     -  length of the arrays in elements
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSortAscend_32f_I")]
unsafe public static extern IppStatus ippsSortAscend_32f_I(float * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSortAscend_64f_I")]
unsafe public static extern IppStatus ippsSortAscend_64f_I(double * pSrcDst, int len);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:      ippsStdDev
//  Purpose:   find standard deviation of vector's values
//  Parameters:
//   pSrc    pointer to the input vector
//   pStdDev   pointer to the output result.
//   len           length of the vector
//   hint          ippAlgHintAccurate high-accuracy (for 32f version only)
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsStdDev_32f")]
unsafe public static extern IppStatus ippsStdDev_32f(float * pSrc, int len, float * pStdDev, IppHintAlgorithm hint);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSubC_32f_I")]
unsafe public static extern IppStatus ippsSubC_32f_I(float val, float * pSrcDst, int len);
/// <summary>
/// Operand order: pSrcDst[i] becomes pSrcDst[i] - pSrc[i], not the other way round.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSub_32f_I")]
unsafe public static extern IppStatus ippsSub_32f_I(float * pSrc, float * pSrcDst, int len);
/// <summary>
/// The window sums are written as float because 16-bit sums overflow quickly: four samples of 32767
/// already total 131068.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsSumWindow_16s32f")]
unsafe public static extern IppStatus ippsSumWindow_16s32f(short * pSrc, float * pDst, int len, int maskSize);
/* // Name:         ippsWTFwd_32f
//
// Purpose:      forward wavelet transform a signal
//
// Parameters:
//  pSrc         pointer to the source signal
//  pDstLow      pointer to the destination low subband signal
//  pDstHigh     pointer to the destination high subband signal
//  dstLen       length of the destination subband signal
//  pState       pointer to the state structure
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWTFwdFree_32f")]
unsafe public static extern IppStatus ippsWTFwdFree_32f(IppsWTFwdState_32f * pState);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWTFwdGetDlyLine_32f")]
unsafe public static extern IppStatus ippsWTFwdGetDlyLine_32f(IppsWTFwdState_32f * pState, float * pDlyLow, float * pDlyHigh);
/// <summary>
/// The offsets shift each filter's alignment, and they must match those used by the matching
/// inverse state for a round trip to line up. The state is freed with ippsWTFwdFree_32f.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWTFwdInitAlloc_32f")]
unsafe public static extern IppStatus ippsWTFwdInitAlloc_32f(IppsWTFwdState_32f ** pState, float * pTapsLow, int lenLow, int offsLow, float * pTapsHigh, int lenHigh, int offsHigh);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWTFwdSetDlyLine_32f")]
unsafe public static extern IppStatus ippsWTFwdSetDlyLine_32f(IppsWTFwdState_32f * pState, float * pDlyLow, float * pDlyHigh);
/// <summary>
/// Two-band analysis: 2 × dstLen source samples produce dstLen low and dstLen high samples. For
/// example, 512 in gives 256 per band. The state's delay lines carry across calls, so consecutive
/// blocks join without edge effects.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWTFwd_32f")]
unsafe public static extern IppStatus ippsWTFwd_32f(float * pSrc, float * pDstLow, float * pDstHigh, int dstLen, IppsWTFwdState_32f * pState);
/* // Name:         ippsWTInv_32f
//
// Purpose:      inverse wavelet transform a signal
//
// Parameters:
//  pSrcLow      pointer to the source low subband signal
//  pSrcHigh     pointer to the source high subband signal
//  srcLen       length of the source subband signal
//  pDst         pointer to the destination subband signal
//  pState       pointer to the state structure
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWTInvFree_32f")]
unsafe public static extern IppStatus ippsWTInvFree_32f(IppsWTInvState_32f * pState);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWTInvGetDlyLine_32f")]
unsafe public static extern IppStatus ippsWTInvGetDlyLine_32f(IppsWTInvState_32f * pState, float * pDlyLow, float * pDlyHigh);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWTInvInitAlloc_32f")]
unsafe public static extern IppStatus ippsWTInvInitAlloc_32f(IppsWTInvState_32f ** pState, float * pTapsLow, int lenLow, int offsLow, float * pTapsHigh, int lenHigh, int offsHigh);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWTInvSetDlyLine_32f")]
unsafe public static extern IppStatus ippsWTInvSetDlyLine_32f(IppsWTInvState_32f * pState, float * pDlyLow, float * pDlyHigh);
/// <summary>
/// The inverse of ippsWTFwd_32f writes 2 × srcLen output samples from srcLen samples in each band.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWTInv_32f")]
unsafe public static extern IppStatus ippsWTInv_32f(float * pSrcLow, float * pSrcHigh, int srcLen, float * pDst, IppsWTInvState_32f * pState);
/// <summary>
/// Multiplies the data in place by the window. Apply it before an FFT, not after.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWinBartlett_32f_I")]
unsafe public static extern IppStatus ippsWinBartlett_32f_I(float * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWinBartlett_64f_I")]
unsafe public static extern IppStatus ippsWinBartlett_64f_I(double * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWinBlackmanStd_32f_I")]
unsafe public static extern IppStatus ippsWinBlackmanStd_32f_I(float * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWinHamming_32f_I")]
unsafe public static extern IppStatus ippsWinHamming_32f_I(float * pSrcDst, int len);
/// <summary>
/// The Hann window scales the first and last samples to zero.
/// </summary>
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWinHann_32f_I")]
unsafe public static extern IppStatus ippsWinHann_32f_I(float * pSrcDst, int len);
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsWinHann_64f_I")]
unsafe public static extern IppStatus ippsWinHann_64f_I(double * pSrcDst, int len);
/* /////////////////////////////////////////////////////////////////////////////
//  Name:      ippsZeroCrossing
//  Purpose:   compute the zero crossing rate
//  Context:   ippsZeroCrossing_32f
//  Returns:
//    ippStsNoErr         input pointers and lengths are valid
//    ippStsNullPtrErr    either src or val pointer is null
//    ippStsSizeErr       len is less than 1
//    ippStsRangeErr      input arguments are out of defined range
//  Parameters:
//   pSrc              pointer to the signal vector
//   len               number of elements in the signal vector
//   pValZCR           pointer to the computed zero crossing value
//   zcType            option for zero crossing counting type
*/
[SuppressUnmanagedCodeSecurity()]
[DllImport(libname, EntryPoint = "Velbebex_ippsZeroCrossing_32f")]
unsafe public static extern IppStatus ippsZeroCrossing_32f(float * pSrc, uint len, float * pValZCR, IppsZCType zcType);
}
}
