/* Replacement for the two Windows INI calls that the scripts import from "kernel32.dll".
   Plain INI: "[section]" and "key=value" lines. src/Assembly-CSharp.csproj compiles it with gcc
   to kernel32.dll.so beside each program that loads the scripts. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *read_all(const char *file)
{
    FILE *f = fopen(file, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    rewind(f);
    char *text = malloc(size + 1);
    text[fread(text, 1, size, f)] = 0;
    fclose(f);
    return text;
}

/* Takes the next line of *p, without its end, and moves *p past it. */
static char *next_line(char **p, size_t *len)
{
    char *line = *p, *end = strchr(line, '\n');
    *len = end ? (size_t)(end - line) : strlen(line);
    *p = end ? end + 1 : line + *len;
    return line;
}

static int trailing_space(const char *s, size_t len)
{
    size_t n = 0;
    while (n < len && isspace((unsigned char)s[len - 1 - n]))
        n++;
    return n;
}

/* 1 for the line "[section]", -1 for another section's header, 0 for any other line. */
static int header(const char *line, size_t len, const char *section)
{
    while (len && isspace((unsigned char)*line))
        line++, len--;
    len -= trailing_space(line, len);
    if (len < 2 || line[0] != '[' || line[len - 1] != ']')
        return 0;
    return len - 2 == strlen(section) && strncasecmp(line + 1, section, len - 2) == 0 ? 1 : -1;
}

/* The start of the value when the line is "key=value", else NULL. */
static const char *value_of(const char *line, size_t len, const char *key)
{
    const char *end = line + len;
    size_t klen = strlen(key);
    while (line < end && isspace((unsigned char)*line))
        line++;
    if ((size_t)(end - line) <= klen || strncasecmp(line, key, klen) != 0)
        return NULL;
    line += klen;
    while (line < end && (*line == ' ' || *line == '\t'))
        line++;
    if (line == end || *line != '=')
        return NULL;
    line++;
    while (line < end && (*line == ' ' || *line == '\t'))
        line++;
    return line;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *file)
{
    char *text = read_all(file), *p = text;
    const char *value = def ? def : "";
    size_t vlen = strlen(value), len;
    int in = 0;
    while (p && *p)
    {
        char *line = next_line(&p, &len);
        int h = header(line, len, section);
        const char *v;
        if (h)
            in = h > 0;
        else if (in && (v = value_of(line, len, key)))
        {
            value = v;
            vlen = line + len - v;
            vlen -= trailing_space(v, vlen);
            break;
        }
    }
    int n = 0;
    if (size > 0)
    {
        n = vlen < (size_t)size ? (int)vlen : size - 1;
        memcpy(buffer, value, n);
        buffer[n] = 0;
    }
    free(text);
    return n;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    char *text = read_all(file), *p = text;
    FILE *f = fopen(file, "w");
    if (!f)
    {
        free(text);
        return 0;
    }
    int in = 0, done = 0;
    size_t len;
    while (p && *p)
    {
        char *line = next_line(&p, &len);
        int h = header(line, len, section);
        if (h && in && !done)
        {
            fprintf(f, "%s=%s\n", key, value); /* a new key goes at the end of its section */
            done = 1;
        }
        if (h)
            in = h > 0;
        else if (in && !done && value_of(line, len, key))
        {
            fprintf(f, "%s=%s\n", key, value);
            done = 1;
            continue;
        }
        fprintf(f, "%.*s\n", (int)len, line);
    }
    if (!done && !in)
        fprintf(f, "[%s]\n", section);
    if (!done)
        fprintf(f, "%s=%s\n", key, value);
    free(text);
    return fclose(f) == 0;
}
