/*
 * Pairs a service type with a factory delegate that builds a WCF communication object for a given
 * endpoint address.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace BRANELOR.Cyrarex.Util
{
    public class ServiceDescriptor
    {
        private Func<EndpointAddress, ICommunicationObject> _factory;
        private Type _serviceType;
        private string _serviceTypeName;

        public ServiceDescriptor(Type serviceType, Func<EndpointAddress, ICommunicationObject> clientFactory)
        {
            this._factory = clientFactory;
            this.ServiceType = serviceType;
            // The name is taken from Type.Name, so a null serviceType fails here.
            this.ServiceTypeName = this.ServiceType.Name;
        }

        public Type ServiceType { get { return _serviceType; } private set { _serviceType = value; } }
        public string ServiceTypeName { get { return _serviceTypeName; } private set { _serviceTypeName = value; } }

        public ICommunicationObject CreateClient(EndpointAddress serviceAddress)
        {
            return this._factory(serviceAddress);
        }

        public ICommunicationObject CreateClient(string serviceAddress)
        {
            // The string is parsed as a URI by EndpointAddress before the factory is called.
            return this._factory(new EndpointAddress(serviceAddress));
        }
    }
}
