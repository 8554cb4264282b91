/* The UTF-16 <-> UTF-8 conversions that the native stand-ins (WindowsLogon, NetAPI32) share: their
 * callers marshal strings as UTF-16, and their files hold UTF-8. */
#ifndef WINDOWS_STANDIN_UTF16_H
#define WINDOWS_STANDIN_UTF16_H

#include <stddef.h>
#include <stdint.h>

typedef uint16_t wchar16;

/* Writes at most count characters of in (up to its terminator) as UTF-8, within size bytes. */
static void to_utf8(const wchar16 *in, size_t count, char *out, size_t size)
{
    size_t n = 0, i;
    for (i = 0; in && i < count && in[i] && n + 4 < size; i++) {
        uint32_t c = in[i];
        if (c >= 0xD800 && c <= 0xDBFF && i + 1 < count && in[i + 1] >= 0xDC00 && in[i + 1] <= 0xDFFF) {
            c = 0x10000 + ((c - 0xD800) << 10) + (in[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | (c >> 6); out[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[n++] = 0xE0 | (c >> 12); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xF0 | (c >> 18); out[n++] = 0x80 | ((c >> 12) & 0x3F); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
}

/* Writes text as UTF-16 with its terminator; returns the characters it needs, terminator included. */
static size_t to_utf16(const char *in, wchar16 *out)
{
    size_t n = 0;
    const unsigned char *s = (const unsigned char *)in;
    while (*s) {
        uint32_t c = *s++;
        if (c >= 0xF0) { c = ((c & 0x07) << 18) | ((s[0] & 0x3F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F); s += 3; }
        else if (c >= 0xE0) { c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F); s += 2; }
        else if (c >= 0xC0) { c = ((c & 0x1F) << 6) | (s[0] & 0x3F); s += 1; }
        if (c >= 0x10000) {
            c -= 0x10000;
            if (out) { out[n] = 0xD800 + (c >> 10); out[n + 1] = 0xDC00 + (c & 0x3FF); }
            n += 2;
        } else {
            if (out) out[n] = (wchar16)c;
            n++;
        }
    }
    if (out) out[n] = 0;
    return n + 1;
}

#endif
