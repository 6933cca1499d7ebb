/*
 * Stand-in for the Windows kernel32.dll profile call that SysUpdater makes, so that it runs
 * under Mono on Linux. Built with gcc into libkernel32.so; SysUpdater's App.config maps
 * kernel32.dll to it. It reads an INI file as Windows does: section and key are matched
 * without case, the default is given when either is missing, and '\' in the path is read as '/'.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

static long copy_out(const char *value, char *ret, int size)
{
    size_t n = strlen(value);
    if (size <= 0)
        return 0;
    if (n > (size_t)size - 1)
        n = (size_t)size - 1;
    memcpy(ret, value, n);
    ret[n] = '\0';
    return (long)n;
}

long GetPrivateProfileString(const char *section, const char *key, const char *def,
                             char *ret, int size, const char *path)
{
    char file[4096], line[4096];
    char *p, *eq;
    int in_section = 0;
    FILE *f;

    snprintf(file, sizeof file, "%s", path ? path : "");
    for (p = file; *p; p++)
        if (*p == '\\')
            *p = '/';
    f = fopen(file, "r");
    if (f && section && key) {
        while (fgets(line, sizeof line, f)) {
            p = trim(line);
            if (*p == '[') {
                eq = strchr(p, ']');
                if (eq)
                    *eq = '\0';
                in_section = strcasecmp(trim(p + 1), section) == 0;
            } else if (in_section && *p != ';' && (eq = strchr(p, '=')) != NULL) {
                *eq = '\0';
                if (strcasecmp(trim(p), key) == 0) {
                    fclose(f);
                    return copy_out(trim(eq + 1), ret, size);
                }
            }
        }
    }
    if (f)
        fclose(f);
    return copy_out(def ? def : "", ret, size);
}
