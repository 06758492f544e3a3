/* Stand-in for user32.dll where Windows is missing: EnumDisplayDevicesW and EnumDisplaySettingsW
   answer from the [Display] sections of the machine file, one per monitor, grouped into adapters
   by their Adapter value. Layouts are DISPLAY_DEVICEW and DEVMODEW (NativeAPI.cs). */
#include <stdint.h>
#include "../machine.h"

typedef struct
{
    uint32_t cb;
    uint16_t DeviceName[32];
    uint16_t DeviceString[128];
    uint32_t StateFlags;
    uint16_t DeviceID[128];
    uint16_t DeviceKey[128];
} DISPLAY_DEVICEW;

typedef struct
{
    uint16_t dmDeviceName[32];
    uint16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    uint32_t dmFields;
    uint8_t dmUnionAndPrinterFields[26];
    uint16_t dmFormName[32];
    uint16_t dmLogPixels;
    uint32_t dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
    uint32_t dmRest[8];
} DEVMODEW;

static void to_wide(uint16_t *out, const char *in, size_t size)
{
    size_t i;
    for (i = 0; i + 1 < size && in[i]; i++)
        out[i] = (unsigned char)in[i];
    out[i] = 0;
}

static void to_narrow(char *out, const uint16_t *in, size_t size)
{
    size_t i;
    for (i = 0; i + 1 < size && in[i]; i++)
        out[i] = (char)in[i];
    out[i] = '\0';
}

/* Index of the first [Display] section of the nth distinct adapter (nth < 0: of the adapter named
   name), or -1. */
static int find_adapter(int nth, const char *name)
{
    char adapter[64], earlier[64];
    int i, j, distinct = 0;
    for (i = 0; machine_get("Display", i, "Adapter", adapter, sizeof adapter); i++)
    {
        for (j = 0; j < i; j++)
            if (machine_get("Display", j, "Adapter", earlier, sizeof earlier) && strcmp(earlier, adapter) == 0)
                break;
        if (j < i)
            continue;
        if (nth < 0 ? strcmp(adapter, name) == 0 : distinct++ == nth)
            return i;
    }
    return -1;
}

int EnumDisplayDevicesW(const uint16_t *device, uint32_t index, DISPLAY_DEVICEW *out, uint32_t flags)
{
    char name[64], adapter[64], value[256];
    int i, monitors = 0;
    (void)flags;
    if (!device)
    {
        if ((i = find_adapter((int)index, NULL)) < 0)
            return 0;
        machine_get("Display", i, "Adapter", value, sizeof value);
        to_wide(out->DeviceName, value, 32);
        machine_get("Display", i, "AdapterString", value, sizeof value);
        to_wide(out->DeviceString, value, 128);
        out->StateFlags = 0x1; /* DISPLAY_DEVICE_ATTACHED_TO_DESKTOP */
        out->DeviceID[0] = 0;
        return 1;
    }
    to_narrow(name, device, sizeof name);
    for (i = 0; machine_get("Display", i, "Adapter", adapter, sizeof adapter); i++)
    {
        if (strcmp(adapter, name) != 0 || monitors++ != (int)index)
            continue;
        snprintf(value, sizeof value, "%s\\Monitor%u", name, index);
        to_wide(out->DeviceName, value, 32);
        machine_get("Display", i, "Monitor", value, sizeof value);
        to_wide(out->DeviceString, value, 128);
        machine_get("Display", i, "DeviceID", value, sizeof value);
        to_wide(out->DeviceID, value, 128);
        machine_get("Display", i, "Removable", value, sizeof value);
        /* DISPLAY_DEVICE_ACTIVE | DISPLAY_DEVICE_ATTACHED, plus DISPLAY_DEVICE_REMOVABLE */
        out->StateFlags = 0x3 | (strcasecmp(value, "True") == 0 ? 0x20 : 0);
        return 1;
    }
    return 0;
}

int EnumDisplaySettingsW(const uint16_t *device, int32_t mode, DEVMODEW *out)
{
    char name[64], value[32];
    int i;
    (void)mode;
    to_narrow(name, device, sizeof name);
    if ((i = find_adapter(-1, name)) < 0)
        return 0;
    machine_get("Display", i, "Width", value, sizeof value);
    out->dmPelsWidth = (uint32_t)atoi(value);
    machine_get("Display", i, "Height", value, sizeof value);
    out->dmPelsHeight = (uint32_t)atoi(value);
    machine_get("Display", i, "Frequency", value, sizeof value);
    out->dmDisplayFrequency = (uint32_t)atoi(value);
    return 1;
}
