/*
 * Stand-in for the raw input functions of Windows' user32.dll, built off Windows into user32.dll.so.
 * The devices are the input devices that Linux lists in /proc/bus/input/devices, or in the file of that
 * form that RAW_INPUT_DEVICES names, read anew on each call. A device whose handlers include kbd is a
 * keyboard, mouse* a mouse, any other HID. A USB device (Bus=0003) is named \\?\HID#VID_vvvv&PID_pppp#n,
 * others \\?\ACPI#VID_vvvv&PID_pppp#n. A device's handle is its place in the list, counted from 1.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define RIM_TYPEMOUSE 0
#define RIM_TYPEKEYBOARD 1
#define RIM_TYPEHID 2
#define RIDI_DEVICENAME 0x20000007
#define MAX_DEVICES 256
#define FAILED ((unsigned int)-1)

typedef struct
{
    void *hDevice;
    unsigned int dwType;
} RAWINPUTDEVICELIST;

typedef struct
{
    unsigned int type;
    char name[64];
} Device;

/* Reads the device list; returns the number of devices */
static int read_devices(Device *devices)
{
    const char *path = getenv("RAW_INPUT_DEVICES");
    FILE *file = fopen(path ? path : "/proc/bus/input/devices", "r");
    char line[1024];
    unsigned int bus = 0, vendor = 0, product = 0;
    int count = 0;

    if(!file)
        return 0;
    while(count < MAX_DEVICES && fgets(line, sizeof line, file))
    {
        if(sscanf(line, "I: Bus=%x Vendor=%x Product=%x", &bus, &vendor, &product) == 3)
            continue;
        if(strncmp(line, "H: Handlers=", 12) == 0)
        {
            Device *device = &devices[count];
            char *handler;

            device->type = RIM_TYPEHID;
            for(handler = strtok(line + 12, " \n"); handler; handler = strtok(NULL, " \n"))
            {
                if(strcmp(handler, "kbd") == 0)
                    device->type = RIM_TYPEKEYBOARD;
                else if(strncmp(handler, "mouse", 5) == 0 && device->type != RIM_TYPEKEYBOARD)
                    device->type = RIM_TYPEMOUSE;
            }
            snprintf(device->name, sizeof device->name, "\\\\?\\%s#VID_%04X&PID_%04X#%d",
                     bus == 0x0003 ? "HID" : "ACPI", vendor, product, count + 1);
            ++count;
        }
    }
    fclose(file);
    return count;
}

unsigned int GetRawInputDeviceList(RAWINPUTDEVICELIST *deviceList, unsigned int *deviceCount, unsigned int size)
{
    Device devices[MAX_DEVICES];
    int count = read_devices(devices);
    int i;

    if(size != sizeof(RAWINPUTDEVICELIST) || !deviceCount)
        return FAILED;
    if(!deviceList)
    {
        *deviceCount = (unsigned int)count;
        return 0;
    }
    if(*deviceCount < (unsigned int)count)
    {
        *deviceCount = (unsigned int)count;
        return FAILED;
    }
    for(i = 0; i < count; ++i)
    {
        deviceList[i].hDevice = (void *)(long)(i + 1);
        deviceList[i].dwType = devices[i].type;
    }
    return (unsigned int)count;
}

/* Only RIDI_DEVICENAME is known; the size is in characters, the terminating zero included */
unsigned int GetRawInputDeviceInfo(int device, unsigned int command, char *data, unsigned int *size)
{
    Device devices[MAX_DEVICES];
    int count = read_devices(devices);
    unsigned int length;

    if(command != RIDI_DEVICENAME || device < 1 || device > count || !size)
        return FAILED;
    length = (unsigned int)strlen(devices[device - 1].name) + 1;
    if(!data)
    {
        *size = length;
        return 0;
    }
    if(*size < length)
    {
        *size = length;
        return FAILED;
    }
    memcpy(data, devices[device - 1].name, length);
    return length;
}
