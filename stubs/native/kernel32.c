/*
 * Stand-in for the Windows kernel32.dll calls the program makes, for Mono on Linux:
 * LoadLibrary/LoadLibraryEx (dlopen), GetProcAddress (dlsym), FreeLibrary (dlclose),
 * GetLastError, GetSystemWindowsDirectory (the folder named by the environment variable
 * VELBEBEX_WINDIR, else rp1210/ beside this library, which sits beside the program) and
 * AttachConsole and FreeConsole (there is never a console to attach to or free).
 * Built as libkernel32.so by an Exec target; the .dll.config files map "kernel32.dll" and "Kernel32.dll" to it.
 */
#define _GNU_SOURCE /* dladdr */
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127
#define ERROR_INVALID_HANDLE 6

static __thread uint32_t last_error;

static void set_error(uint32_t code)
{
    last_error = code;
    errno = (int)code; /* Mono's Marshal.GetLastWin32Error reads errno after SetLastError=true calls */
}

void *LoadLibraryEx(const char *fileName, void *reserved, int flags)
{
    (void)reserved;
    (void)flags;
    if (fileName == NULL) {
        set_error(ERROR_MOD_NOT_FOUND);
        return NULL;
    }

    /* Windows paths may use backslashes. */
    char path[4096];
    snprintf(path, sizeof path, "%s", fileName);
    for (char *p = path; *p; p++)
        if (*p == '\\')
            *p = '/';

    void *module = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    if (module == NULL) {
        set_error(ERROR_MOD_NOT_FOUND);
        return NULL;
    }
    set_error(0);
    return module;
}

void *LoadLibrary(const char *fileName)
{
    return LoadLibraryEx(fileName, NULL, 0);
}

void *LoadLibraryA(const char *fileName)
{
    return LoadLibraryEx(fileName, NULL, 0);
}

void *GetProcAddress(void *module, const char *procName)
{
    if (module == NULL || procName == NULL) {
        set_error(ERROR_INVALID_HANDLE);
        return NULL;
    }
    void *proc = dlsym(module, procName);
    set_error(proc == NULL ? ERROR_PROC_NOT_FOUND : 0);
    return proc;
}

int FreeLibrary(void *module)
{
    if (module == NULL || dlclose(module) != 0) {
        set_error(ERROR_INVALID_HANDLE);
        return 0;
    }
    set_error(0);
    return 1;
}

uint32_t GetLastError(void)
{
    return last_error;
}

/* UTF-16 buffer of uSize characters; returns the length written, or the size needed
 * (terminator included) when the buffer is too small. As on Windows there is always a folder:
 * without VELBEBEX_WINDIR it is rp1210/ in the folder of this library (the program's bin/). */
uint32_t GetSystemWindowsDirectory(uint16_t *buffer, uint32_t size)
{
    const char *dir = getenv("VELBEBEX_WINDIR");
    char beside[4096];
    Dl_info self;
    if ((dir == NULL || *dir == '\0') && dladdr((void *)GetSystemWindowsDirectory, &self) && self.dli_fname != NULL) {
        snprintf(beside, sizeof beside - 8, "%s", self.dli_fname);
        char *slash = strrchr(beside, '/');
        strcpy(slash != NULL ? slash + 1 : beside, "rp1210");
        dir = beside;
    }
    if (dir == NULL || *dir == '\0') {
        set_error(ERROR_FILE_NOT_FOUND);
        return 0;
    }
    uint32_t length = (uint32_t)strlen(dir);
    if (buffer == NULL || size < length + 1)
        return length + 1;
    for (uint32_t i = 0; i < length; i++)
        buffer[i] = (unsigned char)dir[i];
    buffer[length] = 0;
    set_error(0);
    return length;
}

int AttachConsole(int processId)
{
    (void)processId;
    set_error(ERROR_INVALID_HANDLE);
    return 0;
}

int FreeConsole(void)
{
    set_error(ERROR_INVALID_HANDLE);
    return 0;
}
