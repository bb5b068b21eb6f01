/*
 * Stand-in for msvcrt.dll on Linux: the C runtime entries LL2 imports, built as libmsvcrt.so
 * beside LL2.exe, which LL2.exe.config maps msvcrt.dll to under Mono. The _s functions check
 * their buffer sizes and return an errno code as the Windows ones do; wcslen counts 16-bit units,
 * since Windows' wchar_t is 16 bits; time and ctime work on a 32-bit time value. free, exit and
 * the stdio calls (fopen, fgets, fputs, fclose) are the ones of libc, which this library links.
 */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <ctype.h>

size_t strlen(const char *s)
{
	const char *p = s;
	while (*p)
		p++;
	return (size_t)(p - s);
}

int strcpy_s(char *dest, size_t size, const char *src)
{
	size_t n;
	if (dest == NULL || size == 0)
		return EINVAL;
	if (src == NULL) {
		dest[0] = 0;
		return EINVAL;
	}
	n = strlen(src);
	if (n >= size) {
		dest[0] = 0;
		return ERANGE;
	}
	memcpy(dest, src, n + 1);
	return 0;
}

int strcat_s(char *dest, size_t size, const char *src)
{
	size_t d, n;
	if (dest == NULL || size == 0)
		return EINVAL;
	if (src == NULL) {
		dest[0] = 0;
		return EINVAL;
	}
	for (d = 0; d < size && dest[d]; d++)
		;
	if (d == size) {
		dest[0] = 0;
		return EINVAL;
	}
	n = strlen(src);
	if (d + n >= size) {
		dest[0] = 0;
		return ERANGE;
	}
	memcpy(dest + d, src, n + 1);
	return 0;
}

int _strupr_s(char *s, size_t size)
{
	size_t i;
	if (s == NULL)
		return EINVAL;
	for (i = 0; i < size && s[i]; i++)
		s[i] = (char)toupper((unsigned char)s[i]);
	if (i == size)
		return EINVAL;
	return 0;
}

char *_strdup(const char *s)
{
	size_t n;
	char *p;
	if (s == NULL)
		return NULL;
	n = strlen(s) + 1;
	p = malloc(n);
	if (p != NULL)
		memcpy(p, s, n);
	return p;
}

int memcpy_s(void *dest, size_t size, const void *src, size_t count)
{
	if (count == 0)
		return 0;
	if (dest == NULL)
		return EINVAL;
	if (src == NULL || size < count) {
		memset(dest, 0, size);
		return src == NULL ? EINVAL : ERANGE;
	}
	memcpy(dest, src, count);
	return 0;
}

size_t wcslen(const uint16_t *s)
{
	const uint16_t *p = s;
	while (*p)
		p++;
	return (size_t)(p - s);
}

int32_t _time32(int32_t *t)
{
	int32_t now = (int32_t)time(NULL);
	if (t != NULL)
		*t = now;
	return now;
}

int _ctime32_s(char *buf, size_t size, const int32_t *t)
{
	time_t tt;
	struct tm tmv;
	if (buf == NULL || size == 0)
		return EINVAL;
	buf[0] = 0;
	if (t == NULL || *t < 0)
		return EINVAL;
	if (size < 26)
		return ERANGE;
	tt = (time_t)*t;
	if (localtime_r(&tt, &tmv) == NULL || asctime_r(&tmv, buf) == NULL)
		return EINVAL;
	return 0;
}

char *strchr(const char *s, int c)
{
	for (;; s++) {
		if (*s == (char)c)
			return (char *)s;
		if (*s == 0)
			return NULL;
	}
}

char *strstr(const char *s, const char *sub)
{
	size_t n = strlen(sub);
	for (; *s; s++)
		if (strncmp(s, sub, n) == 0)
			return (char *)s;
	return n == 0 ? (char *)s : NULL;
}
