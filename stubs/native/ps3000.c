/*
 * Stand-in for the ps3000 oscilloscope driver (ps3000.dll) with no unit connected: the driver
 * answers its version and the fix calls, and every open finishes with no unit (handle 0), so the
 * device enumeration goes on to the next family. Built as libps3000.so;
 * Velbebex.Devices.dll.config maps "ps3000.dll" to it.
 */
#include <stdint.h>
#include <string.h>

/* Returns the number of characters written, 0 on failure. */
int16_t ps3000_get_unit_info(int16_t handle, char *string, int16_t stringLength, int16_t info)
{
    (void)handle;
    if (info != 0 || string == NULL || stringLength <= 0) /* only the driver version without a unit */
        return 0;
    const char *text = "3.3.0.0";
    int16_t length = (int16_t)strlen(text);
    int16_t n = length < stringLength - 1 ? length : stringLength - 1;
    memcpy(string, text, n);
    string[n] = '\0';
    return n;
}

void ps3000_apply_fix(int32_t fix, int16_t value)
{
    (void)fix;
    (void)value;
}

int16_t ps3000_apply_fixEx(int16_t handle, uint32_t key, uint16_t value)
{
    (void)handle;
    (void)key;
    (void)value;
    return 0;
}

int16_t ps3000_open_unit_async(void)
{
    return 1;
}

/* Non-zero when the open has finished (at once); the handle is 0 because no unit was found. */
int16_t ps3000_open_unit_progress(int16_t *handle, int16_t *progress)
{
    if (handle != NULL)
        *handle = 0;
    if (progress != NULL)
        *progress = 100;
    return 1;
}

void ps3000_close_unit(int16_t handle) { (void)handle; }
void ps3000_stop(int16_t handle) { (void)handle; }
int16_t ps3000_flash_led(int16_t handle) { (void)handle; return 0; }
