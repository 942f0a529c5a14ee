/*
 * Stand-in for msvcrt.dll's _controlfp, which every ITADBConfig form calls first in
 * InitializeComponent (as _controlfp(_MCW_EM, _EM_INVALID)). Mono maps msvcrt.dll to libc,
 * which has no such function.
 *
 * _controlfp(new, mask) reports the floating-point control word in the msvcrt layout
 * (exception masks, rounding mode, precision). Of the bits named by mask it applies only the
 * harmless part: masking an exception (turning its trap off). Unmasking, rounding and precision
 * changes are left alone, since a trap or another rounding mode would break the runtime.
 */
#define _GNU_SOURCE
#include <fenv.h>

#define EM_INEXACT   0x00000001u
#define EM_UNDERFLOW 0x00000002u
#define EM_OVERFLOW  0x00000004u
#define EM_ZERODIVIDE 0x00000008u
#define EM_INVALID   0x00000010u
#define EM_DENORMAL  0x00080000u
#define RC_DOWN      0x00000100u
#define RC_UP        0x00000200u
#define RC_CHOP      0x00000300u
#define PC_53        0x00010000u

static const struct { unsigned int em; int fe; } map[] = {
    { EM_INEXACT, FE_INEXACT }, { EM_UNDERFLOW, FE_UNDERFLOW }, { EM_OVERFLOW, FE_OVERFLOW },
    { EM_ZERODIVIDE, FE_DIVBYZERO }, { EM_INVALID, FE_INVALID },
};

static unsigned int current(void)
{
    int traps = fegetexcept();
    unsigned int word = EM_DENORMAL | PC_53;
    for (unsigned int i = 0; i < sizeof map / sizeof map[0]; i++)
        if (!(traps & map[i].fe))
            word |= map[i].em;
    switch (fegetround()) {
    case FE_DOWNWARD: word |= RC_DOWN; break;
    case FE_UPWARD: word |= RC_UP; break;
    case FE_TOWARDZERO: word |= RC_CHOP; break;
    default: break;
    }
    return word;
}

unsigned int _controlfp(unsigned int value, unsigned int mask)
{
    for (unsigned int i = 0; i < sizeof map / sizeof map[0]; i++)
        if ((mask & map[i].em) && (value & map[i].em))
            fedisableexcept(map[i].fe);
    return current();
}
