/* Shared by the recovery-engine stand-ins in stubs/: turns a BSTR (UTF-16, its byte length in the
   4 bytes before the pointer) into a UTF-8 string, Windows separators in a path into '/', and
   opens a new output database with the input attached as "src". */
#ifndef STUBS_SHARED_H
#define STUBS_SHARED_H

#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include <sqlite3.h>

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

/* Replaces out with a new database and attaches in to it as "src". */
static int open_with_source(const char *out, const char *in, sqlite3 **db)
{
	char wal[4210];
	sqlite3_stmt *st = NULL;
	unlink(out);
	snprintf(wal, sizeof wal, "%s-wal", out);
	unlink(wal);
	int rc = sqlite3_open(out, db);
	if (rc == SQLITE_OK)
		rc = sqlite3_prepare_v2(*db, "ATTACH ?1 AS src", -1, &st, NULL);
	if (rc == SQLITE_OK) {
		sqlite3_bind_text(st, 1, in, -1, SQLITE_TRANSIENT);
		rc = sqlite3_step(st) == SQLITE_DONE ? SQLITE_OK : SQLITE_ERROR;
		sqlite3_finalize(st);
	}
	return rc;
}

#endif
