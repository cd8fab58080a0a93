/* STAND-IN: the two Windows calls that the connector and the uninstaller make, for Mono on Linux.
 * Built by build.sh into out/libwinapi.so and mapped by <dllmap> in ObroRo.dll.config and
 * Uninstaller.exe.config. Mono passes strings as UTF-8 here. */
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* kernel32 GetShortPathName: Linux paths have no 8.3 names, so an existing path is its own short
 * name. Returns the length copied, the size needed when the buffer is too small, 0 on failure. */
int GetShortPathName(const char *longPath, char *shortPath, int bufferLength)
{
    size_t length;
    if (longPath == NULL || access(longPath, F_OK) != 0)
        return 0;
    length = strlen(longPath);
    if ((int)length >= bufferLength)
        return (int)length + 1;
    memcpy(shortPath, longPath, length + 1);
    return (int)length;
}

/* shell32 SHGetFolderPath: only CSIDL_COMMON_STARTUP (0x18), the desktop's system-wide autostart
 * folder: the first folder of $XDG_CONFIG_DIRS (else /etc/xdg) followed by /autostart. */
int SHGetFolderPath(void *owner, int folder, void *token, unsigned int flags, char *path)
{
    const char *dirs = getenv("XDG_CONFIG_DIRS");
    size_t length;
    if (folder != 0x18)
        return (int)0x80070057; /* E_INVALIDARG */
    if (dirs == NULL || *dirs == '\0')
        dirs = "/etc/xdg";
    length = strcspn(dirs, ":");
    if (length + sizeof("/autostart") > 260)
        return (int)0x80004005; /* E_FAIL */
    memcpy(path, dirs, length);
    strcpy(path + length, "/autostart");
    return 0;
}
