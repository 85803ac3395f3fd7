using System.Runtime.InteropServices;

namespace IntelIpp {
/// <summary>
/// Status returned by every signal-library call: 0 is success, errors are negative and warnings
/// positive. Only the codes the library stand-in (stubs/native/picoipp.c) returns are listed; the
/// numbers there must match these.
/// </summary>
public enum IppStatus {
	ippStsRelFreqErr = -83,
	ippStsSamplePhaseErr = -60,
	ippStsSampleFactorErr = -59,
	ippStsFIRLenErr = -26,
	ippStsFftFlagErr = -16,
	ippStsFftOrderErr = -15,
	ippStsDivByZeroErr = -10,
	ippStsMemAllocErr = -9,
	ippStsNullPtrErr = -8,
	ippStsSizeErr = -6,
	ippStsBadArgErr = -5,
	ippStsNoErr = 0,
	ippStsDivByZero = 6,
}

public enum IppHintAlgorithm {
	ippAlgHintNone,
	ippAlgHintFast,
	ippAlgHintAccurate
}

public enum IppWinType {
	ippWinBartlett,
	ippWinBlackman,
	ippWinHamming,
	ippWinHann,
	ippWinRect
}

public enum IppBool {
	ippFalse = 0,
	ippTrue = 1
}

public enum IppRoundMode {
	ippRndZero,
	ippRndNear,
	ippRndFinancial
}

public enum IppsZCType {
	ippZCR = 0,
	ippZCXor,
	ippZCC
}

public enum IppsIIRFilterType {
	ippButterworth,
	ippChebyshev1
}

[StructLayout(LayoutKind.Sequential)]
public struct Ipp32fc {
	public float re;
	public float im;
}

[StructLayout(LayoutKind.Sequential)]
public struct Ipp64fc {
	public double re;
	public double im;
}

/* Opaque states: the library allocates them and hands back a pointer; managed code never looks inside. */
public struct IppsFFTSpec_R_32f { }
public struct IppsFFTSpec_R_64f { }
public struct IppsFIRState_32f { }
public struct IppsFIRState_64f { }
public struct IppsFIRState64f_32f { }
public struct IppsIIRState_64f { }
public struct IppsIIRState64f_32f { }
public struct IppsHilbertSpec_32f32fc { }
public struct IppsWTFwdState_32f { }
public struct IppsWTInvState_32f { }
}
