/*
 * Carries one discovered endpoint's metadata, the way it was discovered and its contract names for
 * ServiceDiscoverer's events. One constructor builds the metadata from an address, a contract name
 * and an optional scope; the other wraps existing metadata.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ServiceModel.Discovery;

namespace BRANELOR.Cyrarex.Util
{
	public class ServiceDiscoveryEventArgs : EventArgs
	{
		private readonly EndpointDiscoveryMetadata m_endpointMetadata;
		private readonly IEnumerable<string> m_serviceTypeNames;
		private readonly ServiceDiscoveryTypes m_discoveredVia;

		/// <summary>
		/// For local use only.  Don't call this constructor when registering a service.... 
		/// </summary>
		public ServiceDiscoveryEventArgs(string serviceName, string serviceAddress, string serviceScope = null, ServiceDiscoveryTypes discoveredVia = ServiceDiscoveryTypes.Undefined)
		{
			// The address and scope strings are parsed here, so an invalid URI throws from the
			// constructor; the contract name has no namespace.
			var emd = new EndpointDiscoveryMetadata();
			emd.Address = new System.ServiceModel.EndpointAddress(serviceAddress);
			emd.ContractTypeNames.Add(new System.Xml.XmlQualifiedName(serviceName));
			if (serviceScope != null)
				emd.Scopes.Add(new Uri(serviceScope));
			m_discoveredVia = discoveredVia;
			m_endpointMetadata = emd;
			// Names are copied into a list now, so later changes to the metadata's
			// ContractTypeNames do not show in ServiceTypeNames.
			m_serviceTypeNames = emd.ContractTypeNames.Select(a => a.Name).ToList();
		}

		public ServiceDiscoveryEventArgs(EndpointDiscoveryMetadata endpointMetadata, ServiceDiscoveryTypes discoveredVia = ServiceDiscoveryTypes.Undefined)
		{
			m_discoveredVia = discoveredVia;
			m_endpointMetadata = endpointMetadata;
			// Same name snapshot as the other constructor, taken from the supplied metadata.
			m_serviceTypeNames = endpointMetadata.ContractTypeNames.Select(a => a.Name).ToList();
		}

		public EndpointDiscoveryMetadata EndpointMetadata { get { return m_endpointMetadata; } }
		public IEnumerable<string> ServiceTypeNames { get { return m_serviceTypeNames; } }
		public ServiceDiscoveryTypes DiscoveredVia { get { return m_discoveredVia; } }
	}
}
