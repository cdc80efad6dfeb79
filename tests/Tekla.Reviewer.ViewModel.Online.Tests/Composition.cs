using System;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Win32;
using Tekla.ArrowheadOnline.Client;
using Tekla.Network.Services;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    /// <summary>
    /// The network services on the online stand-in with the given view model parts, the client's
    /// registry values under a key of their own (deleted on dispose).
    /// </summary>
    internal sealed class Composition : IDisposable
    {
        private readonly CompositionContainer _container;
        private readonly string _key = @"Software\Tekla.Reviewer.ViewModel.Online.Tests\" + Guid.NewGuid().ToString("N");

        public Composition(params Type[] parts)
        {
            ClientConfiguration.CurrentUserRegistryKey = _key;
            _container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(NetworkService).Assembly),
                new TypeCatalog(parts)));
        }

        public string Key { get { return _key; } }

        public T Get<T>()
        {
            return _container.GetExportedValue<T>();
        }

        public void Dispose()
        {
            _container.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(_key, false);
        }
    }
}
