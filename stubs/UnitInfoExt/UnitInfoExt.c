/* Stand-in for UnitInfoExt.dll where Windows is missing: answers from the [UnitInfoExt] and
   [Battery] sections of the machine file. Struct layouts are those of BatInfo and PowerOpt in
   UnitInfoExtHelper.cs. */
#include "../machine.h"

typedef struct
{
    char Manufacture[64];
    char Name[64];
    char Chemistry[16];
    unsigned int DesignedCapacity;
    unsigned int FullChargedCapacity;
} BatInfo;

typedef struct
{
    char PowerPlan[64];
    int PowerSliderStatus;
    char PowerSlider[64];
} PowerOpt;

int ReadTjMax(void)
{
    char value[32];
    machine_get("UnitInfoExt", 0, "TjMax", value, sizeof value);
    return atoi(value);
}

/* The caller's buffer holds 40 characters and the terminator. */
int GetUMA_HWID(char *hwid)
{
    return machine_get("UnitInfoExt", 0, "UMA_HWID", hwid, 41) && hwid[0] != '\0';
}

int GetBatteryInfoEx(BatInfo *batteries, int count)
{
    char value[32];
    int i;
    for (i = 0; i < count && machine_get("Battery", i, "Name", batteries[i].Name, sizeof batteries[i].Name); i++)
    {
        machine_get("Battery", i, "Manufacture", batteries[i].Manufacture, sizeof batteries[i].Manufacture);
        machine_get("Battery", i, "Chemistry", batteries[i].Chemistry, sizeof batteries[i].Chemistry);
        machine_get("Battery", i, "DesignedCapacity", value, sizeof value);
        batteries[i].DesignedCapacity = (unsigned int)strtoul(value, NULL, 10);
        machine_get("Battery", i, "FullChargedCapacity", value, sizeof value);
        batteries[i].FullChargedCapacity = (unsigned int)strtoul(value, NULL, 10);
    }
    return i;
}

int GetPowerOptionSetting(PowerOpt *option)
{
    char status[16];
    int found = machine_get("UnitInfoExt", 0, "PowerPlan", option->PowerPlan, sizeof option->PowerPlan);
    machine_get("UnitInfoExt", 0, "PowerSliderStatus", status, sizeof status);
    option->PowerSliderStatus = strcasecmp(status, "True") == 0;
    machine_get("UnitInfoExt", 0, "PowerSlider", option->PowerSlider, sizeof option->PowerSlider);
    return found;
}
