namespace TaichiHome.Controls
{
    public class AvailableSize
    {
        public ulong disk_totalDiskSum;
        public ulong disk_usedDiskSum;
        public ulong disk_totalDiskGB;
        public ulong disk_usedDiskGB;
        public ulong disk_freeDiskGB;
        public ulong mem_ullTotalPhys;
        public ulong mem_usedMemory;
        public double mem_totalMemoryGB;
        public double mem_usedMemoryGB;
    }
}
