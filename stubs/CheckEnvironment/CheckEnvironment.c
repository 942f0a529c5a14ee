/*
 * Stand-in for the native library CheckEnvironment.dll that ITADBConfig calls through DllImport
 * (publicFun.SetDirAccess, publicFun.SaveResult). Strings arrive as UTF-16 (LPWStr).
 *
 * SetDirAccess(path, user): grants read/write access on the folder and everything in it.
 *   The Windows account named by `user` does not exist here, so the access is granted with
 *   chmod to owner, group and others (read and write; execute/search kept for folders).
 *   Returns 0 on success, else an errno value (> 0 counts as failure for the caller).
 * SaveResult(value): the installer program's return channel. The value is written, replacing
 *   what was there, to the file named by $ITA_SETUP_RESULT, or ./ITADBConfig.result when
 *   unset. Returns 1 when written, 0 otherwise.
 */
#define _XOPEN_SOURCE 700
#include <errno.h>
#include <ftw.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

/* UTF-16 to UTF-8 (malloc'd); backslashes become slashes when `path` is set. */
static char *to_utf8(const uint16_t *s, int path)
{
    size_t n = 0, o = 0;
    char *out;
    if (s == NULL)
        return calloc(1, 1);
    while (s[n])
        n++;
    out = malloc(n * 3 + 1);
    if (out == NULL)
        return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        }
        if (path && c == '\\')
            c = '/';
        if (c < 0x80) {
            out[o++] = (char)c;
        } else if (c < 0x800) {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[o++] = (char)(0xF0 | (c >> 18));
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = '\0';
    return out;
}

static int grant(const char *file, const struct stat *st, int type, struct FTW *ftw)
{
    mode_t mode = st->st_mode | S_IRUSR | S_IWUSR | S_IRGRP | S_IWGRP | S_IROTH | S_IWOTH;
    (void)ftw;
    if (type == FTW_NS || type == FTW_DNR)
        return EACCES;
    if (type == FTW_D || type == FTW_DP)
        mode |= S_IXUSR | S_IXGRP | S_IXOTH;
    if (type == FTW_SL)
        return 0;
    return chmod(file, mode & 07777) == 0 ? 0 : errno;
}

int SetDirAccess(const uint16_t *path, const uint16_t *user)
{
    struct stat st;
    int rc;
    char *p = to_utf8(path, 1);
    (void)user;
    if (p == NULL)
        return ENOMEM;
    if (stat(p, &st) != 0)
        rc = errno;
    else if (!S_ISDIR(st.st_mode))
        rc = ENOTDIR;
    else
        rc = nftw(p, grant, 32, FTW_PHYS);
    if (rc < 0)
        rc = errno ? errno : EIO;
    free(p);
    return rc;
}

int64_t SaveResult(const uint16_t *value)
{
    const char *name = getenv("ITA_SETUP_RESULT");
    char *v = to_utf8(value, 0);
    FILE *f;
    int ok;
    if (v == NULL)
        return 0;
    f = fopen(name && *name ? name : "ITADBConfig.result", "w");
    ok = f != NULL && fputs(v, f) >= 0;
    if (f != NULL && fclose(f) != 0)
        ok = 0;
    free(v);
    return ok ? 1 : 0;
}
