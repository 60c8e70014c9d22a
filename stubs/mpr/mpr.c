/*
 * Stand-in for mpr.dll, the Windows networking library. Only WNetGetUniversalName, which 007
 * ExternalSCLMappingForm (GetUNCPath) calls to turn the chosen keyword file's path into a UNC
 * name. This machine has no mapped network drives, so every path gets the answer Windows gives
 * for a path that is not on a network drive (ERROR_NOT_CONNECTED); the caller then keeps the
 * local path. Built by stubs/mpr/mpr.targets into libmpr.so and mapped from "mpr.dll" / "mpr"
 * by the dllmap in stubs/mpr/app.config.
 */
#define ERROR_NOT_CONNECTED 2250

int WNetGetUniversalName(const void *local_path, int info_level, void *buffer, int *buffer_size)
{
    (void)local_path;
    (void)info_level;
    (void)buffer;
    (void)buffer_size;
    return ERROR_NOT_CONNECTED;
}
