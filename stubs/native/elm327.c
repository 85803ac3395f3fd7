/*
 * Stand-in for an ELM327 OBD-to-serial adapter (v1.5 command set, the part ElmDevice uses), on a
 * vehicle with one engine ECU on ISO 15765-4 CAN 11-bit 500 kbit/s (vehicle.h, protocol 6). It reads
 * commands from stdin and answers on stdout, so socat puts it behind a pseudo-terminal that the
 * program opens as a serial port (Mono lists /dev/ttyUSB* names):
 *
 *     socat pty,rawer,link=/dev/ttyUSBsim EXEC:bin/elm327sim
 *
 * AT Z, E0/E1, SP n, DPN, RV, I and the other AT commands (OK); OBD requests go out functionally
 * (0x7DF) with headers off, so an unsupported request answers NO DATA, and a reply over 7 bytes is
 * shown in the ELM's multi-frame form (byte count, then "0: ..", "1: .."). Every reply ends with the
 * ">" prompt.
 */
#include <ctype.h>
#include <unistd.h>
#include "vehicle.h"

static int echo = 1, protocol, found;

static void say(const char *text)
{
    (void)!write(1, text, strlen(text));
}

static void obd(const char *hex)
{
    unsigned char request[8], answer[64];
    int length = 0, value;
    while (length < 8 && sscanf(hex + 2 * length, "%2x", &value) == 1)
        request[length++] = (unsigned char)value;
    struct vehicle v;
    if (length == 0 || (protocol != 0 && protocol != 6) || !vehicle_read(&v)) {
        say(protocol == 0 ? "SEARCHING...\rUNABLE TO CONNECT\r" : "UNABLE TO CONNECT\r");
        return;
    }
    if (protocol == 0 && !found)
        say("SEARCHING...\r");
    found = 1;
    int n = vehicle_answer(&v, request, length, answer);
    char line[64];
    if (n == 0 || answer[0] == 0x7F) { /* no negative response to a functional request */
        say("NO DATA\r");
    } else if (n <= 7) {
        for (int i = 0; i < n; i++) {
            snprintf(line, sizeof line, i + 1 < n ? "%02X " : "%02X\r", answer[i]);
            say(line);
        }
    } else {
        snprintf(line, sizeof line, "%03X\r", n);
        say(line);
        for (int i = 0, frame = 0; i < n; frame++) {
            int count = frame == 0 ? 6 : 7;
            snprintf(line, sizeof line, "%X:", frame & 0xF);
            say(line);
            for (int k = 0; k < count && i < n; k++, i++) {
                snprintf(line, sizeof line, " %02X", answer[i]);
                say(line);
            }
            say("\r");
        }
    }
}

int main(void)
{
    char raw[128], command[128];
    int used = 0;
    char c;
    while (read(0, &c, 1) == 1) {
        if (c != '\r') {
            if (c != '\n' && used < (int)sizeof raw - 1)
                raw[used++] = c;
            continue;
        }
        raw[used] = '\0';
        if (echo) {
            say(raw);
            say("\r");
        }
        int n = 0;
        for (int i = 0; i < used; i++)
            if (!isspace((unsigned char)raw[i]))
                command[n++] = (char)toupper((unsigned char)raw[i]);
        command[n] = '\0';
        used = 0;
        struct vehicle v;
        char line[32];
        if (strcmp(command, "ATZ") == 0) {
            echo = 1;
            protocol = found = 0;
            say("\rELM327 v1.5\r");
        } else if (strcmp(command, "ATI") == 0) {
            say("ELM327 v1.5\r");
        } else if (strcmp(command, "ATE0") == 0 || strcmp(command, "ATE1") == 0) {
            echo = command[3] == '1';
            say("OK\r");
        } else if (strncmp(command, "ATSP", 4) == 0 && isxdigit((unsigned char)command[4])) {
            protocol = (int)strtol(command + 4, NULL, 16);
            found = 0;
            say("OK\r");
        } else if (strcmp(command, "ATDPN") == 0) {
            if (protocol != 0)
                snprintf(line, sizeof line, "%X\r", protocol);
            else
                snprintf(line, sizeof line, "A%d\r", found ? 6 : 0);
            say(line);
        } else if (strcmp(command, "ATRV") == 0) {
            vehicle_read(&v);
            snprintf(line, sizeof line, "%.1fV\r", v.battery);
            say(line);
        } else if (strncmp(command, "AT", 2) == 0) {
            say(command[2] != '\0' ? "OK\r" : "?\r");
        } else if (n > 0 && n % 2 == 0 && strspn(command, "0123456789ABCDEF") == (size_t)n) {
            obd(command);
        } else if (n > 0) {
            say("?\r");
        }
        say("\r>");
    }
    return 0;
}
