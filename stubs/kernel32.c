/*
 * Stand-in for Windows' kernel32.dll on Linux, built as libkernel32.so beside OPView.exe.
 * It holds only the two profile-string functions that the INI class calls:
 * GetPrivateProfileString and WritePrivateProfileString. Section and key names match without
 * regard to case, as on Windows; the paths come with backslashes and are turned into slashes.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char **line; size_t count; } ini_file;

static char *unix_path(const char *path)
{
    char *p, *copy = strdup(path);
    for (p = copy; *p; p++)
        if (*p == '\\') *p = '/';
    return copy;
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
    return s;
}

/* Reads the file's lines without their line ends; a missing file gives no lines. */
static void read_file(const char *path, ini_file *ini)
{
    char buf[4096];
    size_t cap = 0;
    FILE *fp = fopen(path, "r");

    ini->line = NULL;
    ini->count = 0;
    if (!fp) return;
    while (fgets(buf, sizeof(buf), fp)) {
        buf[strcspn(buf, "\r\n")] = 0;
        if (ini->count == cap) {
            char **grown = realloc(ini->line, (cap = cap ? cap * 2 : 32) * sizeof(char *));
            if (!grown) break;
            ini->line = grown;
        }
        ini->line[ini->count++] = strdup(buf);
    }
    fclose(fp);
}

static void free_file(ini_file *ini)
{
    size_t i;
    for (i = 0; i < ini->count; i++) free(ini->line[i]);
    free(ini->line);
}

static char first_char(const char *line)
{
    while (isspace((unsigned char)*line)) line++;
    return *line;
}

/* Whether the line is the header of the named section. */
static int is_section(const char *line, const char *section)
{
    char buf[4096], *s, *end;
    snprintf(buf, sizeof(buf), "%s", line);
    s = trim(buf);
    if (*s != '[' || (end = strchr(s, ']')) == NULL) return 0;
    *end = 0;
    return strcasecmp(trim(s + 1), section) == 0;
}

/* Whether the line sets the named key; *value then points at its value within the line. */
static int is_key(const char *line, const char *key, const char **value)
{
    char buf[4096], *eq;
    snprintf(buf, sizeof(buf), "%s", line);
    if ((eq = strchr(buf, '=')) == NULL) return 0;
    *eq = 0;
    if (strcasecmp(trim(buf), key) != 0) return 0;
    *value = strchr(line, '=') + 1;
    return 1;
}

/* Finds the section's header (-1 if none) and the key's line within it (-1 if none). */
static void find(const ini_file *ini, const char *section, const char *key, long *sec, long *item, long *last)
{
    long i;
    const char *value;
    *sec = *item = *last = -1;
    for (i = 0; i < (long)ini->count; i++) {
        if (*sec < 0) {
            if (is_section(ini->line[i], section)) *sec = *last = i;
            continue;
        }
        if (first_char(ini->line[i]) == '[') break;
        if (first_char(ini->line[i]) != 0) *last = i;
        if (*item < 0 && is_key(ini->line[i], key, &value)) *item = i;
    }
}

unsigned int GetPrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpDefault,
                                     char *lpReturnedString, int nSize, const char *lpFileName)
{
    ini_file ini;
    long sec, item, last;
    char *path = unix_path(lpFileName), *found = NULL;
    const char *value = lpDefault ? lpDefault : "";
    size_t len;

    if (nSize <= 0) { free(path); return 0; }
    read_file(path, &ini);
    find(&ini, lpAppName, lpKeyName, &sec, &item, &last);
    if (item >= 0) {
        const char *v;
        is_key(ini.line[item], lpKeyName, &v);
        found = strdup(v);
        value = trim(found);
    }
    len = strlen(value);
    if (len > (size_t)nSize - 1) len = (size_t)nSize - 1;
    memcpy(lpReturnedString, value, len);
    lpReturnedString[len] = 0;

    free(found);
    free_file(&ini);
    free(path);
    return (unsigned int)len;
}

/* Writes the key's value, creating the file, the section or the key; a NULL value removes the key. */
int WritePrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpString,
                              const char *lpFileName)
{
    ini_file ini;
    long sec, item, last, i;
    char *path = unix_path(lpFileName), *newline = NULL;
    FILE *fp;

    read_file(path, &ini);
    find(&ini, lpAppName, lpKeyName, &sec, &item, &last);
    if (lpString) {
        newline = malloc(strlen(lpKeyName) + strlen(lpString) + 2);
        sprintf(newline, "%s=%s", lpKeyName, lpString);
    }

    fp = fopen(path, "w");
    if (!fp) {
        free(newline);
        free_file(&ini);
        free(path);
        return 0;
    }
    for (i = 0; i < (long)ini.count; i++) {
        if (i == item) {
            if (newline) fprintf(fp, "%s\n", newline);
        } else {
            fprintf(fp, "%s\n", ini.line[i]);
        }
        if (i == last && item < 0 && newline) fprintf(fp, "%s\n", newline);
    }
    if (sec < 0 && newline) fprintf(fp, "%s[%s]\n%s\n", ini.count ? "\n" : "", lpAppName, newline);

    fclose(fp);
    free(newline);
    free_file(&ini);
    free(path);
    return 1;
}
