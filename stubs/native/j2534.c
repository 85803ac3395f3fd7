/*
 * Stand-in for a vendor's SAE J2534-1 (04.04) PassThru library: the eleven PassThru* exports, with one
 * engine ECU (vehicle.h) on an ISO 15765-4 bus at 500 kbit/s with 11-bit identifiers: requests to
 * 0x7DF (functional) or 0x7E0 (physical), answers from 0x7E8, which a channel only receives through a
 * flow-control filter whose pattern is 0x7E8 (as the ISO 15765 channel of a real device does).
 * The driver reassembles ISO-TP frames, so a message holds the 4-byte CAN identifier and the whole
 * payload. Only protocol ISO15765 connects; every other protocol answers ERR_NOT_SUPPORTED.
 * READ_VBATT reports the vehicle's battery voltage. Built as libj2534sim.so; a registry entry under
 * HKLM\SOFTWARE\PassThruSupport.04.04 names it as the FunctionLibrary.
 */
#include <stdint.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include "vehicle.h"

#define ISO15765 6
#define ERR_NOT_SUPPORTED 0x01
#define ERR_INVALID_CHANNEL_ID 0x02
#define ERR_NULL_PARAMETER 0x04
#define ERR_DEVICE_NOT_CONNECTED 0x08
#define ERR_TIMEOUT 0x09
#define ERR_EXCEEDED_LIMIT 0x0C
#define ERR_INVALID_MSG_ID 0x0D
#define ERR_DEVICE_IN_USE 0x0E
#define ERR_INVALID_IOCTL_ID 0x0F
#define ERR_BUFFER_EMPTY 0x10
#define ERR_INVALID_DEVICE_ID 0x1A
#define DEVICE_ID 1
#define CHANNEL_ID 2
#define MAX_FILTERS 10
#define QUEUE 32

typedef struct __attribute__((packed)) {
    uint32_t ProtocolID, RxStatus, TxFlags, Timestamp, DataSize, ExtraDataIndex;
    unsigned char Data[4128];
} PASSTHRU_MSG;

static int device_open, channel_open;
static uint32_t channel_baud, channel_flags, filter_pattern[MAX_FILTERS];
static int filter_used[MAX_FILTERS];
static PASSTHRU_MSG queue[QUEUE];
static int queue_count;
static char last_error[80] = "";
static struct timespec opened_at;

static int32_t fail(int32_t code, const char *text)
{
    snprintf(last_error, sizeof last_error, "%s", text);
    return code;
}

static uint32_t be32(const unsigned char *p)
{
    return (uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 8 | p[3];
}

int32_t PassThruOpen(const char *name, uint32_t *deviceId)
{
    (void)name;
    if (deviceId == NULL)
        return fail(ERR_NULL_PARAMETER, "Null parameter");
    if (device_open)
        return fail(ERR_DEVICE_IN_USE, "Device in use");
    device_open = 1;
    clock_gettime(CLOCK_MONOTONIC, &opened_at);
    *deviceId = DEVICE_ID;
    return 0;
}

int32_t PassThruClose(uint32_t deviceId)
{
    if (deviceId != DEVICE_ID || !device_open)
        return fail(ERR_INVALID_DEVICE_ID, "Invalid device ID");
    device_open = channel_open = 0;
    return 0;
}

int32_t PassThruConnect(uint32_t deviceId, uint32_t protocolId, uint32_t flags, uint32_t baudRate, uint32_t *channelId)
{
    if (deviceId != DEVICE_ID || !device_open)
        return fail(ERR_INVALID_DEVICE_ID, "Invalid device ID");
    if (protocolId != ISO15765)
        return fail(ERR_NOT_SUPPORTED, "Protocol not supported");
    if (channel_open)
        return fail(ERR_DEVICE_IN_USE, "Channel in use");
    channel_open = 1;
    channel_flags = flags;
    channel_baud = baudRate;
    memset(filter_used, 0, sizeof filter_used);
    queue_count = 0;
    *channelId = CHANNEL_ID;
    return 0;
}

int32_t PassThruDisconnect(uint32_t channelId)
{
    if (channelId != CHANNEL_ID || !channel_open)
        return fail(ERR_INVALID_CHANNEL_ID, "Invalid channel ID");
    channel_open = 0;
    return 0;
}

int32_t PassThruReadMsgs(uint32_t channelId, PASSTHRU_MSG *msgs, uint32_t *numMsgs, uint32_t timeout)
{
    if (channelId != CHANNEL_ID || !channel_open)
        return fail(ERR_INVALID_CHANNEL_ID, "Invalid channel ID");
    uint32_t wanted = *numMsgs, n = 0;
    while (n < wanted && queue_count > 0) {
        msgs[n++] = queue[0];
        memmove(queue, queue + 1, sizeof queue[0] * (size_t)--queue_count);
    }
    *numMsgs = n;
    if (n == wanted)
        return 0;
    /* Nothing else is coming until the next request, so a read waits out its whole timeout. */
    if (timeout > 0) {
        usleep(timeout * 1000u);
        return ERR_TIMEOUT;
    }
    return n == 0 ? ERR_BUFFER_EMPTY : 0;
}

static void receive(uint32_t canId, const unsigned char *payload, int length)
{
    int accepted = 0;
    for (int i = 0; i < MAX_FILTERS; i++)
        accepted |= filter_used[i] && filter_pattern[i] == canId;
    if (!accepted || queue_count == QUEUE)
        return;
    PASSTHRU_MSG *m = &queue[queue_count++];
    memset(m, 0, sizeof *m);
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    m->ProtocolID = ISO15765;
    m->Timestamp = (uint32_t)((now.tv_sec - opened_at.tv_sec) * 1000000 + (now.tv_nsec - opened_at.tv_nsec) / 1000);
    m->Data[0] = (unsigned char)(canId >> 24); m->Data[1] = (unsigned char)(canId >> 16);
    m->Data[2] = (unsigned char)(canId >> 8); m->Data[3] = (unsigned char)canId;
    memcpy(m->Data + 4, payload, (size_t)length);
    m->DataSize = m->ExtraDataIndex = (uint32_t)(4 + length);
}

int32_t PassThruWriteMsgs(uint32_t channelId, PASSTHRU_MSG *msgs, uint32_t *numMsgs, uint32_t timeout)
{
    (void)timeout;
    if (channelId != CHANNEL_ID || !channel_open)
        return fail(ERR_INVALID_CHANNEL_ID, "Invalid channel ID");
    for (uint32_t i = 0; i < *numMsgs; i++) {
        PASSTHRU_MSG *m = &msgs[i];
        if (m->DataSize < 5)
            continue;
        uint32_t id = be32(m->Data);
        int functional = id == 0x7DF;
        /* The ECU is on the bus only at 500 kbit/s and answers 11-bit frames only. */
        if (channel_baud != 500000 || (m->TxFlags & 0x100) != 0 || (!functional && id != 0x7E0))
            continue;
        struct vehicle v;
        unsigned char answer[64];
        vehicle_read(&v);
        int n = vehicle_answer(&v, m->Data + 4, (int)m->DataSize - 4, answer);
        /* ISO 15765-4: no negative response to a functionally addressed request. */
        if (n > 0 && !(functional && answer[0] == 0x7F))
            receive(0x7E8, answer, n);
    }
    return 0;
}

int32_t PassThruStartMsgFilter(uint32_t channelId, uint32_t filterType, PASSTHRU_MSG *mask, PASSTHRU_MSG *pattern, PASSTHRU_MSG *flowControl, uint32_t *msgId)
{
    (void)filterType; (void)mask; (void)flowControl;
    if (channelId != CHANNEL_ID || !channel_open)
        return fail(ERR_INVALID_CHANNEL_ID, "Invalid channel ID");
    if (pattern == NULL || msgId == NULL || pattern->DataSize < 4)
        return fail(ERR_NULL_PARAMETER, "Null parameter");
    for (uint32_t i = 0; i < MAX_FILTERS; i++)
        if (!filter_used[i]) {
            filter_used[i] = 1;
            filter_pattern[i] = be32(pattern->Data);
            *msgId = i;
            return 0;
        }
    return fail(ERR_EXCEEDED_LIMIT, "Too many filters");
}

int32_t PassThruStopMsgFilter(uint32_t channelId, uint32_t msgId)
{
    if (channelId != CHANNEL_ID || !channel_open)
        return fail(ERR_INVALID_CHANNEL_ID, "Invalid channel ID");
    if (msgId >= MAX_FILTERS || !filter_used[msgId])
        return fail(ERR_INVALID_MSG_ID, "Invalid filter ID");
    filter_used[msgId] = 0;
    return 0;
}

int32_t PassThruIoctl(uint32_t id, uint32_t ioctlId, void *input, void *output)
{
    (void)input;
    struct vehicle v;
    switch (ioctlId) {
    case 3: /* READ_VBATT, in millivolts */
        if (!device_open)
            return fail(ERR_DEVICE_NOT_CONNECTED, "Device not open");
        if (output == NULL)
            return fail(ERR_NULL_PARAMETER, "Null parameter");
        vehicle_read(&v);
        *(uint32_t *)output = (uint32_t)(v.battery * 1000 + 0.5);
        return 0;
    case 1: case 2: case 0x0C: /* GET_CONFIG, SET_CONFIG, ADD_TO_FUNCT_MSG_LOOKUP_TABLE */
        break;
    case 7: case 8: /* CLEAR_TX_BUFFER, CLEAR_RX_BUFFER */
        if (ioctlId == 8)
            queue_count = 0;
        break;
    case 0x0A: /* CLEAR_MSG_FILTERS */
        memset(filter_used, 0, sizeof filter_used);
        break;
    case 4: case 5: /* FIVE_BAUD_INIT, FAST_INIT: K-line only */
        return fail(ERR_NOT_SUPPORTED, "Not supported on ISO 15765");
    default:
        return fail(ERR_INVALID_IOCTL_ID, "Invalid IOCTL ID");
    }
    if (id != CHANNEL_ID || !channel_open)
        return fail(ERR_INVALID_CHANNEL_ID, "Invalid channel ID");
    return 0;
}

int32_t PassThruReadVersion(uint32_t deviceId, char *firmwareVersion, char *dllVersion, char *apiVersion)
{
    if (deviceId != DEVICE_ID || !device_open)
        return fail(ERR_INVALID_DEVICE_ID, "Invalid device ID");
    strcpy(firmwareVersion, "1.0");
    strcpy(dllVersion, "1.0");
    strcpy(apiVersion, "04.04");
    return 0;
}

int32_t PassThruGetLastError(char *errorDescription)
{
    if (errorDescription == NULL)
        return ERR_NULL_PARAMETER;
    strcpy(errorDescription, last_error);
    return 0;
}
