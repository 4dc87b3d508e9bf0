/*
 * Stand-in for the native face library that ICAO.NET binds to (src/Module1.cs), which can't be
 * had here. It keeps the native API of ../shared/design.md with plain logic of its own, and holds
 * no licence: GrIFSetLicenseFolder always refuses.
 * Built by stubs/IcaoFace.targets into libIcaoFace.so beside the tests and the example.
 */
#include <dirent.h>
#include <stddef.h>

#define OK 0
#define INVALID -2
#define FAIL -3
#define NULLARG -4
#define NO_LICENSE -100
#define READ_LICENSE -101

int GrIFSetLicenseFolder(const char *folder)
{
	DIR *dir;
	if (folder == NULL) return NULLARG;
	dir = opendir(folder);
	if (dir == NULL) return READ_LICENSE;
	closedir(dir);
	return NO_LICENSE;
}
