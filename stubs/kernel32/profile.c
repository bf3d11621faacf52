/* Stand-in for kernel32's GetPrivateProfileString and WritePrivateProfileString, which this
   machine lacks: mono looks a missing kernel32 export up in libkernel32.so beside the program. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n;
    char *s;
    if (!f)
        return calloc(1, 1);
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    s = calloc(n + 1, 1);
    n = (long)fread(s, 1, n, f);
    fclose(f);
    return s;
}

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

/* Trims a line in place: returns its start and cuts it at the end. */
static char *trim(char *s, char *end)
{
    while (s < end && isspace((unsigned char)*s))
        s++;
    while (end > s && isspace((unsigned char)end[-1]))
        end--;
    *end = 0;
    return s;
}

/* Finds section/key in text: sets *sec_end (where the section's last line ends, or NULL) and
   returns the start of the key's line (or NULL) with *line_end its end. */
static char *find(char *text, const char *section, const char *key, char **sec_end, char **line_end)
{
    char *p = text, *found = NULL;
    int in = 0;
    *sec_end = NULL;
    while (*p) {
        char *e = strchr(p, '\n'), *next = e ? e + 1 : p + strlen(p);
        size_t n = (size_t)(next - p);
        char *copy = strndup(p, n), *t = trim(copy, copy + n);
        if (*t == '[') {
            char *close = strchr(t, ']');
            if (close)
                *close = 0;
            in = strcasecmp(trim(t + 1, t + strlen(t)), section) == 0;
        } else if (in && !found) {
            char *eq = strchr(t, '=');
            if (eq) {
                *eq = 0;
                if (strcasecmp(trim(t, eq), key) == 0) {
                    found = p;
                    *line_end = next;
                }
            }
        }
        if (in)
            *sec_end = next;
        free(copy);
        p = next;
    }
    return found;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char *file = unix_path(path), *text = read_file(file), *sec_end, *line_end, *line;
    const char *value = def ? def : "";
    char *copy = NULL;
    if (section && key && (line = find(text, section, key, &sec_end, &line_end))) {
        copy = strndup(line, (size_t)(line_end - line));
        value = trim(strchr(copy, '=') + 1, copy + strlen(copy));
    }
    if (size > 0) {
        strncpy(ret, value, (size_t)size - 1);
        ret[size - 1] = 0;
    }
    free(copy);
    free(text);
    free(file);
    return size > 0 ? (int)strlen(ret) : 0;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *file = unix_path(path), *text = read_file(file), *sec_end, *line_end, *line;
    FILE *f;
    if (!section || !key) {
        free(text);
        free(file);
        return 0;
    }
    line = find(text, section, key, &sec_end, &line_end);
    f = fopen(file, "wb");
    if (!f) {
        free(text);
        free(file);
        return 0;
    }
    if (line) {
        fwrite(text, 1, (size_t)(line - text), f);
        if (value)
            fprintf(f, "%s=%s\n", key, value);
        fputs(line_end, f);
    } else if (sec_end) {
        fwrite(text, 1, (size_t)(sec_end - text), f);
        if (sec_end > text && sec_end[-1] != '\n')
            fputs("\n", f);
        if (value)
            fprintf(f, "%s=%s\n", key, value);
        fputs(sec_end, f);
    } else {
        fputs(text, f);
        if (*text && text[strlen(text) - 1] != '\n')
            fputs("\n", f);
        fprintf(f, "[%s]\n", section);
        if (value)
            fprintf(f, "%s=%s\n", key, value);
    }
    fclose(f);
    free(text);
    free(file);
    return 1;
}
