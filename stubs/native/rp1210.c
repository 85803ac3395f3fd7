/*
 * Stand-in for a vendor's RP1210 (RP1210C) library, for device 1 on protocol "J1939" at 250 kbit/s.
 * The bus holds one engine ECU at source address 0 (vehicle.h): while there is a vehicle it broadcasts
 * EEC1 (PGN 61444, engine speed) and CCVS (PGN 65265, wheel-based vehicle speed) every 100 ms, and it
 * answers a request (PGN 59904) for VI (PGN 65260) with the VIN followed by '*', delivered reassembled
 * (the library does the BAM transport). Protecting address 0 fails, since the engine holds it.
 * Messages pass the client's J1939 filters (inclusive or exclusive PGN filters, or all-pass) in the
 * RP1210 receive format: 4-byte big-endian timestamp (ms), echo byte when echo is on, PGN (3 bytes,
 * little-endian), how/priority, source, destination, data.
 * Built as SIMJ1939.dll (an ELF shared object) in the output folder's rp1210/ beside RP121032.ini and
 * SIMJ1939.ini; VELBEBEX_WINDIR names that folder (stubs/native/kernel32.c).
 */
#include <stdint.h>
#include <string.h>
#include <time.h>
#include "vehicle.h"

#define ERR_INVALID_CLIENT_ID 129
#define ERR_CLIENT_ALREADY_CONNECTED 130
#define ERR_INVALID_DEVICE 134
#define ERR_INVALID_PROTOCOL 136
#define ERR_MESSAGE_TOO_LONG 141
#define ERR_COMMAND_NOT_SUPPORTED 143
#define ERR_ADDRESS_CLAIM_FAILED 146
#define ERR_ADDRESS_NEVER_CLAIMED 157
#define ERR_MAX_FILTERS_EXCEEDED 161
#define ENGINE 0x00
#define MAX_FILTERS 16

static int connected, echo, pass_all, inclusive = 1, filter_count, claimed = -1;
static uint32_t filters[MAX_FILTERS];
static double last_eec1, last_ccvs;
static unsigned char pending[64];
static int pending_length;

static double now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000.0 + t.tv_nsec / 1e6;
}

static int passes(uint32_t pgn)
{
    int listed = 0;
    for (int i = 0; i < filter_count; i++)
        listed |= filters[i] == pgn;
    return pass_all || (inclusive ? listed : !listed);
}

/* Writes one received message into buf in the RP1210 format; returns its length. */
static int frame(unsigned char *buf, uint32_t pgn, int priority, int bam, int destination, const unsigned char *data, int length)
{
    uint32_t stamp = (uint32_t)now_ms();
    int n = 0;
    buf[n++] = (unsigned char)(stamp >> 24); buf[n++] = (unsigned char)(stamp >> 16);
    buf[n++] = (unsigned char)(stamp >> 8); buf[n++] = (unsigned char)stamp;
    if (echo)
        buf[n++] = 0;
    buf[n++] = (unsigned char)pgn; buf[n++] = (unsigned char)(pgn >> 8); buf[n++] = (unsigned char)(pgn >> 16);
    buf[n++] = (unsigned char)((bam ? 0x80 : 0) | priority);
    buf[n++] = ENGINE;
    buf[n++] = (unsigned char)destination;
    memcpy(buf + n, data, (size_t)length);
    return n + length;
}

short RP1210_ClientConnect(void *hwnd, short deviceId, const char *protocol, int32_t sendBuffer, int32_t receiveBuffer, short appPacketizes)
{
    (void)hwnd; (void)sendBuffer; (void)receiveBuffer; (void)appPacketizes;
    if (deviceId != 1)
        return ERR_INVALID_DEVICE;
    if (protocol == NULL || strncmp(protocol, "J1939", 5) != 0)
        return ERR_INVALID_PROTOCOL;
    if (connected)
        return ERR_CLIENT_ALREADY_CONNECTED;
    connected = 1;
    echo = pass_all = filter_count = pending_length = 0;
    inclusive = 1;
    claimed = -1;
    last_eec1 = last_ccvs = 0;
    return 0; /* client id */
}

short RP1210_ClientDisconnect(short client)
{
    if (client != 0 || !connected)
        return ERR_INVALID_CLIENT_ID;
    connected = 0;
    return 0;
}

short RP1210_SendMessage(short client, const unsigned char *message, short size, short notify, short block)
{
    (void)notify; (void)block;
    if (client != 0 || !connected)
        return ERR_INVALID_CLIENT_ID;
    if (size < 6 || size > 1791)
        return ERR_MESSAGE_TOO_LONG;
    if (claimed < 0 || message[4] != claimed)
        return ERR_ADDRESS_NEVER_CLAIMED;
    uint32_t pgn = message[0] | message[1] << 8 | (uint32_t)message[2] << 16;
    struct vehicle v;
    /* A request (global or to the engine) for VI: the engine answers with "VIN*" to everyone. */
    if (pgn == 59904 && size >= 9 && (message[5] == 0xFF || message[5] == ENGINE) && vehicle_read(&v) && v.vin[0] != '\0') {
        uint32_t requested = message[6] | message[7] << 8 | (uint32_t)message[8] << 16;
        unsigned char vin[19];
        int length = snprintf((char *)vin, sizeof vin, "%s*", v.vin);
        if (requested == 65260 && passes(65260))
            pending_length = frame(pending, 65260, 6, 1, 0xFF, vin, length);
    }
    return 0;
}

short RP1210_ReadMessage(short client, unsigned char *buffer, short size, short block)
{
    (void)block;
    if (client != 0 || !connected)
        return -ERR_INVALID_CLIENT_ID;
    struct vehicle v;
    unsigned char data[8];
    double now = now_ms();
    if (pending_length > 0 && pending_length <= size) {
        memcpy(buffer, pending, (size_t)pending_length);
        int n = pending_length;
        pending_length = 0;
        return (short)n;
    }
    if (!vehicle_read(&v) || size < 20)
        return 0;
    memset(data, 0xFF, sizeof data);
    if (now - last_eec1 >= 100) {
        last_eec1 = now;
        unsigned rpm = (unsigned)(v.rpm * 8 + 0.5); /* 0.125 rpm per bit, bytes 4-5 */
        data[3] = (unsigned char)rpm; data[4] = (unsigned char)(rpm >> 8);
        if (passes(61444))
            return (short)frame(buffer, 61444, 3, 0, 0xFF, data, 8);
    }
    if (now - last_ccvs >= 100) {
        last_ccvs = now;
        unsigned speed = (unsigned)(v.speed * 256 + 0.5); /* 1/256 km/h per bit, bytes 2-3 */
        data[1] = (unsigned char)speed; data[2] = (unsigned char)(speed >> 8);
        if (passes(65265))
            return (short)frame(buffer, 65265, 6, 0, 0xFF, data, 8);
    }
    return 0;
}

short RP1210_SendCommand(short command, short client, const unsigned char *parameters, short size)
{
    if (client != 0 || !connected)
        return ERR_INVALID_CLIENT_ID;
    switch (command) {
    case 0x03: pass_all = 1; return 0;                      /* set all filter states to pass */
    case 0x11: pass_all = 0; filter_count = 0; return 0;    /* set all filter states to discard */
    case 0x10: echo = size > 0 && parameters[0] != 0; return 0; /* echo transmitted messages */
    case 0x19: inclusive = size < 1 || parameters[0] == 0; return 0; /* J1939 filter type: 0 inclusive, 1 exclusive */
    case 0x04:                                              /* J1939 message filter */
        if (size < 7)
            return ERR_COMMAND_NOT_SUPPORTED;
        if (filter_count == MAX_FILTERS)
            return ERR_MAX_FILTERS_EXCEEDED;
        if (parameters[0] & 0x01)
            filters[filter_count++] = parameters[1] | parameters[2] << 8 | (uint32_t)parameters[3] << 16;
        return 0;
    case 0x13:                                              /* protect J1939 address */
        if (size < 10 || parameters[0] == ENGINE)
            return ERR_ADDRESS_CLAIM_FAILED;
        claimed = parameters[0];
        return 0;
    default:
        return ERR_COMMAND_NOT_SUPPORTED;
    }
}

short RP1210_ReadVersion(char *dllMajor, char *dllMinor, char *apiMajor, char *apiMinor)
{
    strcpy(dllMajor, "1"); strcpy(dllMinor, "0"); strcpy(apiMajor, "3"); strcpy(apiMinor, "0");
    return 0;
}

short RP1210_ReadDetailedVersion(short client, char *api, char *dll, char *firmware)
{
    if (client != 0 || !connected)
        return ERR_INVALID_CLIENT_ID;
    strcpy(api, "RP1210C"); strcpy(dll, "1.0.0.0"); strcpy(firmware, "1.0");
    return 0;
}

short RP1210_GetErrorMsg(short code, char *message)
{
    snprintf(message, 80, "RP1210 error %d", code);
    return 0;
}

short RP1210_GetLastErrorMsg(short code, int32_t *subCode, char *message, short client)
{
    (void)client;
    *subCode = 0;
    return RP1210_GetErrorMsg(code, message);
}

/* Byte 0: device located, external; 1: clients on the device; 2: J1939 link active, traffic in the
 * last second (while there is a vehicle); 3: clients on the J1939 link. */
short RP1210_GetHardwareStatus(short client, unsigned char *info, short size, short block)
{
    (void)block;
    if (client != 0 || !connected)
        return ERR_INVALID_CLIENT_ID;
    if (size < 4)
        return ERR_MESSAGE_TOO_LONG;
    struct vehicle v;
    memset(info, 0, (size_t)size);
    info[0] = 0x05;
    info[1] = 1;
    info[2] = (unsigned char)(0x01 | (vehicle_read(&v) ? 0x02 : 0));
    info[3] = 1;
    return 0;
}

short RP1210_Ioctl(short client, int32_t ioctlId, void *input, void *output)
{
    (void)client; (void)ioctlId; (void)input; (void)output;
    return ERR_COMMAND_NOT_SUPPORTED;
}
