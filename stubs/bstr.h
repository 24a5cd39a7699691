/* Shared by the stand-ins in stubs/: turns a BSTR (UTF-16, its byte length in the 4 bytes before
   the pointer) into a UTF-8 string, and Windows separators in a path into '/'. */
#ifndef STUBS_BSTR_H
#define STUBS_BSTR_H

#include <stdint.h>
#include <string.h>

static void path_separators(char *path)
{
	for (; *path; path++) {
		if (*path == '\\')
			*path = '/';
	}
}

static void bstr_to_utf8(const uint16_t *bstr, char *out, size_t size)
{
	size_t n = 0;
	if (bstr != NULL) {
		uint32_t count;
		memcpy(&count, (const char *)bstr - 4, 4);
		count /= 2;
		for (uint32_t i = 0; i < count && n + 4 < size; i++) {
			uint32_t c = bstr[i];
			if (c >= 0xD800 && c < 0xDC00 && i + 1 < count)
				c = 0x10000 + ((c - 0xD800) << 10) + (bstr[++i] - 0xDC00);
			if (c < 0x80) {
				out[n++] = (char)c;
			} else if (c < 0x800) {
				out[n++] = (char)(0xC0 | (c >> 6));
				out[n++] = (char)(0x80 | (c & 0x3F));
			} else if (c < 0x10000) {
				out[n++] = (char)(0xE0 | (c >> 12));
				out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
				out[n++] = (char)(0x80 | (c & 0x3F));
			} else {
				out[n++] = (char)(0xF0 | (c >> 18));
				out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
				out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
				out[n++] = (char)(0x80 | (c & 0x3F));
			}
		}
	}
	out[n] = '\0';
	path_separators(out);
}

#endif
