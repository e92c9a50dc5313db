/*
 * Stand-in for Kernel32's GetVolumeInformation, which does not exist under Mono; App.config maps
 * the DllImport here. It answers success and a serial number of this machine's root file system.
 */
#include <stdint.h>
#include <sys/statvfs.h>

int GetVolumeInformation(const char *vol, char *name, int nameSize, uint32_t *serialNum,
                         uint32_t *maxNameLen, uint32_t *flags, char *fileSysName, int fileSysNameSize)
{
    struct statvfs fs;
    (void)vol;
    if (statvfs("/", &fs) != 0)
        return 0;
    if (name && nameSize > 0)
        name[0] = 0;
    if (fileSysName && fileSysNameSize > 0)
        fileSysName[0] = 0;
    *serialNum = (uint32_t)fs.f_fsid;
    *maxNameLen = (uint32_t)fs.f_namemax;
    *flags = 0;
    return 1;
}
