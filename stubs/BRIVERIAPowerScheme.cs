// Stand-in for the vendor's power-scheme library: the one call the dashboard makes, done through
// Windows' own power-plan API (powrprof).
using System;
using System.Runtime.InteropServices;

namespace BRIVERIAPowerScheme.Domain
{
    public class PowerSchemeRepository
    {
        [DllImport("powrprof")]
        private static extern uint PowerSetActiveScheme(IntPtr userRootPowerKey, ref Guid schemeGuid);

        public bool SetActiveWithGUID(string guid)
        {
            Guid schemeGuid;
            return Guid.TryParse(guid, out schemeGuid) && PowerSetActiveScheme(IntPtr.Zero, ref schemeGuid) == 0;
        }
    }
}
