/*
 * Stand-in for the ps4000 oscilloscope driver (ps4000.dll) with no unit connected: the driver
 * answers its version and the fix calls, and every open finishes with "no unit found", so the
 * device enumeration goes on to the next family. Built as libps4000.so; Velbebex.Devices.dll.config
 * maps "ps4000.dll" to it.
 */
#include <stdint.h>
#include <string.h>

#define VELBEBEX_OK 0x00
#define VELBEBEX_NOT_FOUND 0x03
#define VELBEBEX_INVALID_HANDLE 0x0C
#define VELBEBEX_INVALID_CALL 0x3C

typedef uint32_t status_t;

static int open_started;

status_t ps4000GetUnitInfo(int16_t handle, char *string, int16_t stringLength, int16_t *requiredSize, uint32_t info)
{
    (void)handle;
    if (info != 0) /* only the driver version is known without a unit */
        return VELBEBEX_INVALID_HANDLE;
    const char *text = "2.1.0.0";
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

status_t ps4000ApplyFix(int32_t fixNo, int16_t value)
{
    (void)fixNo;
    (void)value;
    return VELBEBEX_OK;
}

status_t ps4000ApplyFixEx(int16_t handle, uint32_t key, uint16_t value)
{
    (void)handle;
    (void)key;
    (void)value;
    return VELBEBEX_INVALID_HANDLE;
}

status_t ps4000OpenUnitAsync(int16_t *status)
{
    open_started = 1;
    if (status != NULL)
        *status = 1;
    return VELBEBEX_OK;
}

status_t ps4000OpenUnitProgress(int16_t *handle, int16_t *progressPercent, int16_t *complete)
{
    if (!open_started)
        return VELBEBEX_INVALID_CALL;
    open_started = 0;
    if (handle != NULL)
        *handle = 0;
    if (progressPercent != NULL)
        *progressPercent = 100;
    if (complete != NULL)
        *complete = 1;
    return VELBEBEX_NOT_FOUND;
}

status_t ps4000CloseUnit(int16_t handle) { (void)handle; return VELBEBEX_INVALID_HANDLE; }
status_t ps4000Stop(int16_t handle) { (void)handle; return VELBEBEX_INVALID_HANDLE; }
status_t ps4000FlashLed(int16_t handle, int16_t start) { (void)handle; (void)start; return VELBEBEX_INVALID_HANDLE; }
