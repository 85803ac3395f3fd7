/*
 * Stand-in for picoipp.dll, the vendor's build of the Intel IPP signal-processing library that
 * 027_IntelIpp (IntelIpp.IppSignal) binds to. It exports exactly the entry points the
 * Velbebex.Performance.IPP classes call, under the names IppSignal.cs gives them, and does the same maths in plain C: element-wise
 * arithmetic, statistics, levels, sample-down, sign-change count, biased convolution, windows,
 * windowed-sinc FIR design, FIR filtering with a delay line, real FFT in CCS layout and complex
 * magnitude. Status codes match IntelIpp.IppStatus (027_IntelIpp/src/IppTypes.cs).
 * Built by 027_IntelIpp/IntelIpp.csproj: gcc -shared -fPIC -O2 -o libpicoipp.so picoipp.c -lm
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>

typedef int IppStatus;
enum {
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
    ippStsDivByZero = 6
};

enum { ippWinBartlett, ippWinBlackman, ippWinHamming, ippWinHann, ippWinRect };

enum {
    IPP_FFT_DIV_FWD_BY_N = 1,
    IPP_FFT_DIV_INV_BY_N = 2,
    IPP_FFT_DIV_BY_SQRTN = 4,
    IPP_FFT_NODIV_BY_ANY = 8
};

#define EXPORT __attribute__((visibility("default")))

#ifndef M_PI
#define M_PI 3.14159265358979323846
#endif

#define CHECK(p) if (!(p)) return ippStsNullPtrErr
#define CHECK_LEN(n) if ((n) <= 0) return ippStsSizeErr

/* ---------------------------------------------------------------- element-wise arithmetic */

EXPORT IppStatus Velbebex_ippsAdd_32f_I(const float *pSrc, float *pSrcDst, int len)
{
    CHECK(pSrc && pSrcDst); CHECK_LEN(len);
    for (int i = 0; i < len; i++) pSrcDst[i] += pSrc[i];
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsMul_32f_I(const float *pSrc, float *pSrcDst, int len)
{
    CHECK(pSrc && pSrcDst); CHECK_LEN(len);
    for (int i = 0; i < len; i++) pSrcDst[i] *= pSrc[i];
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsMulC_32f_I(float val, float *pSrcDst, int len)
{
    CHECK(pSrcDst); CHECK_LEN(len);
    for (int i = 0; i < len; i++) pSrcDst[i] *= val;
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsDivC_32f_I(float val, float *pSrcDst, int len)
{
    CHECK(pSrcDst); CHECK_LEN(len);
    if (val == 0.0f) return ippStsDivByZeroErr;
    for (int i = 0; i < len; i++) pSrcDst[i] /= val;
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsSubC_32f_I(float val, float *pSrcDst, int len)
{
    CHECK(pSrcDst); CHECK_LEN(len);
    for (int i = 0; i < len; i++) pSrcDst[i] -= val;
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsAbs_32f_I(float *pSrcDst, int len)
{
    CHECK(pSrcDst); CHECK_LEN(len);
    for (int i = 0; i < len; i++) pSrcDst[i] = fabsf(pSrcDst[i]);
    return ippStsNoErr;
}

/* Zero input gives -inf and the divide-by-zero warning (positive status), as the library does. */
EXPORT IppStatus Velbebex_ippsLog10_32f_A21(const float *pSrc, float *pDst, int len)
{
    CHECK(pSrc && pDst); CHECK_LEN(len);
    IppStatus st = ippStsNoErr;
    for (int i = 0; i < len; i++) {
        if (pSrc[i] == 0.0f) st = ippStsDivByZero;
        pDst[i] = log10f(pSrc[i]);
    }
    return st;
}

EXPORT IppStatus Velbebex_ippsSet_32f(float val, float *pDst, int len)
{
    CHECK(pDst); CHECK_LEN(len);
    for (int i = 0; i < len; i++) pDst[i] = val;
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsCopy_32f(const float *pSrc, float *pDst, int len)
{
    CHECK(pSrc && pDst); CHECK_LEN(len);
    memmove(pDst, pSrc, (size_t)len * sizeof(float));
    return ippStsNoErr;
}

/* ---------------------------------------------------------------- statistics and levels */

EXPORT IppStatus Velbebex_ippsMean_32f(const float *pSrc, int len, float *pMean, int hint)
{
    (void)hint;
    CHECK(pSrc && pMean); CHECK_LEN(len);
    double sum = 0;
    for (int i = 0; i < len; i++) sum += pSrc[i];
    *pMean = (float)(sum / len);
    return ippStsNoErr;
}

/* Sample standard deviation: sqrt(sum((x - mean)^2) / (len - 1)); len must be at least 2. */
EXPORT IppStatus Velbebex_ippsStdDev_32f(const float *pSrc, int len, float *pStdDev, int hint)
{
    (void)hint;
    CHECK(pSrc && pStdDev);
    if (len <= 1) return ippStsSizeErr;
    double sum = 0, sq = 0;
    for (int i = 0; i < len; i++) sum += pSrc[i];
    double mean = sum / len;
    for (int i = 0; i < len; i++) sq += (pSrc[i] - mean) * (pSrc[i] - mean);
    *pStdDev = (float)sqrt(sq / (len - 1));
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsMinMax_32f(const float *pSrc, int len, float *pMin, float *pMax)
{
    CHECK(pSrc && pMin && pMax); CHECK_LEN(len);
    float mn = pSrc[0], mx = pSrc[0];
    for (int i = 1; i < len; i++) {
        if (pSrc[i] < mn) mn = pSrc[i];
        if (pSrc[i] > mx) mx = pSrc[i];
    }
    *pMin = mn; *pMax = mx;
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsMinMax_16s(const short *pSrc, int len, short *pMin, short *pMax)
{
    CHECK(pSrc && pMin && pMax); CHECK_LEN(len);
    short mn = pSrc[0], mx = pSrc[0];
    for (int i = 1; i < len; i++) {
        if (pSrc[i] < mn) mn = pSrc[i];
        if (pSrc[i] > mx) mx = pSrc[i];
    }
    *pMin = mn; *pMax = mx;
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsMax_32f(const float *pSrc, int len, float *pMax)
{
    CHECK(pSrc && pMax); CHECK_LEN(len);
    float mx = pSrc[0];
    for (int i = 1; i < len; i++) if (pSrc[i] > mx) mx = pSrc[i];
    *pMax = mx;
    return ippStsNoErr;
}

/* The first occurrence of the maximum gives the index. */
EXPORT IppStatus Velbebex_ippsMaxIndx_32f(const float *pSrc, int len, float *pMax, int *pIndx)
{
    CHECK(pSrc && pMax && pIndx); CHECK_LEN(len);
    int idx = 0;
    for (int i = 1; i < len; i++) if (pSrc[i] > pSrc[idx]) idx = i;
    *pMax = pSrc[idx]; *pIndx = idx;
    return ippStsNoErr;
}

/* Counts the sign changes between neighbours; zero counts as positive. */
EXPORT IppStatus Velbebex_ippsSignChangeRate_Count0_32f(const float *pSrc, int len, float *pRes)
{
    CHECK(pSrc && pRes); CHECK_LEN(len);
    int count = 0;
    for (int i = 1; i < len; i++)
        if ((pSrc[i] >= 0.0f) != (pSrc[i - 1] >= 0.0f)) count++;
    *pRes = (float)count;
    return ippStsNoErr;
}

/* pDst[n] = pSrc[*phase + n * factor]; *dstLen gets the count and *phase the phase for the next block. */
EXPORT IppStatus Velbebex_ippsSampleDown_32f(const float *pSrc, int srcLen, float *pDst, int *dstLen,
                                             int factor, int *phase)
{
    CHECK(pSrc && pDst && dstLen && phase); CHECK_LEN(srcLen);
    if (factor <= 0) return ippStsSampleFactorErr;
    if (*phase < 0 || *phase >= factor) return ippStsSamplePhaseErr;
    int n = 0, i = *phase;
    for (; i < srcLen; i += factor) pDst[n++] = pSrc[i];
    *dstLen = n;
    *phase = i - srcLen;
    return ippStsNoErr;
}

/* ---------------------------------------------------------------- convolution */

/* Writes lenDst values of the linear convolution of pSrc1 and pSrc2, starting bias values in. */
EXPORT IppStatus Velbebex_ippsConvBiased_32f(const float *pSrc1, int len1, const float *pSrc2, int len2,
                                             float *pDst, int lenDst, int bias)
{
    CHECK(pSrc1 && pSrc2 && pDst);
    if (len1 <= 0 || len2 <= 0 || lenDst <= 0) return ippStsSizeErr;
    for (int n = 0; n < lenDst; n++) {
        int m = n + bias;
        double sum = 0;
        for (int k = 0; k < len1; k++) {
            int j = m - k;
            if (j >= 0 && j < len2) sum += (double)pSrc1[k] * pSrc2[j];
        }
        pDst[n] = (float)sum;
    }
    return ippStsNoErr;
}

/* ---------------------------------------------------------------- windows */

static double window_value(int type, int n, int len)
{
    if (len == 1) return 1.0;
    double x = (double)n / (len - 1);
    switch (type) {
    case ippWinBartlett:
        return x <= 0.5 ? 2.0 * x : 2.0 - 2.0 * x;
    case ippWinBlackman:
        return 0.42 - 0.5 * cos(2 * M_PI * x) + 0.08 * cos(4 * M_PI * x);
    case ippWinHamming:
        return 0.54 - 0.46 * cos(2 * M_PI * x);
    case ippWinHann:
        return 0.5 - 0.5 * cos(2 * M_PI * x);
    default:
        return 1.0;
    }
}

static IppStatus window_32f(int type, float *pSrcDst, int len)
{
    CHECK(pSrcDst);
    if (len < 3) return ippStsSizeErr;
    for (int n = 0; n < len; n++) pSrcDst[n] = (float)(pSrcDst[n] * window_value(type, n, len));
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsWinHann_32f_I(float *p, int len) { return window_32f(ippWinHann, p, len); }
EXPORT IppStatus Velbebex_ippsWinBartlett_32f_I(float *p, int len) { return window_32f(ippWinBartlett, p, len); }
EXPORT IppStatus Velbebex_ippsWinHamming_32f_I(float *p, int len) { return window_32f(ippWinHamming, p, len); }
EXPORT IppStatus Velbebex_ippsWinBlackmanStd_32f_I(float *p, int len) { return window_32f(ippWinBlackman, p, len); }

/* ---------------------------------------------------------------- FIR design (windowed sinc) */

/* 2 f sinc(2 f t): the ideal low pass of relative cut-off f at time t. */
static double ideal_lowpass(double f, double t)
{
    return t == 0.0 ? 2.0 * f : sin(2 * M_PI * f * t) / (M_PI * t);
}

/* |H| of the taps at relative frequency f. */
static double response(const double *taps, int len, double f)
{
    double re = 0, im = 0;
    for (int n = 0; n < len; n++) {
        re += taps[n] * cos(2 * M_PI * f * n);
        im -= taps[n] * sin(2 * M_PI * f * n);
    }
    return sqrt(re * re + im * im);
}

enum { FIR_LOW, FIR_HIGH, FIR_BAND, FIR_STOP };

static IppStatus fir_gen(int kind, double lo, double hi, double *taps, int len, int winType, int doNormal)
{
    CHECK(taps);
    if (len < 3) return ippStsSizeErr;
    if (lo <= 0.0 || lo >= 0.5 || hi <= 0.0 || hi >= 0.5 || lo > hi) return ippStsRelFreqErr;
    double centre = (len - 1) / 2.0;
    for (int n = 0; n < len; n++) {
        double t = n - centre, h;
        switch (kind) {
        case FIR_LOW:  h = ideal_lowpass(lo, t); break;
        case FIR_HIGH: h = ideal_lowpass(0.5, t) - ideal_lowpass(lo, t); break;
        case FIR_BAND: h = ideal_lowpass(hi, t) - ideal_lowpass(lo, t); break;
        default:       h = ideal_lowpass(0.5, t) - ideal_lowpass(hi, t) + ideal_lowpass(lo, t); break;
        }
        taps[n] = h * window_value(winType, n, len);
    }
    if (doNormal) {
        /* Unit gain in the pass band: at DC, half way from the cut-off to Nyquist (an even-length
           high pass has no gain at Nyquist itself), or at the band centre. */
        double f = kind == FIR_HIGH ? (lo + 0.5) / 2 : kind == FIR_BAND ? (lo + hi) / 2 : 0.0;
        double g = response(taps, len, f);
        if (g > 0) for (int n = 0; n < len; n++) taps[n] /= g;
    }
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFIRGenLowpass_64f(double rfreq, double *taps, int tapsLen, int winType, int doNormal)
{
    return fir_gen(FIR_LOW, rfreq, rfreq, taps, tapsLen, winType, doNormal);
}

EXPORT IppStatus Velbebex_ippsFIRGenHighpass_64f(double rfreq, double *taps, int tapsLen, int winType, int doNormal)
{
    return fir_gen(FIR_HIGH, rfreq, rfreq, taps, tapsLen, winType, doNormal);
}

EXPORT IppStatus Velbebex_ippsFIRGenBandpass_64f(double rLowFreq, double rHighFreq, double *taps, int tapsLen,
                                                 int winType, int doNormal)
{
    return fir_gen(FIR_BAND, rLowFreq, rHighFreq, taps, tapsLen, winType, doNormal);
}

EXPORT IppStatus Velbebex_ippsFIRGenBandstop_64f(double rLowFreq, double rHighFreq, double *taps, int tapsLen,
                                                 int winType, int doNormal)
{
    return fir_gen(FIR_STOP, rLowFreq, rHighFreq, taps, tapsLen, winType, doNormal);
}

/* ---------------------------------------------------------------- FIR filtering */

/*
 * One state for all three precisions: taps and delay line in double. The delay line holds the
 * last tapsLen inputs, oldest first, as ippsFIRSetDlyLine gives them; y[n] = sum taps[k] x[n-k].
 */
typedef struct {
    int len;
    double *taps;
    double *dly;   /* circular: dly[(pos + i) % len] is the i-th oldest input */
    int pos;
} FirState;

static IppStatus fir_alloc(FirState **ppState, int tapsLen, FirState **out)
{
    CHECK(ppState);
    if (tapsLen <= 0) return ippStsFIRLenErr;
    FirState *s = calloc(1, sizeof(FirState));
    if (!s) return ippStsMemAllocErr;
    s->len = tapsLen;
    s->taps = calloc((size_t)tapsLen, sizeof(double));
    s->dly = calloc((size_t)tapsLen, sizeof(double));
    if (!s->taps || !s->dly) { free(s->taps); free(s->dly); free(s); return ippStsMemAllocErr; }
    *ppState = s;
    *out = s;
    return ippStsNoErr;
}

static double fir_step(FirState *s, double x)
{
    /* Overwrite the oldest input with the new one; it becomes the newest. */
    s->dly[s->pos] = x;
    int newest = s->pos;
    s->pos = (s->pos + 1) % s->len;
    double y = 0;
    for (int k = 0; k < s->len; k++) {
        int i = newest - k;
        if (i < 0) i += s->len;
        y += s->taps[k] * s->dly[i];
    }
    return y;
}

static IppStatus fir_free(FirState *s)
{
    CHECK(s);
    free(s->taps); free(s->dly); free(s);
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFIRInitAlloc_64f(FirState **ppState, const double *pTaps, int tapsLen, const double *pDlyLine)
{
    FirState *s; CHECK(pTaps);
    IppStatus st = fir_alloc(ppState, tapsLen, &s);
    if (st) return st;
    for (int i = 0; i < tapsLen; i++) { s->taps[i] = pTaps[i]; s->dly[i] = pDlyLine ? pDlyLine[i] : 0; }
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFIRInitAlloc_32f(FirState **ppState, const float *pTaps, int tapsLen, const float *pDlyLine)
{
    FirState *s; CHECK(pTaps);
    IppStatus st = fir_alloc(ppState, tapsLen, &s);
    if (st) return st;
    for (int i = 0; i < tapsLen; i++) { s->taps[i] = pTaps[i]; s->dly[i] = pDlyLine ? pDlyLine[i] : 0; }
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFIRInitAlloc64f_32f(FirState **ppState, const double *pTaps, int tapsLen, const float *pDlyLine)
{
    FirState *s; CHECK(pTaps);
    IppStatus st = fir_alloc(ppState, tapsLen, &s);
    if (st) return st;
    for (int i = 0; i < tapsLen; i++) { s->taps[i] = pTaps[i]; s->dly[i] = pDlyLine ? pDlyLine[i] : 0; }
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFIRSetDlyLine_64f(FirState *s, const double *pDlyLine)
{
    CHECK(s);
    for (int i = 0; i < s->len; i++) s->dly[i] = pDlyLine ? pDlyLine[i] : 0;
    s->pos = 0;
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFIRSetDlyLine_32f(FirState *s, const float *pDlyLine)
{
    CHECK(s);
    for (int i = 0; i < s->len; i++) s->dly[i] = pDlyLine ? pDlyLine[i] : 0;
    s->pos = 0;
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFIRSetDlyLine64f_32f(FirState *s, const float *pDlyLine)
{
    return Velbebex_ippsFIRSetDlyLine_32f(s, pDlyLine);
}

EXPORT IppStatus Velbebex_ippsFIR_64f(const double *pSrc, double *pDst, int numIters, FirState *s)
{
    CHECK(pSrc && pDst && s); CHECK_LEN(numIters);
    for (int n = 0; n < numIters; n++) pDst[n] = fir_step(s, pSrc[n]);
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFIR_32f(const float *pSrc, float *pDst, int numIters, FirState *s)
{
    CHECK(pSrc && pDst && s); CHECK_LEN(numIters);
    for (int n = 0; n < numIters; n++) pDst[n] = (float)fir_step(s, pSrc[n]);
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFIR64f_32f(const float *pSrc, float *pDst, int numIters, FirState *s)
{
    return Velbebex_ippsFIR_32f(pSrc, pDst, numIters, s);
}

EXPORT IppStatus Velbebex_ippsFIRFree_64f(FirState *s) { return fir_free(s); }
EXPORT IppStatus Velbebex_ippsFIRFree_32f(FirState *s) { return fir_free(s); }
EXPORT IppStatus Velbebex_ippsFIRFree64f_32f(FirState *s) { return fir_free(s); }

/* ---------------------------------------------------------------- real FFT, CCS layout */

typedef struct {
    int order;
    int n;
    int flag;
    double *re, *im;   /* work arrays of n values */
} FftSpec;

/* In-place iterative radix-2 complex FFT; sign -1 forward, +1 inverse; no scaling. */
static void fft_complex(double *re, double *im, int n, int sign)
{
    for (int i = 1, j = 0; i < n; i++) {
        int bit = n >> 1;
        for (; j & bit; bit >>= 1) j ^= bit;
        j ^= bit;
        if (i < j) {
            double t = re[i]; re[i] = re[j]; re[j] = t;
            t = im[i]; im[i] = im[j]; im[j] = t;
        }
    }
    for (int len = 2; len <= n; len <<= 1) {
        double ang = sign * 2 * M_PI / len;
        for (int i = 0; i < n; i += len) {
            for (int k = 0; k < len / 2; k++) {
                double wr = cos(ang * k), wi = sin(ang * k);
                int a = i + k, b = i + k + len / 2;
                double xr = re[b] * wr - im[b] * wi;
                double xi = re[b] * wi + im[b] * wr;
                re[b] = re[a] - xr; im[b] = im[a] - xi;
                re[a] += xr; im[a] += xi;
            }
        }
    }
}

static IppStatus fft_alloc(FftSpec **pp, int order, int flag)
{
    CHECK(pp);
    if (order < 0 || order > 27) return ippStsFftOrderErr;
    if (flag != IPP_FFT_DIV_FWD_BY_N && flag != IPP_FFT_DIV_INV_BY_N &&
        flag != IPP_FFT_DIV_BY_SQRTN && flag != IPP_FFT_NODIV_BY_ANY) return ippStsFftFlagErr;
    FftSpec *s = calloc(1, sizeof(FftSpec));
    if (!s) return ippStsMemAllocErr;
    s->order = order;
    s->n = 1 << order;
    s->flag = flag;
    s->re = malloc(sizeof(double) * s->n);
    s->im = malloc(sizeof(double) * s->n);
    if (!s->re || !s->im) { free(s->re); free(s->im); free(s); return ippStsMemAllocErr; }
    *pp = s;
    return ippStsNoErr;
}

static double fft_scale(const FftSpec *s, int forward)
{
    switch (s->flag) {
    case IPP_FFT_DIV_FWD_BY_N: return forward ? 1.0 / s->n : 1.0;
    case IPP_FFT_DIV_INV_BY_N: return forward ? 1.0 : 1.0 / s->n;
    case IPP_FFT_DIV_BY_SQRTN: return 1.0 / sqrt((double)s->n);
    default: return 1.0;
    }
}

/* N reals in; N + 2 values out: Re0, Im0, Re1, Im1 ... Re(N/2), Im(N/2). */
static void fft_fwd(FftSpec *s, const void *src, void *dst, int dbl)
{
    int n = s->n;
    for (int i = 0; i < n; i++) {
        s->re[i] = dbl ? ((const double *)src)[i] : ((const float *)src)[i];
        s->im[i] = 0;
    }
    fft_complex(s->re, s->im, n, -1);
    double k = fft_scale(s, 1);
    for (int i = 0; i <= n / 2; i++) {
        double re = s->re[i] * k, im = (i == 0 || 2 * i == n) ? 0.0 : s->im[i] * k;
        if (dbl) { ((double *)dst)[2 * i] = re; ((double *)dst)[2 * i + 1] = im; }
        else { ((float *)dst)[2 * i] = (float)re; ((float *)dst)[2 * i + 1] = (float)im; }
    }
}

/* N + 2 CCS values in; N reals out. The upper half is the conjugate mirror of the lower. */
static void fft_inv(FftSpec *s, const void *src, void *dst, int dbl)
{
    int n = s->n;
    for (int i = 0; i <= n / 2; i++) {
        double re = dbl ? ((const double *)src)[2 * i] : ((const float *)src)[2 * i];
        double im = dbl ? ((const double *)src)[2 * i + 1] : ((const float *)src)[2 * i + 1];
        if (i == 0 || 2 * i == n) im = 0;   /* DC and Nyquist are real */
        s->re[i] = re; s->im[i] = im;
        if (i > 0 && i < n - i) { s->re[n - i] = re; s->im[n - i] = -im; }
    }
    fft_complex(s->re, s->im, n, +1);
    double k = fft_scale(s, 0);
    for (int i = 0; i < n; i++) {
        if (dbl) ((double *)dst)[i] = s->re[i] * k;
        else ((float *)dst)[i] = (float)(s->re[i] * k);
    }
}

EXPORT IppStatus Velbebex_ippsFFTInitAlloc_R_64f(FftSpec **pp, int order, int flag, int hint)
{
    (void)hint;
    return fft_alloc(pp, order, flag);
}

EXPORT IppStatus Velbebex_ippsFFTInitAlloc_R_32f(FftSpec **pp, int order, int flag, int hint)
{
    (void)hint;
    return fft_alloc(pp, order, flag);
}

EXPORT IppStatus Velbebex_ippsFFTFwd_RToCCS_64f(const double *pSrc, double *pDst, FftSpec *s, unsigned char *pBuffer)
{
    (void)pBuffer;
    CHECK(pSrc && pDst && s);
    fft_fwd(s, pSrc, pDst, 1);
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFFTFwd_RToCCS_32f(const float *pSrc, float *pDst, FftSpec *s, unsigned char *pBuffer)
{
    (void)pBuffer;
    CHECK(pSrc && pDst && s);
    fft_fwd(s, pSrc, pDst, 0);
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFFTInv_CCSToR_64f(const double *pSrc, double *pDst, FftSpec *s, unsigned char *pBuffer)
{
    (void)pBuffer;
    CHECK(pSrc && pDst && s);
    fft_inv(s, pSrc, pDst, 1);
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFFTInv_CCSToR_32f(const float *pSrc, float *pDst, FftSpec *s, unsigned char *pBuffer)
{
    (void)pBuffer;
    CHECK(pSrc && pDst && s);
    fft_inv(s, pSrc, pDst, 0);
    return ippStsNoErr;
}

static IppStatus fft_free(FftSpec *s)
{
    CHECK(s);
    free(s->re); free(s->im); free(s);
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsFFTFree_R_64f(FftSpec *s) { return fft_free(s); }
EXPORT IppStatus Velbebex_ippsFFTFree_R_32f(FftSpec *s) { return fft_free(s); }

/* ---------------------------------------------------------------- complex magnitude */

EXPORT IppStatus Velbebex_ippsMagnitude_64fc(const double *pSrc, double *pDst, int len)
{
    CHECK(pSrc && pDst); CHECK_LEN(len);
    for (int i = 0; i < len; i++) pDst[i] = hypot(pSrc[2 * i], pSrc[2 * i + 1]);
    return ippStsNoErr;
}

EXPORT IppStatus Velbebex_ippsMagnitude_32fc(const float *pSrc, float *pDst, int len)
{
    CHECK(pSrc && pDst); CHECK_LEN(len);
    for (int i = 0; i < len; i++) pDst[i] = hypotf(pSrc[2 * i], pSrc[2 * i + 1]);
    return ippStsNoErr;
}
