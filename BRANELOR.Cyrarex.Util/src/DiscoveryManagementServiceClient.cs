// Stand-in for the WCF client of the maker's discovery management service, where services
// register their addresses; that server can't be had here. Every call answers as an unreachable
// endpoint does (EndpointNotFoundException), which ServiceDiscoverer's register/unregister loops
// treat as "try again".
using System.ServiceModel;

namespace BRANELOR.Cyrarex.Util
{
    public class DiscoveryManagementServiceClient
    {
        private readonly string _target;

        public DiscoveryManagementServiceClient(string version, string service, int attempt)
        {
            _target = service + " " + version;
        }

        public void RegisterService(string address)
        {
            throw Unreachable();
        }

        public void RegisterService(string address, string scope)
        {
            throw Unreachable();
        }

        public void UnregisterService(string address)
        {
            throw Unreachable();
        }

        public void UnregisterService(string address, string scope)
        {
            throw Unreachable();
        }

        public void Close()
        {
        }

        private EndpointNotFoundException Unreachable()
        {
            return new EndpointNotFoundException("No discovery management service for " + _target + ".");
        }
    }
}
