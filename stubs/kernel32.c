/* Stand-in for kernel32's QueryDosDevice off Windows: DOS device names are symbolic links in the folder named by
   the environment variable DOSDEVICES, as Wine keeps them. Built into libkernel32.so by Stubs.csproj. */
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

unsigned int QueryDosDevice(const char *deviceName, char *targetPath, int maxLength)
{
    const char *folder = getenv("DOSDEVICES");
    char link[PATH_MAX];
    char target[PATH_MAX];
    ssize_t length;

    if (folder == NULL)
        return 0;

    snprintf(link, sizeof link, "%s/%s", folder, deviceName);
    length = readlink(link, target, sizeof target);

    if (length < 0 || length + 2 > maxLength)
        return 0;

    memcpy(targetPath, target, length);
    targetPath[length] = '\0';
    targetPath[length + 1] = '\0';
    return (unsigned int)length + 2;
}
