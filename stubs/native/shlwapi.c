/* Stand-in for the Windows shlwapi.dll: StrCmpLogicalW only, built as libshlwapi.so.
 * Natural compare of two NUL-terminated UTF-16 strings: runs of digits compare by numeric
 * value, every letter without case (folded in the C.UTF-8 locale), other characters by code
 * unit, and a null string sorts before any other. */
#include <stdint.h>
#include <stddef.h>
#include <locale.h>
#include <wctype.h>

static int is_digit(uint16_t c) { return c >= '0' && c <= '9'; }

static uint16_t fold(uint16_t c)
{
    static locale_t utf8;
    if (!utf8)
        utf8 = newlocale(LC_CTYPE_MASK, "C.UTF-8", (locale_t)0);
    return (uint16_t)towlower_l(c, utf8);
}

int StrCmpLogicalW(const uint16_t *x, const uint16_t *y)
{
    if (x == NULL || y == NULL)
        return (x == y) ? 0 : (x == NULL ? -1 : 1);
    while (*x && *y) {
        if (is_digit(*x) && is_digit(*y)) {
            const uint16_t *xs, *ys;
            size_t xn = 0, yn = 0;
            while (*x == '0') x++;
            while (*y == '0') y++;
            for (xs = x; is_digit(*x); x++) xn++;
            for (ys = y; is_digit(*y); y++) yn++;
            if (xn != yn)
                return xn < yn ? -1 : 1;
            for (; xs < x; xs++, ys++)
                if (*xs != *ys)
                    return *xs < *ys ? -1 : 1;
            continue;
        }
        if (fold(*x) != fold(*y))
            return fold(*x) < fold(*y) ? -1 : 1;
        x++;
        y++;
    }
    return *x ? 1 : (*y ? -1 : 0);
}
