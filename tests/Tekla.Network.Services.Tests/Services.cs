using System;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Win32;
using Tekla.ArrowheadOnline.Client;

namespace Tekla.Network.Services.Tests
{
    /// <summary>
    /// The network services as the application composes them, with the client's registry values
    /// under a key of their own (deleted on dispose).
    /// </summary>
    internal sealed class Services : IDisposable
    {
        private readonly CompositionContainer _container =
            new CompositionContainer(new AssemblyCatalog(typeof(NetworkService).Assembly));

        public Services(string registryKey)
        {
            RegistryKey = registryKey;
            ClientConfiguration.CurrentUserRegistryKey = registryKey;
        }

        public string RegistryKey { get; }

        public T Get<T>()
        {
            return _container.GetExportedValue<T>();
        }

        public static string NewRegistryKey()
        {
            return @"Software\Tekla.Network.Services.Tests\" + Guid.NewGuid().ToString("N");
        }

        public void Dispose()
        {
            _container.Dispose();
        }
    }
}
