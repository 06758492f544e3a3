namespace GARVERA.UnitInfo.Helper
{
    public static class DiskInfoHelper
    {
        /// <summary>
        /// SpindleSpeed of the MSFT_PhysicalDisk whose DeviceId is the disk number; 0 when there
        /// is none or it does not parse.
        /// </summary>
        public static int GetMediaRotationRate(int diskNumber)
        {
            int rate = 0;
            UnitInfoExtHelper.QueryInfo("ROOT\\microsoft\\windows\\storage", "MSFT_PhysicalDisk", MO =>
            {
                if (MO["DeviceId"]?.ToString() == diskNumber.ToString() && int.TryParse(MO["SpindleSpeed"]?.ToString(), out var speed))
                    rate = speed;
            });
            return rate;
        }
    }
}
