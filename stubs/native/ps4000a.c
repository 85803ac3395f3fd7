/*
 * Stand-in for the ps4000a oscilloscope driver (ps4000a.dll): one simulated 4-channel unit,
 * variant 4425A/95 (outside every licensed variant range), with no NVH licence and no
 * intelligent probes. Only a test's own call of StandIn_SetNvhLicence (declared by the test's own
 * [DllImport]; no program code calls it) gives the open unit the NVH licence, until it is closed;
 * the program's own calls (ps4000aApplyFixEx included) never turn it on. It plays back the
 * samples of a plain text file named by the environment variable VELBEBEX_SCOPE_INPUT, read
 * when the unit is opened:
 *
 *     interval 1e-6          <- sample interval in seconds (header; '#' lines are comments)
 *     0.0   1.5   -2.0  0    <- one line per sample, one column per channel (A, B, C, D)
 *
 * Columns are separated by spaces, tabs, commas or semicolons; missing columns read 0 V. The
 * file loops when a capture is longer than it; without a file every channel reads 0 V.
 * Values are returned in ADC counts of each channel's range (full scale = 32767 counts), taken
 * at the capture's own sample times (nearest earlier input sample). AC coupling removes the
 * channel's mean. A trigger (condition TRUE on one channel with a direction and a level in ADC
 * counts) puts the first sample past the level at index noOfPreTriggerSamples of the block.
 * While the environment variable VELBEBEX_SCOPE_UNPLUGGED is set, the open unit is unplugged: every
 * call on it answers VELBEBEX_NOT_RESPONDING, except close.
 * The signal generator takes a built-in wave or an arbitrary buffer with its frequency, amplitude, offset
 * and trigger (ps4000aSetSigGenBuiltIn, ps4000aSetSigGenArbitrary, ps4000aSigGenFrequencyToPhase,
 * ps4000aSigGenSoftwareControl) and refuses what the output cannot give (over ±2 V, over 1 MHz, a buffer
 * of more than 16384 samples). Its output has no connector here: a test reads the volts it gives at a
 * time through its own call of StandIn_SigGenOutput, which no program code calls.
 * Built as libps4000a.so; Velbebex.Devices.dll.config maps "ps4000a.dll" to it.
 */
#include <ctype.h>
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

/* Status codes (Velbebex.Common.DalDefinitions.StandardDriverStatusCode). */
#define VELBEBEX_OK 0x00
#define VELBEBEX_NOT_RESPONDING 0x07
#define VELBEBEX_INVALID_HANDLE 0x0C
#define VELBEBEX_INVALID_PARAMETER 0x0D
#define VELBEBEX_INVALID_TIMEBASE 0x0E
#define VELBEBEX_INVALID_VOLTAGE_RANGE 0x0F
#define VELBEBEX_INVALID_CHANNEL 0x10
#define VELBEBEX_NULL_PARAMETER 0x16
#define VELBEBEX_TOO_MANY_SAMPLES 0x1D
#define VELBEBEX_NO_SAMPLES_AVAILABLE 0x25
#define VELBEBEX_INVALID_INFO 0x29
#define VELBEBEX_SIG_GEN_PARAM 0x2E
#define VELBEBEX_SIGGEN_TRIGGER_SOURCE 0x30
#define VELBEBEX_SIGGEN_OUTPUT_OVER_VOLTAGE 0x35
#define VELBEBEX_SIGGEN_OFFSET_VOLTAGE 0x38
#define VELBEBEX_SIGGEN_PK_TO_PK 0x39
#define VELBEBEX_INVALID_CALL 0x3C
#define VELBEBEX_NOT_SUPPORTED_BY_THIS_DEVICE 0x4A

#define CHANNELS 4
#define HANDLE 1
#define MAX_ADC 32767
#define MEMORY_SAMPLES 32000000
#define MAX_RATE 400000000.0 /* the device class's MaxSamplingRateBlock: samples per second at timebase 0 */

typedef uint32_t status_t;

typedef void (*block_ready_t)(int16_t handle, status_t status, void *parameter);
typedef void (*streaming_ready_t)(int16_t handle, int32_t noOfSamples, uint32_t startIndex, int16_t overflow,
                                  uint32_t triggerAt, int16_t triggered, int16_t autoStop, void *parameter);
typedef void (*probe_interaction_t)(int16_t handle, status_t status, void *probes, uint32_t nProbes);

#pragma pack(push, 1)
typedef struct {
    int16_t upper;
    uint16_t upperHysteresis;
    int16_t lower;
    uint16_t lowerHysteresis;
    int32_t channel;
    int32_t mode;
} trigger_properties_t;
#pragma pack(pop)

typedef struct {
    int32_t source;
    int32_t condition;
} trigger_condition_t;

typedef struct {
    int32_t source;
    int32_t direction;
} trigger_direction_t;

static const double full_scale[] = { 0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1, 2, 5, 10, 20, 50, 100 };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Input file. */
static double *input;       /* input_length rows of CHANNELS values */
static long input_length;
static double input_interval = 1e-6;
static double input_mean[CHANNELS];

/* Unit. */
static int open_progress = -1; /* -1: no open in progress */
static int unit_open;
static int nvh_licence;        /* set only by a test's StandIn_SetNvhLicence, cleared by open and close */

typedef struct {
    int enabled;
    int dc;
    int range;
    int16_t *max;
    int16_t *min;
    int32_t length;
    int mode;
} channel_t;
static channel_t channels[CHANNELS];

/* Trigger. */
static int trigger_source = -1; /* channel index, -1: none */
static int trigger_direction = 2; /* 2 rising, 3 falling (Definitions.ThresholdDirection) */
static int16_t trigger_level[CHANNELS];

/* Capture: what the unit holds is described by where it began in the input and how long it is. */
static double playback_time;       /* input time the next capture starts at */
static double capture_start;       /* input time of sample 0 of the last capture */
static double capture_interval;
static long capture_length;
static int capture_running;
static int capture_generation;

/* Streaming. */
static int streaming;
static struct timespec streaming_started;
static long streamed;               /* samples delivered so far */
static long streaming_limit;        /* autoStop: stop after this many, 0 = never */
static uint32_t streaming_ratio = 1;
static uint32_t write_position;     /* next index in the application buffers */

static probe_interaction_t probe_callback;

/* Signal generator. */
#define SIGGEN_MAX_VOLTS 2.0        /* the output swings within ±2 V */
#define SIGGEN_MAX_FREQUENCY 1e6    /* built-in waves up to 1 MHz */
#define AWG_DAC_FREQUENCY 80e6      /* phase steps a second of the arbitrary generator's 32-bit accumulator */
#define AWG_MAX_SAMPLES 16384
#define SIGGEN_ARBITRARY -1
#define SIGGEN_SOFT_TRIG 4

static struct {
    int on;
    int wave;                   /* built-in wave type (0 sine ... 9 white noise), or SIGGEN_ARBITRARY */
    double offset;              /* volts */
    double pk_to_pk;            /* volts */
    double frequency;           /* hertz */
    int16_t *buffer;            /* the arbitrary waveform */
    int32_t length;
    uint32_t shots;             /* cycles a trigger gives; 0 for as long as it runs */
    int trigger_type;           /* 0 rising, 1 falling, 2 gate high, 3 gate low */
    int trigger_source;         /* 0 none, 1 scope trigger, 2 aux in, 3 ext in, 4 software */
    int triggered;              /* edge types: a trigger came; gate types: the software gate's state */
} siggen;

/* ---------------------------------------------------------------- input file */

static void load_input(void)
{
    free(input);
    input = NULL;
    input_length = 0;
    input_interval = 1e-6;
    memset(input_mean, 0, sizeof input_mean);

    const char *path = getenv("VELBEBEX_SCOPE_INPUT");
    if (path == NULL || *path == '\0')
        return;
    FILE *file = fopen(path, "r");
    if (file == NULL)
        return;

    long capacity = 1024;
    input = malloc(sizeof(double) * CHANNELS * capacity);
    char line[4096];
    while (fgets(line, sizeof line, file) != NULL) {
        char *p = line;
        while (isspace((unsigned char)*p))
            p++;
        if (*p == '\0' || *p == '#')
            continue;
        if (strncmp(p, "interval", 8) == 0) {
            p += 8;
            while (*p == ' ' || *p == '\t' || *p == '=' || *p == ':')
                p++;
            double interval = strtod(p, NULL);
            if (interval > 0)
                input_interval = interval;
            continue;
        }
        if (input_length == capacity) {
            capacity *= 2;
            input = realloc(input, sizeof(double) * CHANNELS * capacity);
        }
        double *row = input + input_length * CHANNELS;
        for (int c = 0; c < CHANNELS; c++) {
            while (*p == ' ' || *p == '\t' || *p == ',' || *p == ';')
                p++;
            char *end;
            double value = strtod(p, &end);
            row[c] = end == p ? 0 : value;
            p = end;
        }
        input_length++;
    }
    fclose(file);

    for (long i = 0; i < input_length; i++)
        for (int c = 0; c < CHANNELS; c++)
            input_mean[c] += input[i * CHANNELS + c] / input_length;
}

/* Volts at the scope input of channel c at input time t (seconds), looping. */
static double input_volts(int c, double t)
{
    if (input_length == 0)
        return 0;
    long index = (long)floor(t / input_interval + 1e-6);
    index %= input_length;
    if (index < 0)
        index += input_length;
    double v = input[index * CHANNELS + c];
    return channels[c].dc ? v : v - input_mean[c];
}

static int16_t to_counts(int c, double volts, int16_t *overflow)
{
    double counts = round(volts / full_scale[channels[c].range] * MAX_ADC);
    if (counts > MAX_ADC || counts < -MAX_ADC) {
        *overflow |= (int16_t)(1 << c);
        counts = counts > 0 ? MAX_ADC : -MAX_ADC;
    }
    return (int16_t)counts;
}

static double timebase_interval(uint32_t timebase)
{
    if (timebase < 4)
        return (timebase + 1) / MAX_RATE;
    return 8.0 * (timebase - 2) / MAX_RATE;
}

/* Writes samples [first, first + count) of the capture, at ratio samples per value, into the
 * application buffers from index start; returns the overflow flags. */
static int16_t write_values(long first, uint32_t count, uint32_t ratio, uint32_t start)
{
    int16_t overflow = 0;
    if (ratio == 0)
        ratio = 1;
    for (int c = 0; c < CHANNELS; c++) {
        channel_t *ch = &channels[c];
        if (ch->max == NULL || !ch->enabled)
            continue;
        for (uint32_t i = 0; i < count && start + i < (uint32_t)ch->length; i++) {
            int16_t high = -MAX_ADC, low = MAX_ADC;
            for (uint32_t k = 0; k < ratio; k++) {
                double t = capture_start + (first + (long)i * ratio + k) * capture_interval;
                int16_t value = to_counts(c, input_volts(c, t), &overflow);
                if (value > high)
                    high = value;
                if (value < low)
                    low = value;
            }
            ch->max[start + i] = high;
            if (ch->min != NULL)
                ch->min[start + i] = low;
        }
    }
    return overflow;
}

/* Input time of the first sample at or after `from` where the trigger channel crosses its level
 * in the trigger direction, searching one loop of the input; -1 when there is none. */
static double find_trigger(double from, double interval)
{
    int c = trigger_source;
    long steps = input_length > 0 ? (long)ceil(input_length * input_interval / interval) + 1 : 1;
    int16_t unused = 0;
    int16_t previous = to_counts(c, input_volts(c, from - interval), &unused);
    for (long i = 0; i < steps; i++) {
        double t = from + i * interval;
        int16_t value = to_counts(c, input_volts(c, t), &unused);
        int rising = previous < trigger_level[c] && value >= trigger_level[c];
        int falling = previous > trigger_level[c] && value <= trigger_level[c];
        if ((trigger_direction == 3) ? falling : rising)
            return t;
        previous = value;
    }
    return -1;
}

static double seconds_since(const struct timespec *start)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (now.tv_sec - start->tv_sec) + (now.tv_nsec - start->tv_nsec) / 1e9;
}

#define CHECK_OPEN(h) do { if ((h) != HANDLE || !unit_open) return VELBEBEX_INVALID_HANDLE; } while (0)
#define CHECK_HANDLE(h) do { CHECK_OPEN(h); if (getenv("VELBEBEX_SCOPE_UNPLUGGED")) return VELBEBEX_NOT_RESPONDING; } while (0)

/* ---------------------------------------------------------------- open, info, close */

status_t ps4000aOpenUnitAsync(int16_t *status, const char *serial)
{
    (void)serial;
    pthread_mutex_lock(&lock);
    load_input();
    open_progress = 0;
    nvh_licence = 0;
    pthread_mutex_unlock(&lock);
    if (status != NULL)
        *status = 1;
    return VELBEBEX_OK;
}

/* Each call advances the open by a third. */
status_t ps4000aOpenUnitProgress(int16_t *handle, int16_t *progressPercent, int16_t *complete)
{
    if (handle == NULL || progressPercent == NULL || complete == NULL)
        return VELBEBEX_NULL_PARAMETER;
    pthread_mutex_lock(&lock);
    if (open_progress < 0) {
        pthread_mutex_unlock(&lock);
        return VELBEBEX_INVALID_CALL;
    }
    open_progress = open_progress + 34 > 100 ? 100 : open_progress + 34;
    *progressPercent = (int16_t)open_progress;
    *complete = open_progress == 100;
    *handle = 0;
    if (open_progress == 100) {
        unit_open = 1;
        open_progress = -1;
        memset(channels, 0, sizeof channels);
        for (int c = 0; c < CHANNELS; c++)
            channels[c].range = 12, channels[c].dc = 1;
        trigger_source = -1;
        free(siggen.buffer);
        memset(&siggen, 0, sizeof siggen);
        playback_time = 0;
        capture_length = 0;
        *handle = HANDLE;
    }
    pthread_mutex_unlock(&lock);
    return VELBEBEX_OK;
}

status_t ps4000aGetUnitInfo(int16_t handle, char *string, int16_t stringLength, int16_t *requiredSize, uint32_t info)
{
    const char *text;
    switch (info) {
    case 0: text = "2.1.0.0"; break;          /* driver version: needs no unit */
    case 3: text = "4425A/95"; break;         /* variant */
    case 4: text = "SIM01/00001"; break;      /* batch and serial */
    default: return VELBEBEX_INVALID_INFO;
    }
    if (info != 0 && (handle != HANDLE || !unit_open))
        return VELBEBEX_INVALID_HANDLE;
    int16_t length = (int16_t)strlen(text);
    if (requiredSize != NULL)
        *requiredSize = length + 1;
    if (string != NULL && stringLength > 0) {
        int16_t n = length < stringLength - 1 ? length : stringLength - 1;
        memcpy(string, text, n);
        string[n] = '\0';
    }
    return VELBEBEX_OK;
}

status_t ps4000aFlashLed(int16_t handle, int16_t start)
{
    (void)start;
    CHECK_HANDLE(handle);
    return VELBEBEX_OK;
}

status_t ps4000aStop(int16_t handle)
{
    CHECK_HANDLE(handle);
    pthread_mutex_lock(&lock);
    capture_running = 0;
    capture_generation++;
    streaming = 0;
    pthread_mutex_unlock(&lock);
    return VELBEBEX_OK;
}

status_t ps4000aCloseUnit(int16_t handle)
{
    CHECK_OPEN(handle);
    ps4000aStop(handle);
    unit_open = 0;
    nvh_licence = 0;
    return VELBEBEX_OK;
}

status_t ps4000aChangePowerSource(int16_t handle, status_t powerState)
{
    (void)powerState;
    CHECK_HANDLE(handle);
    return VELBEBEX_OK;
}

status_t ps4000aApplyFix(int32_t fixNo, int16_t value)
{
    (void)fixNo;
    (void)value;
    return VELBEBEX_OK;
}

/* Enables or queries licensed features: answers OK only while the unit holds the NVH licence a
 * test gave it; by default it holds none. Never sets the licence. */
status_t ps4000aApplyFixEx(int16_t handle, uint32_t key, uint16_t value)
{
    (void)key;
    (void)value;
    CHECK_HANDLE(handle);
    return nvh_licence ? VELBEBEX_OK : VELBEBEX_NOT_SUPPORTED_BY_THIS_DEVICE;
}

/* Test-only: gives (licensed != 0) or takes away the NVH licence of the open unit with this handle.
 * No program code declares or calls it. */
status_t StandIn_SetNvhLicence(int16_t handle, int16_t licensed)
{
    CHECK_OPEN(handle);
    nvh_licence = licensed != 0;
    return VELBEBEX_OK;
}

/* ---------------------------------------------------------------- probes (none fitted) */

status_t ps4000aSetProbeInteractionCallback(int16_t handle, probe_interaction_t callback)
{
    CHECK_HANDLE(handle);
    probe_callback = callback;
    if (callback != NULL)
        callback(handle, VELBEBEX_OK, NULL, 0);
    return VELBEBEX_OK;
}

status_t ps4000aCalibrateProbe(int16_t handle, int32_t channel, uint16_t *checkCalibrationRequired)
{
    CHECK_HANDLE(handle);
    if (channel < 0 || channel >= CHANNELS)
        return VELBEBEX_INVALID_CHANNEL;
    if (checkCalibrationRequired != NULL)
        checkCalibrationRequired[0] = 0;
    return VELBEBEX_OK;
}

/* ---------------------------------------------------------------- setup */

status_t ps4000aSetChannel(int16_t handle, int32_t channel, int16_t enabled, int16_t dc, int32_t range, float analogOffset)
{
    (void)analogOffset;
    CHECK_HANDLE(handle);
    if (channel < 0 || channel >= CHANNELS)
        return VELBEBEX_INVALID_CHANNEL;
    if (range < 0 || range > 12)
        return VELBEBEX_INVALID_VOLTAGE_RANGE;
    pthread_mutex_lock(&lock);
    channels[channel].enabled = enabled != 0;
    channels[channel].dc = dc != 0;
    channels[channel].range = range;
    pthread_mutex_unlock(&lock);
    return VELBEBEX_OK;
}

status_t ps4000aGetTimebase(int16_t handle, uint32_t timebase, int32_t noSamples, int32_t *timeIntervalNanoseconds,
                            int32_t *maxSamples, uint32_t segmentIndex)
{
    CHECK_HANDLE(handle);
    if (segmentIndex != 0)
        return VELBEBEX_INVALID_PARAMETER;
    if (noSamples > MEMORY_SAMPLES)
        return VELBEBEX_TOO_MANY_SAMPLES;
    if (timeIntervalNanoseconds != NULL)
        *timeIntervalNanoseconds = (int32_t)round(timebase_interval(timebase) * 1e9);
    if (maxSamples != NULL)
        *maxSamples = MEMORY_SAMPLES;
    return VELBEBEX_OK;
}

status_t ps4000aMemorySegments(int16_t handle, uint32_t nSegments, int32_t *nMaxSamples)
{
    CHECK_HANDLE(handle);
    if (nSegments == 0)
        return VELBEBEX_INVALID_PARAMETER;
    if (nMaxSamples != NULL)
        *nMaxSamples = MEMORY_SAMPLES / (int32_t)nSegments;
    return VELBEBEX_OK;
}

status_t ps4000aSetDataBuffers(int16_t handle, int32_t channel, int16_t *bufferMax, int16_t *bufferMin, int32_t bufferLength,
                               uint32_t segmentIndex, int32_t mode)
{
    (void)segmentIndex;
    CHECK_HANDLE(handle);
    if (channel < 0 || channel >= CHANNELS)
        return VELBEBEX_INVALID_CHANNEL;
    pthread_mutex_lock(&lock);
    channels[channel].max = bufferMax;
    channels[channel].min = bufferMin;
    channels[channel].length = bufferMax != NULL ? bufferLength : 0;
    channels[channel].mode = mode;
    pthread_mutex_unlock(&lock);
    return VELBEBEX_OK;
}

status_t ps4000aSetDataBuffer(int16_t handle, int32_t channel, int16_t *buffer, int32_t bufferLength, uint32_t segmentIndex,
                              int32_t mode)
{
    return ps4000aSetDataBuffers(handle, channel, buffer, NULL, bufferLength, segmentIndex, mode);
}

/* ---------------------------------------------------------------- trigger */

status_t ps4000aSetTriggerChannelConditions(int16_t handle, trigger_condition_t *conditions, int16_t nConditions, int32_t info)
{
    CHECK_HANDLE(handle);
    pthread_mutex_lock(&lock);
    if (info & 1) /* clear */
        trigger_source = -1;
    if (info & 2) /* add */
        for (int i = 0; i < nConditions && conditions != NULL; i++)
            if (conditions[i].condition == 1 && conditions[i].source >= 0 && conditions[i].source < CHANNELS)
                trigger_source = conditions[i].source;
    pthread_mutex_unlock(&lock);
    return VELBEBEX_OK;
}

status_t ps4000aSetTriggerChannelDirections(int16_t handle, trigger_direction_t *directions, int16_t nDirections)
{
    CHECK_HANDLE(handle);
    for (int i = 0; i < nDirections && directions != NULL; i++)
        if (directions[i].source >= 0 && directions[i].source < CHANNELS)
            trigger_direction = directions[i].direction;
    return VELBEBEX_OK;
}

status_t ps4000aSetTriggerChannelProperties(int16_t handle, trigger_properties_t *properties, int16_t nProperties,
                                            int16_t auxOutputEnable, int32_t autoTriggerMilliseconds)
{
    (void)auxOutputEnable;
    (void)autoTriggerMilliseconds;
    CHECK_HANDLE(handle);
    for (int i = 0; i < nProperties && properties != NULL; i++)
        if (properties[i].channel >= 0 && properties[i].channel < CHANNELS)
            trigger_level[properties[i].channel] = properties[i].upper;
    return VELBEBEX_OK;
}

status_t ps4000aSetTriggerDelay(int16_t handle, uint32_t delay)
{
    CHECK_HANDLE(handle);
    return delay == 0 ? VELBEBEX_OK : VELBEBEX_NOT_SUPPORTED_BY_THIS_DEVICE;
}

status_t ps4000aGetTriggerTimeOffset64(int16_t handle, int64_t *time, int32_t *timeUnits, uint32_t segmentIndex)
{
    (void)segmentIndex;
    CHECK_HANDLE(handle);
    if (time != NULL)
        *time = 0;
    if (timeUnits != NULL)
        *timeUnits = 2; /* ns */
    return VELBEBEX_OK;
}

/* ---------------------------------------------------------------- block mode */

typedef struct {
    block_ready_t callback;
    void *parameter;
    double duration;
    int generation;
} block_job_t;

static void *block_thread(void *argument)
{
    block_job_t job = *(block_job_t *)argument;
    free(argument);
    usleep((useconds_t)(job.duration * 1e6) + 1000);
    pthread_mutex_lock(&lock);
    int current = capture_running && capture_generation == job.generation;
    capture_running = 0;
    pthread_mutex_unlock(&lock);
    if (current && job.callback != NULL)
        job.callback(HANDLE, VELBEBEX_OK, job.parameter);
    return NULL;
}

status_t ps4000aRunBlock(int16_t handle, int32_t noOfPreTriggerSamples, int32_t noOfPostTriggerSamples, uint32_t timebase,
                         int32_t *timeIndisposedMs, uint32_t segmentIndex, block_ready_t callback, void *parameter)
{
    (void)segmentIndex;
    CHECK_HANDLE(handle);
    long count = (long)noOfPreTriggerSamples + noOfPostTriggerSamples;
    if (count <= 0 || count > MEMORY_SAMPLES)
        return VELBEBEX_TOO_MANY_SAMPLES;

    pthread_mutex_lock(&lock);
    double interval = timebase_interval(timebase);
    double start = playback_time;
    if (trigger_source >= 0) {
        double at = find_trigger(playback_time + noOfPreTriggerSamples * interval, interval);
        if (at < 0) {
            /* The level is never crossed: like a unit waiting for its trigger, no data comes. */
            capture_running = 1;
            capture_generation++;
            pthread_mutex_unlock(&lock);
            return VELBEBEX_OK;
        }
        start = at - noOfPreTriggerSamples * interval;
    }
    capture_start = start;
    capture_interval = interval;
    capture_length = count;
    playback_time = start + count * interval;
    capture_running = 1;
    int generation = ++capture_generation;
    pthread_mutex_unlock(&lock);

    if (timeIndisposedMs != NULL)
        *timeIndisposedMs = (int32_t)ceil(count * interval * 1000);

    block_job_t *job = malloc(sizeof *job);
    *job = (block_job_t){ callback, parameter, count * interval, generation };
    pthread_t thread;
    pthread_create(&thread, NULL, block_thread, job);
    pthread_detach(thread);
    return VELBEBEX_OK;
}

status_t ps4000aGetValues(int16_t handle, uint32_t startIndex, uint32_t *noOfSamples, uint32_t downSampleRatio,
                          int32_t downSampleRatioMode, uint32_t segmentIndex, int16_t *overflow)
{
    (void)downSampleRatioMode;
    (void)segmentIndex;
    CHECK_HANDLE(handle);
    if (noOfSamples == NULL)
        return VELBEBEX_NULL_PARAMETER;
    pthread_mutex_lock(&lock);
    if (capture_length == 0 || capture_running) {
        pthread_mutex_unlock(&lock);
        return VELBEBEX_NO_SAMPLES_AVAILABLE;
    }
    uint32_t ratio = downSampleRatio == 0 ? 1 : downSampleRatio;
    long available = (capture_length - (long)startIndex + ratio - 1) / ratio;
    if (available < 0)
        available = 0;
    if (*noOfSamples > (uint32_t)available)
        *noOfSamples = (uint32_t)available;
    int16_t flags = write_values(startIndex, *noOfSamples, ratio, 0);
    pthread_mutex_unlock(&lock);
    if (overflow != NULL)
        *overflow = flags;
    return VELBEBEX_OK;
}

status_t ps4000aGetValuesAsync(int16_t handle, uint32_t startIndex, uint32_t noOfSamples, uint32_t downSampleRatio,
                               int32_t downSampleRatioMode, uint32_t segmentIndex, streaming_ready_t callback, void *parameter)
{
    uint32_t count = noOfSamples;
    int16_t overflow = 0;
    status_t status = ps4000aGetValues(handle, startIndex, &count, downSampleRatio, downSampleRatioMode, segmentIndex, &overflow);
    if (status == VELBEBEX_OK && callback != NULL)
        callback(handle, (int32_t)count, 0, overflow, 0, 0, 0, parameter);
    return status;
}

/* ---------------------------------------------------------------- streaming */

static const double unit_seconds[] = { 1e-15, 1e-12, 1e-9, 1e-6, 1e-3, 1 };

status_t ps4000aRunStreaming(int16_t handle, uint32_t *sampleInterval, int32_t sampleIntervalTimeUnits,
                             uint32_t maxPreTriggerSamples, uint32_t maxPostTriggerSamples, int16_t autoStop,
                             uint32_t downSampleRatio, int32_t downSampleRatioMode, uint32_t overviewBufferSize)
{
    (void)downSampleRatioMode;
    (void)overviewBufferSize;
    CHECK_HANDLE(handle);
    if (sampleInterval == NULL || *sampleInterval == 0)
        return VELBEBEX_NULL_PARAMETER;
    if (sampleIntervalTimeUnits < 0 || sampleIntervalTimeUnits > 5)
        return VELBEBEX_INVALID_PARAMETER;
    pthread_mutex_lock(&lock);
    capture_start = playback_time;
    capture_interval = *sampleInterval * unit_seconds[sampleIntervalTimeUnits];
    capture_length = 0;
    streaming_ratio = downSampleRatio == 0 ? 1 : downSampleRatio;
    streaming_limit = autoStop ? (long)maxPreTriggerSamples + maxPostTriggerSamples : 0;
    streamed = 0;
    write_position = 0;
    streaming = 1;
    clock_gettime(CLOCK_MONOTONIC, &streaming_started);
    pthread_mutex_unlock(&lock);
    return VELBEBEX_OK;
}

/* Delivers the values sampled since the last call (in real time since RunStreaming) into the
 * application buffers, up to their end, and reports them through the callback. */
status_t ps4000aGetStreamingLatestValues(int16_t handle, streaming_ready_t callback, void *parameter)
{
    CHECK_HANDLE(handle);
    pthread_mutex_lock(&lock);
    if (!streaming) {
        pthread_mutex_unlock(&lock);
        return VELBEBEX_INVALID_CALL;
    }
    long sampled = (long)(seconds_since(&streaming_started) / capture_interval);
    if (streaming_limit > 0 && sampled > streaming_limit)
        sampled = streaming_limit;
    long values = sampled / streaming_ratio - streamed;

    int32_t length = 0;
    for (int c = 0; c < CHANNELS; c++)
        if (channels[c].max != NULL && channels[c].enabled)
            length = channels[c].length;
    if (length <= 0 || values <= 0) {
        pthread_mutex_unlock(&lock);
        return VELBEBEX_OK;
    }
    if (write_position >= (uint32_t)length)
        write_position = 0;
    if (values > length - (long)write_position)
        values = length - (long)write_position;

    uint32_t start = write_position;
    int16_t overflow = write_values(streamed * (long)streaming_ratio, (uint32_t)values, streaming_ratio, start);
    streamed += values;
    write_position += (uint32_t)values;
    capture_length = streamed * streaming_ratio;
    playback_time = capture_start + capture_length * capture_interval;
    int16_t stopped = streaming_limit > 0 && streamed * (long)streaming_ratio >= streaming_limit;
    if (stopped)
        streaming = 0;
    pthread_mutex_unlock(&lock);

    if (callback != NULL)
        callback(handle, (int32_t)values, start, overflow, 0, 0, stopped, parameter);
    return VELBEBEX_OK;
}

/* ---------------------------------------------------------------- signal generator */

/* Checks the output's amplitude and offset (microvolts) and stores them with the trigger. */
static status_t siggen_output(int32_t offsetVoltage, uint32_t pkToPk, uint32_t shots, int16_t triggerType, int16_t triggerSource)
{
    double offset = offsetVoltage / 1e6, pk_to_pk = pkToPk / 1e6;
    if (pk_to_pk > 2 * SIGGEN_MAX_VOLTS)
        return VELBEBEX_SIGGEN_PK_TO_PK;
    if (fabs(offset) > SIGGEN_MAX_VOLTS)
        return VELBEBEX_SIGGEN_OFFSET_VOLTAGE;
    if (fabs(offset) + pk_to_pk / 2 > SIGGEN_MAX_VOLTS)
        return VELBEBEX_SIGGEN_OUTPUT_OVER_VOLTAGE;
    if (triggerSource < 0 || triggerSource > SIGGEN_SOFT_TRIG || triggerType < 0 || triggerType > 3)
        return VELBEBEX_SIGGEN_TRIGGER_SOURCE;
    siggen.offset = offset;
    siggen.pk_to_pk = pk_to_pk;
    siggen.shots = shots;
    siggen.trigger_type = triggerType;
    siggen.trigger_source = triggerSource;
    siggen.triggered = 0;
    siggen.on = 1;
    return VELBEBEX_OK;
}

status_t ps4000aSetSigGenBuiltIn(int16_t handle, int32_t offsetVoltage, uint32_t pkToPk, int16_t waveType, float startFrequency,
                                 float stopFrequency, float increment, double dwellTime, int16_t sweepType, int16_t whiteNoise,
                                 uint32_t shots, uint32_t sweeps, int16_t triggerType, int16_t triggerSource, int16_t extInThreshold)
{
    (void)increment;
    (void)dwellTime;
    (void)sweepType;
    (void)sweeps;
    (void)extInThreshold;
    CHECK_HANDLE(handle);
    /* The stand-in gives one frequency: a sweep (stop differing from start) is refused. */
    if (waveType < 0 || waveType > 9 || startFrequency < 0 || startFrequency > SIGGEN_MAX_FREQUENCY || stopFrequency != startFrequency)
        return VELBEBEX_SIG_GEN_PARAM;
    pthread_mutex_lock(&lock);
    status_t status = siggen_output(offsetVoltage, pkToPk, shots, triggerType, triggerSource);
    if (status == VELBEBEX_OK) {
        siggen.wave = whiteNoise ? 9 : waveType;
        siggen.frequency = startFrequency;
    }
    pthread_mutex_unlock(&lock);
    return status;
}

/* The phase step that plays a whole buffer `frequency` times a second: the accumulator wraps once a buffer. */
status_t ps4000aSigGenFrequencyToPhase(int16_t handle, double frequency, int16_t indexMode, uint32_t bufferLength, uint32_t *phase)
{
    (void)indexMode;
    CHECK_HANDLE(handle);
    if (phase == NULL)
        return VELBEBEX_NULL_PARAMETER;
    double step = round(frequency * 4294967296.0 / AWG_DAC_FREQUENCY);
    if (bufferLength == 0 || bufferLength > AWG_MAX_SAMPLES || step < 0 || step >= 4294967296.0)
        return VELBEBEX_SIG_GEN_PARAM;
    *phase = (uint32_t)step;
    return VELBEBEX_OK;
}

status_t ps4000aSetSigGenArbitrary(int16_t handle, int32_t offsetVoltage, uint32_t pkToPk, uint32_t startDeltaPhase, uint32_t stopDeltaPhase,
                                   uint32_t deltaPhaseIncrement, uint32_t dwellCount, int16_t *arbitraryWaveform, int32_t arbitraryWaveformSize,
                                   int16_t sweepType, int16_t whiteNoise, int16_t indexMode, uint32_t shots, uint32_t sweeps,
                                   int16_t triggerType, int16_t triggerSource, int16_t extInThreshold)
{
    (void)deltaPhaseIncrement;
    (void)dwellCount;
    (void)sweepType;
    (void)whiteNoise;
    (void)indexMode;
    (void)sweeps;
    (void)extInThreshold;
    CHECK_HANDLE(handle);
    if (arbitraryWaveform == NULL)
        return VELBEBEX_NULL_PARAMETER;
    if (arbitraryWaveformSize < 1 || arbitraryWaveformSize > AWG_MAX_SAMPLES || stopDeltaPhase != startDeltaPhase)
        return VELBEBEX_SIG_GEN_PARAM;
    pthread_mutex_lock(&lock);
    status_t status = siggen_output(offsetVoltage, pkToPk, shots, triggerType, triggerSource);
    if (status == VELBEBEX_OK) {
        free(siggen.buffer);
        siggen.buffer = malloc(sizeof(int16_t) * arbitraryWaveformSize);
        memcpy(siggen.buffer, arbitraryWaveform, sizeof(int16_t) * arbitraryWaveformSize);
        siggen.length = arbitraryWaveformSize;
        siggen.wave = SIGGEN_ARBITRARY;
        siggen.frequency = startDeltaPhase * AWG_DAC_FREQUENCY / 4294967296.0;
    }
    pthread_mutex_unlock(&lock);
    return status;
}

/* The software trigger: starts the output of an edge-triggered generator, or opens (1) and closes (0)
 * a gated one's gate. */
status_t ps4000aSigGenSoftwareControl(int16_t handle, int16_t state)
{
    CHECK_HANDLE(handle);
    pthread_mutex_lock(&lock);
    status_t status = VELBEBEX_OK;
    if (!siggen.on || siggen.trigger_source != SIGGEN_SOFT_TRIG)
        status = VELBEBEX_SIGGEN_TRIGGER_SOURCE;
    else if (siggen.trigger_type >= 2)
        siggen.triggered = siggen.trigger_type == 2 ? state != 0 : state == 0;
    else
        siggen.triggered = 1;
    pthread_mutex_unlock(&lock);
    return status;
}

/* The wave between -1 and 1 at phase p (0 to 1) of its period. */
static double siggen_wave(double p)
{
    double x;
    switch (siggen.wave) {
    case 0: return sin(2 * M_PI * p);
    case 1: return p < 0.5 ? 1 : -1;
    case 2: return p < 0.5 ? 4 * p - 1 : 3 - 4 * p;
    case 3: return 2 * p - 1;
    case 4: return 1 - 2 * p;
    case 5: x = (p - 0.5) * 8 * M_PI; return x == 0 ? 1 : sin(x) / x;
    case 6: x = (p - 0.5) * 8; return 2 * exp(-x * x / 2) - 1;
    case 7: return p < 0.5 ? sin(2 * M_PI * p) : 0;
    case 8: return 0;
    case 9: return 2.0 * rand() / RAND_MAX - 1;
    default:
        return siggen.length > 0 ? siggen.buffer[(long)(p * siggen.length) % siggen.length] / 32767.0 : 0;
    }
}

/* Test-only: the volts the generator gives `t` seconds after its output started (after the trigger,
 * when it has one). Without a generator set, or while it waits for its trigger or after its shots, the
 * output rests at its offset (0 V unset). No program code declares or calls it. */
status_t StandIn_SigGenOutput(int16_t handle, double t, double *volts)
{
    CHECK_OPEN(handle);
    if (volts == NULL)
        return VELBEBEX_NULL_PARAMETER;
    pthread_mutex_lock(&lock);
    double cycles = t * siggen.frequency;
    int running = siggen.on && (siggen.trigger_source == 0 || siggen.triggered) && (siggen.shots == 0 || cycles < siggen.shots);
    *volts = siggen.offset + (running ? siggen.pk_to_pk / 2 * siggen_wave(cycles - floor(cycles)) : 0);
    pthread_mutex_unlock(&lock);
    return VELBEBEX_OK;
}
