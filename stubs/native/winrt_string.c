/*
 * Stand-in for Windows' WinRT string API (api-ms-win-core-winrt-string-l1-1-0.dll), which
 * WinRT.Runtime calls to pass strings as HSTRINGs. Not Windows' code: a plain implementation of
 * the four functions WinRT.Runtime uses, built on this machine by stubs/Stubs.targets.
 *
 * An HSTRING points at a header holding the length and a pointer to the UTF-16 characters, which
 * are followed by a terminating zero. The empty string is the null HSTRING.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define E_INVALIDARG ((int32_t)0x80070057)
#define E_OUTOFMEMORY ((int32_t)0x8007000E)

#define OWNED 1u
#define REFERENCE 2u

typedef struct
{
    uint32_t kind;
    uint32_t length;
    const uint16_t *chars;
} header;

/* A fast-pass HSTRING_HEADER as the caller reserves it: 24 bytes on 64-bit Windows. */
typedef struct
{
    void *reserved1;
    int32_t reserved2[4];
} caller_header;

_Static_assert(sizeof(header) <= sizeof(caller_header), "the header must fit the caller's HSTRING_HEADER");

static const uint16_t empty[1] = { 0 };

int32_t WindowsCreateString(const uint16_t *source, uint32_t length, header **string)
{
    if (string == NULL || (source == NULL && length != 0))
        return E_INVALIDARG;
    *string = NULL;
    if (length == 0)
        return S_OK;
    header *h = malloc(sizeof(header) + ((size_t)length + 1) * sizeof(uint16_t));
    if (h == NULL)
        return E_OUTOFMEMORY;
    uint16_t *chars = (uint16_t *)(h + 1);
    memcpy(chars, source, (size_t)length * sizeof(uint16_t));
    chars[length] = 0;
    h->kind = OWNED;
    h->length = length;
    h->chars = chars;
    *string = h;
    return S_OK;
}

/* The characters stay the caller's: they must outlive the string and end in a zero. */
int32_t WindowsCreateStringReference(const uint16_t *source, uint32_t length, caller_header *storage, header **string)
{
    if (string == NULL || storage == NULL || (source == NULL && length != 0))
        return E_INVALIDARG;
    *string = NULL;
    if (length == 0)
        return S_OK;
    if (source[length] != 0)
        return E_INVALIDARG;
    header *h = (header *)storage;
    h->kind = REFERENCE;
    h->length = length;
    h->chars = source;
    *string = h;
    return S_OK;
}

int32_t WindowsDeleteString(header *string)
{
    if (string != NULL && string->kind == OWNED)
        free(string);
    return S_OK;
}

const uint16_t *WindowsGetStringRawBuffer(const header *string, uint32_t *length)
{
    if (length != NULL)
        *length = string == NULL ? 0 : string->length;
    return string == NULL ? empty : string->chars;
}
