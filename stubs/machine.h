/* Stand-in support: reads the machine file named by UNITINFO_MACHINE for the native stand-ins
   (UnitInfoExt.dll, user32.dll). Read anew at every call. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *machine_trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* Copies the value of key in the nth (from 0) section named section into out; returns 1 when the
   section and key are there, else 0 with out empty. */
static int machine_get(const char *section, int nth, const char *key, char *out, size_t size)
{
    const char *path = getenv("UNITINFO_MACHINE");
    FILE *file = path ? fopen(path, "r") : NULL;
    char raw[1024];
    int seen = -1, inside = 0, found = 0;
    out[0] = '\0';
    if (!file)
        return 0;
    while (!found && fgets(raw, sizeof raw, file))
    {
        char *line = machine_trim(raw), *eq;
        size_t len = strlen(line);
        if (line[0] == '[' && len > 1 && line[len - 1] == ']')
        {
            line[len - 1] = '\0';
            inside = strcasecmp(line + 1, section) == 0 && ++seen == nth;
        }
        else if (inside && (eq = strchr(line, '=')) != NULL)
        {
            *eq = '\0';
            if (strcasecmp(machine_trim(line), key) == 0)
            {
                snprintf(out, size, "%s", machine_trim(eq + 1));
                found = 1;
            }
        }
    }
    fclose(file);
    return found;
}
