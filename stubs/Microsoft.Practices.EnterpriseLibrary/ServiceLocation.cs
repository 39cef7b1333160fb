// Stands in for Microsoft.Practices.ServiceLocation (Common Service Locator 1.0): the locator interface
// Enterprise Library's container implements, and the exception it throws when it cannot build a type.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    public interface IServiceLocator : IServiceProvider
    {
        TService GetInstance<TService>();
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }
}
