/*
 * Declares the user32 calls and Unicode struct layouts used to enumerate display adapters and
 * monitors and to read their current mode.
 */
using System;
using System.Runtime.InteropServices;

namespace GARVERA.UnitInfo.Helper
{
    [Flags]
    public enum DisplayDeviceStateFlags
    {
        Device_Active = 0x1,
        Removable = 0x20
    }
    public enum DisplayDeviceEnumFlags
    {
        /// <summary>
        /// Asks EnumDisplaySettingsW for the mode in use rather than a numbered mode.
        /// </summary>
        ENUM_CURRENT_SETTINGS = -1
    }
    /// <summary>DISPLAY_DEVICEW.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DISPLAY_DEVICE
    {
        /// <summary>
        /// Must hold the struct's marshaled size before the call, as Win32 requires.
        /// </summary>
        public int cb;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        public DisplayDeviceStateFlags StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;
    }
    /// <summary>DEVMODEW (220 bytes); only the fields read here are named.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 220)]
    public struct DEVMODE
    {
        /// <summary>
        /// Offsets follow DEVMODEW: 32 wide characters of device name come first, so dmSize sits at
        /// 68 and must be set to 220 before the call.
        /// </summary>
        [FieldOffset(68)]
        public short dmSize;
        [FieldOffset(172)]
        public int dmPelsWidth;
        [FieldOffset(176)]
        public int dmPelsHeight;
        [FieldOffset(184)]
        public int dmDisplayFrequency;
    }
    public static class NativeAPI
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool EnumDisplayDevicesW(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool EnumDisplaySettingsW(string lpszDeviceName, DisplayDeviceEnumFlags iModeNum, ref DEVMODE lpDevMode);
    }
}
