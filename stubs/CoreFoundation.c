/* Stand-in for Apple's CoreFoundation library: only the CFString calls the managed side makes.
   A string object is its length followed by a copy of its UTF-16 characters. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
	long length;
	uint16_t chars[];
} CFString;

typedef struct {
	long location;
	long length;
} CFRange;

void *CFStringCreateWithCharacters(void *allocator, const uint16_t *chars, long length)
{
	CFString *s = malloc(sizeof(CFString) + length * sizeof(uint16_t));
	if (s != NULL) {
		s->length = length;
		memcpy(s->chars, chars, length * sizeof(uint16_t));
	}
	return s;
}

long CFStringGetLength(const CFString *s)
{
	return s->length;
}

void CFStringGetCharacters(const CFString *s, CFRange range, uint16_t *buffer)
{
	memcpy(buffer, s->chars + range.location, range.length * sizeof(uint16_t));
}

void CFRelease(CFString *s)
{
	free(s);
}
