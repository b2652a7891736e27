using System;
using System.IO;

namespace TaichiHome.Controls
{
    public class StorageOperation : IStorageOperation
    {
        private const ulong BytesPerGB = 1024UL * 1024UL * 1024UL;

        public void GetAvailableSize(ref AvailableSize size)
        {
            ulong sumFree = 0UL;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Fixed && drive.IsReady)
                {
                    size.disk_totalDiskSum += (ulong)drive.TotalSize;
                    sumFree += (ulong)drive.AvailableFreeSpace;
                }
            }
            size.disk_usedDiskSum = size.disk_totalDiskSum - sumFree;
            size.disk_totalDiskGB = size.disk_totalDiskSum / BytesPerGB;
            size.disk_usedDiskGB = size.disk_usedDiskSum / BytesPerGB;
            size.disk_freeDiskGB = size.disk_totalDiskGB - size.disk_usedDiskGB;

            WinUtility.MEMORYSTATUSEX memoryStatus = new WinUtility.MEMORYSTATUSEX();
            if (WinUtility.GlobalMemoryStatusEx(memoryStatus))
            {
                size.mem_ullTotalPhys = memoryStatus.ullTotalPhys;
                size.mem_usedMemory = memoryStatus.ullTotalPhys * memoryStatus.dwMemoryLoad / 100UL;
                size.mem_totalMemoryGB = Math.Round(size.mem_ullTotalPhys / 1024d / 1024d / 1024d * 10d) / 10d;
                size.mem_usedMemoryGB = Math.Round(size.mem_usedMemory / 1024d / 1024d / 1024d * 10d) / 10d;
            }
        }
    }
}
