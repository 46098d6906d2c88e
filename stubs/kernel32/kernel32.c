/* Stand-in for Windows' kernel32, so that UpdateDRALAVIA runs under Mono on Linux.
 * It holds the three functions the code imports: GetVolumeInformation (Key),
 * GetPrivateProfileString and WritePrivateProfileString (iniFileManagement).
 * Built into libkernel32.so; loaded with LD_PRELOAD ("kernel32.dll" is mapped to
 * __Internal by Mono) and found through LD_LIBRARY_PATH ("kernel32"). */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/statvfs.h>

/* The drive named has no meaning here: the serial is that of the working directory's filesystem. */
long GetVolumeInformation(const char *root, char *volumeName, unsigned int volumeNameSize,
                          unsigned int *serial, unsigned int *maxComponentLength, unsigned int *flags,
                          char *fileSystemName, unsigned int fileSystemNameSize)
{
    struct statvfs st;
    if (statvfs(".", &st) != 0)
        return 0;
    *serial = (unsigned int)st.f_fsid;
    *maxComponentLength = (unsigned int)st.f_namemax;
    *flags = 0;
    if (volumeNameSize > 0)
        volumeName[0] = '\0';
    if (fileSystemNameSize > 0)
        fileSystemName[0] = '\0';
    return 1;
}

/* Windows paths: backslashes become slashes. */
static void unixPath(char *out, size_t size, const char *path)
{
    snprintf(out, size, "%s", path);
    for (; *out; out++)
        if (*out == '\\')
            *out = '/';
}

static char *readAll(const char *file, long *len)
{
    char path[4096];
    char *buf;
    FILE *f;
    unixPath(path, sizeof path, file);
    *len = 0;
    if (!(f = fopen(path, "rb")))
        return NULL;
    fseek(f, 0, SEEK_END);
    *len = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(*len + 1);
    *len = (long)fread(buf, 1, *len, f);
    fclose(f);
    return buf;
}

struct Entry
{
    int sectionFound, keyFound;
    long lineStart, lineEnd;  /* the key's whole line, with its line break */
    long valueStart, valueEnd; /* its value, trimmed */
    long endOfSection;         /* after the section's last non-blank line */
};

static int sameName(const char *text, long n, const char *name)
{
    return (long)strlen(name) == n && strncasecmp(text, name, n) == 0;
}

/* Finds key in the first section of that name; names are compared without case, as Windows does. */
static struct Entry findEntry(const char *buf, long len, const char *section, const char *key)
{
    struct Entry e = {0};
    long pos = 0;
    int inSection = 0;
    while (pos < len)
    {
        long start = pos, end = pos, s, t;
        const char *sep;
        while (end < len && buf[end] != '\n')
            end++;
        pos = end < len ? end + 1 : end;
        for (s = start, t = end; s < t && isspace((unsigned char)buf[s]); s++)
            ;
        while (t > s && isspace((unsigned char)buf[t - 1]))
            t--;
        if (s < t && buf[s] == '[')
        {
            if (e.sectionFound)
                break;
            sep = memchr(buf + s, ']', t - s);
            inSection = sep && sameName(buf + s + 1, sep - buf - s - 1, section);
            if (inSection)
                e.sectionFound = 1, e.endOfSection = pos;
            continue;
        }
        if (!inSection || s == t)
            continue;
        e.endOfSection = pos;
        if (!(sep = memchr(buf + s, '=', t - s)))
            continue;
        long keyEnd = sep - buf;
        while (keyEnd > s && isspace((unsigned char)buf[keyEnd - 1]))
            keyEnd--;
        if (sameName(buf + s, keyEnd - s, key))
        {
            e.keyFound = 1;
            e.lineStart = start;
            e.lineEnd = pos;
            for (e.valueStart = sep - buf + 1; e.valueStart < t && isspace((unsigned char)buf[e.valueStart]); e.valueStart++)
                ;
            e.valueEnd = t;
            break;
        }
    }
    return e;
}

/* Copies the key's value, else the default, cut to size-1 characters; returns the count copied. */
unsigned int GetPrivateProfileString(const char *section, const char *key, const char *def,
                                     char *returned, unsigned int size, const char *file)
{
    long len, n;
    char *buf = readAll(file, &len);
    const char *value = def ? def : "";
    struct Entry e = {0};
    if (buf)
        e = findEntry(buf, len, section, key);
    if (e.keyFound)
        value = buf + e.valueStart, n = e.valueEnd - e.valueStart;
    else
        n = (long)strlen(value);
    if (size == 0)
        n = 0;
    else
    {
        if (n > (long)size - 1)
            n = size - 1;
        memcpy(returned, value, n);
        returned[n] = '\0';
    }
    free(buf);
    return (unsigned int)n;
}

/* Sets key=value: replaces the key's line, else adds it at the end of its section, else adds
 * the section at the end of the file, which is created if need be. */
long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    char path[4096];
    long len, at;
    char *buf = readAll(file, &len);
    struct Entry e = {0};
    FILE *f;
    if (buf)
        e = findEntry(buf, len, section, key);
    unixPath(path, sizeof path, file);
    if (!(f = fopen(path, "wb")))
    {
        free(buf);
        return 0;
    }
    at = e.keyFound ? e.lineStart : e.sectionFound ? e.endOfSection : len;
    fwrite(buf, 1, at, f);
    if (at > 0 && buf[at - 1] != '\n')
        fputs("\r\n", f);
    if (!e.sectionFound)
        fprintf(f, "[%s]\r\n", section);
    fprintf(f, "%s=%s\r\n", key, value);
    if (e.keyFound)
        at = e.lineEnd;
    fwrite(buf + at, 1, len - at, f);
    fclose(f);
    free(buf);
    return 1;
}
