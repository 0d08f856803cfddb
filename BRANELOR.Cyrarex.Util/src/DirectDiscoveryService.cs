// Stand-in for the maker's direct discovery service (it probes the product's services directly,
// without WS-Discovery); that server can't be had here. It takes the calls the ServiceDiscoverer
// makes and reports no service.
using System;

namespace BRANELOR.Cyrarex.Util
{
    public class DirectDiscoveryService
    {
        private readonly IDebugReporter _reporter;

        public DirectDiscoveryService(IDebugReporter reporter, string machineLabel, ServiceDescriptor[] serviceDescriptors)
        {
            _reporter = reporter;
            MachineLabel = machineLabel;
        }

        public event EventHandler<ServiceDiscoveryEventArgs> ServiceOnline;

        public event EventHandler<ServiceDiscoveryEventArgs> ServiceOffline;

        public string MachineLabel { get; private set; }

        public void Start()
        {
            if (_reporter != null)
                _reporter.DebugReport("[DirectDiscovery] started for {0} (stand-in: no direct discovery server)", MachineLabel);
        }

        public void Stop()
        {
        }
    }
}
