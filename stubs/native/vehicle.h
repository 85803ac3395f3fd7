/*
 * The simulated vehicle that the vehicle-interface stand-ins (j2534.c, elm327.c, rp1210.c) talk to.
 * Its live values come from a plain text file named by the environment variable
 * VELBEBEX_VEHICLE_INPUT, read again on every request so a user may change them while a program runs:
 *
 *     rpm=1726            <- engine speed, 1/min
 *     speed=88            <- vehicle (wheel-based) speed, km/h
 *     vin=1M8GDM9AXKP042788
 *     battery=12.6        <- battery voltage, V
 *
 * '#' starts a comment line. Without the file there is no vehicle: the ECU stays silent and the
 * battery reads 0 V. A missing key reads 0 (no VIN when vin is missing).
 */
#ifndef VEHICLE_H
#define VEHICLE_H

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

struct vehicle {
    int present;
    double rpm, speed, battery;
    char vin[18];
};

static inline int vehicle_read(struct vehicle *v)
{
    memset(v, 0, sizeof *v);
    const char *path = getenv("VELBEBEX_VEHICLE_INPUT");
    FILE *f = path != NULL && *path != '\0' ? fopen(path, "r") : NULL;
    if (f == NULL)
        return 0;
    char line[256], key[64], value[128];
    while (fgets(line, sizeof line, f) != NULL) {
        if (line[0] == '#' || sscanf(line, " %63[^= ] = %127s", key, value) != 2)
            continue;
        if (strcmp(key, "rpm") == 0)
            v->rpm = atof(value);
        else if (strcmp(key, "speed") == 0)
            v->speed = atof(value);
        else if (strcmp(key, "battery") == 0)
            v->battery = atof(value);
        else if (strcmp(key, "vin") == 0)
            snprintf(v->vin, sizeof v->vin, "%.17s", value);
    }
    fclose(f);
    v->present = 1;
    return 1;
}

/* The engine ECU's answer to an OBD or UDS request (service byte first), as ISO 15765-4 and
 * ISO 14229 define it: service 01 PIDs 00 (supported: 0C, 0D), 0C and 0D; service 09 PIDs 00 and 02
 * (VIN); service 22 DID F190 (VIN). Anything else gets the negative response 7F <service> <code>
 * (11 service not supported, 12 sub-function/PID not supported, 31 out of range). Returns the
 * reply length, 0 for no vehicle. */
static inline int vehicle_answer(const struct vehicle *v, const unsigned char *req, int len, unsigned char *out)
{
    if (!v->present || len < 1)
        return 0;
    int n = 0;
    unsigned rpm = (unsigned)(v->rpm * 4 + 0.5), speed = (unsigned)(v->speed + 0.5);
    out[n++] = (unsigned char)(req[0] + 0x40);
    if (req[0] == 0x01 && len >= 2) {
        out[n++] = req[1];
        switch (req[1]) {
        case 0x00: out[n++] = 0x00; out[n++] = 0x18; out[n++] = 0x00; out[n++] = 0x00; return n;
        case 0x0C: out[n++] = (unsigned char)(rpm >> 8); out[n++] = (unsigned char)rpm; return n;
        case 0x0D: out[n++] = (unsigned char)(speed > 255 ? 255 : speed); return n;
        }
    } else if (req[0] == 0x09 && len >= 2) {
        out[n++] = req[1];
        if (req[1] == 0x00) {
            out[n++] = 0x40; out[n++] = 0x00; out[n++] = 0x00; out[n++] = 0x00;
            return n;
        }
        if (req[1] == 0x02 && v->vin[0] != '\0') {
            out[n++] = 0x01;
            memcpy(out + n, v->vin, strlen(v->vin));
            return n + (int)strlen(v->vin);
        }
    } else if (req[0] == 0x22 && len >= 3) {
        if (req[1] == 0xF1 && req[2] == 0x90 && v->vin[0] != '\0') {
            out[n++] = 0xF1; out[n++] = 0x90;
            memcpy(out + n, v->vin, strlen(v->vin));
            return n + (int)strlen(v->vin);
        }
        out[0] = 0x7F; out[1] = 0x22; out[2] = 0x31;
        return 3;
    } else {
        out[0] = 0x7F; out[1] = req[0]; out[2] = 0x11;
        return 3;
    }
    out[0] = 0x7F; out[1] = req[0]; out[2] = 0x12;
    return 3;
}

#endif
