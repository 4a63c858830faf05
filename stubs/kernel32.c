/*
 * Stand-in for the Windows host's kernel32 LoadLibrary, which MainForm calls for each component's
 * native library. The program's .exe.config maps it here. A bare file name is looked up in the
 * working directory, where the program runs from, as Windows looks in the program's folder.
 */
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include "nstub.h"

NAPI void *LoadLibrary(const char *fileName)
{
	char path[4096];
	if (!fileName) return NULL;
	snprintf(path, sizeof path, strchr(fileName, '/') ? "%s" : "./%s", fileName);
	return dlopen(path, RTLD_NOW | RTLD_LOCAL);
}
