/* Stand-in for the Windows kernel32.dll: MoveFileExW only, built as libkernel32.so.
 * With no new name and MOVEFILE_DELAY_UNTIL_REBOOT it records the path as pending deletion at
 * reboot: one line appended to the list file named by KERNEL32_PENDING_DELETES (default
 * $TMPDIR/kernel32-pending-deletes.txt). Returns TRUE when the path exists, else FALSE. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

#define MOVEFILE_DELAY_UNTIL_REBOOT 4u

static void to_utf8(const uint16_t *s, char *out, size_t size)
{
    size_t n = 0;
    for (; *s && n + 4 < size; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = (char)(0xC0 | c >> 6); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { out[n++] = (char)(0xE0 | c >> 12); out[n++] = (char)(0x80 | (c >> 6 & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else { out[n++] = (char)(0xF0 | c >> 18); out[n++] = (char)(0x80 | (c >> 12 & 0x3F)); out[n++] = (char)(0x80 | (c >> 6 & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[n] = 0;
}

int MoveFileExW(const uint16_t *existing, const uint16_t *newName, uint32_t flags)
{
    char path[4096], list[4096];
    struct stat st;
    const char *file = getenv("KERNEL32_PENDING_DELETES");
    FILE *f;

    if (existing == NULL || newName != NULL || !(flags & MOVEFILE_DELAY_UNTIL_REBOOT))
        return 0;
    to_utf8(existing, path, sizeof path);
    if (stat(path, &st) != 0)
        return 0;
    if (file == NULL || *file == 0) {
        const char *tmp = getenv("TMPDIR");
        snprintf(list, sizeof list, "%s/kernel32-pending-deletes.txt", tmp && *tmp ? tmp : "/tmp");
        file = list;
    }
    if ((f = fopen(file, "a")) == NULL)
        return 0;
    fprintf(f, "%s\n", path);
    fclose(f);
    return 1;
}
