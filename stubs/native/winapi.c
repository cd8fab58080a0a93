/* STAND-IN: the two Windows calls that the connector and the uninstaller make, for Mono on Linux.
 * Built by build.sh into out/libwinapi.so and mapped by <dllmap> in ObroRo.dll.config and
 * Uninstaller.exe.config. Mono passes strings as UTF-8 here. */
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* kernel32 GetShortPathName: Linux paths have no 8.3 names, so an existing path is its own short
 * name, written with the separator of this system: under MONO_IOMAP a path with backslashes names
 * the folders of its '/' form, and that form survives being passed on a command line. Returns the
 * length copied, the size needed when the buffer is too small, 0 on failure. */
int GetShortPathName(const char *longPath, char *shortPath, int bufferLength)
{
    char *unixPath;
    size_t length, i;
    if (longPath == NULL)
        return 0;
    length = strlen(longPath);
    unixPath = strdup(longPath);
    if (unixPath == NULL)
        return 0;
    for (i = 0; i < length; i++)
        if (unixPath[i] == '\\')
            unixPath[i] = '/';
    if (access(unixPath, F_OK) != 0)
    {
        free(unixPath);
        if (access(longPath, F_OK) != 0)
            return 0;
        unixPath = strdup(longPath);
        if (unixPath == NULL)
            return 0;
    }
    if ((int)length >= bufferLength)
    {
        free(unixPath);
        return (int)length + 1;
    }
    memcpy(shortPath, unixPath, length + 1);
    free(unixPath);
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
