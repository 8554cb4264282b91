/*
 * Stand-in for the registry reads of advapi32.dll (RegOpenKeyEx, RegQueryValueEx, RegCloseKey) on a
 * machine that has no Windows registry. It reads the local machine registry stand-in of
 * stubs/WindowsRegistry: a key is a folder and a value is a file holding its text, under the folder
 * that WINDOWS_REGISTRY_ROOT names (by default WindowsRegistry in the user's local application data,
 * $XDG_DATA_HOME or ~/.local/share). A file that holds a NUL is a REG_MULTI_SZ, its strings each
 * ended by a NUL; any other file is a REG_SZ, its text; both read as UTF-16. Only HKEY_LOCAL_MACHINE
 * is there. Built into libadvapi32.so (which Mono finds through the assembly's dllmap) and
 * advapi32.dll.so (which .NET finds beside the assembly that imports "advapi32.dll").
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_MORE_DATA 234
#define REG_SZ 1
#define REG_MULTI_SZ 7
#define HKEY_LOCAL_MACHINE ((intptr_t)(int32_t)0x80000002)

static void root_folder(char *out, size_t size)
{
    const char *root = getenv("WINDOWS_REGISTRY_ROOT");
    if (root != NULL && root[0] != '\0') {
        snprintf(out, size, "%s", root);
        return;
    }
    const char *data = getenv("XDG_DATA_HOME");
    if (data != NULL && data[0] != '\0') {
        snprintf(out, size, "%s/WindowsRegistry", data);
        return;
    }
    const char *home = getenv("HOME");
    snprintf(out, size, "%s/.local/share/WindowsRegistry", home != NULL ? home : "");
}

/* Appends a UTF-16 key path to a folder, turning backslashes into slashes. */
static void append_path(char *out, size_t size, const uint16_t *path)
{
    size_t length = strlen(out);
    if (path == NULL) {
        return;
    }
    if (length + 1 < size) {
        out[length++] = '/';
    }
    for (; *path != 0 && length + 1 < size; path++) {
        out[length++] = *path == '\\' ? '/' : (char)(*path < 128 ? *path : '_');
    }
    out[length] = '\0';
}

int32_t RegOpenKeyExW(intptr_t key, const uint16_t *subKey, int32_t options, int32_t sam, intptr_t *result)
{
    char folder[4096];
    struct stat info;
    *result = 0;
    if (key == HKEY_LOCAL_MACHINE) {
        root_folder(folder, sizeof folder);
    } else if (key != 0) {
        snprintf(folder, sizeof folder, "%s", (const char *)key);
    } else {
        return ERROR_FILE_NOT_FOUND;
    }
    append_path(folder, sizeof folder, subKey);
    if (stat(folder, &info) != 0 || !S_ISDIR(info.st_mode)) {
        return ERROR_FILE_NOT_FOUND;
    }
    *result = (intptr_t)strdup(folder);
    return ERROR_SUCCESS;
}

int32_t RegOpenKeyEx(intptr_t key, const uint16_t *subKey, int32_t options, int32_t sam, intptr_t *result)
{
    return RegOpenKeyExW(key, subKey, options, sam, result);
}

int32_t RegQueryValueExW(intptr_t key, const uint16_t *valueName, intptr_t reserved, int32_t *type, uint8_t *data, uint32_t *count)
{
    char file[4096];
    char text[65536];
    size_t length;
    uint32_t terminators, needed, i, j = 0;
    int multi;
    FILE *stream;
    if (key == 0) {
        return ERROR_FILE_NOT_FOUND;
    }
    snprintf(file, sizeof file, "%s", (const char *)key);
    append_path(file, sizeof file, valueName);
    stream = fopen(file, "rb");
    if (stream == NULL) {
        return ERROR_FILE_NOT_FOUND;
    }
    length = fread(text, 1, sizeof text - 1, stream);
    fclose(stream);
    while (length > 0 && (text[length - 1] == '\n' || text[length - 1] == '\r')) {
        length--;
    }
    multi = memchr(text, 0, length) != NULL;
    if (type != NULL) {
        *type = multi ? REG_MULTI_SZ : REG_SZ;
    }
    /* UTF-16: each character, then NULs up to the string's one end or the multi-string's two. */
    terminators = multi ? (text[length - 1] == 0 ? 1 : 2) : 1;
    needed = (uint32_t)(length + terminators) * 2;
    if (data == NULL) {
        *count = needed;
        return ERROR_SUCCESS;
    }
    if (*count < needed) {
        *count = needed;
        return ERROR_MORE_DATA;
    }
    for (i = 0; i < length + terminators; i++) {
        data[j++] = i < length ? (uint8_t)text[i] : 0;
        data[j++] = 0;
    }
    *count = j;
    return ERROR_SUCCESS;
}

int32_t RegQueryValueEx(intptr_t key, const uint16_t *valueName, intptr_t reserved, int32_t *type, uint8_t *data, uint32_t *count)
{
    return RegQueryValueExW(key, valueName, reserved, type, data, count);
}

int32_t RegCloseKey(intptr_t key)
{
    if (key != 0 && key != HKEY_LOCAL_MACHINE) {
        free((void *)key);
    }
    return ERROR_SUCCESS;
}
