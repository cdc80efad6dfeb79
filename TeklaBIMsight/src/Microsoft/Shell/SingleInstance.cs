namespace Microsoft.Shell
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Runtime.Remoting.Channels.Ipc;
	using System.Runtime.Serialization.Formatters;
	using System.Threading;
	using System.Windows;
	using System.Windows.Threading;

	/// <summary>
	/// Keeps one instance of the application per user: the first instance holds a named mutex and
	/// listens on an IPC channel; a later instance sends its command line there and quits.
	/// </summary>
	public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
	{
		private const string Delimiter = ":";
		private const string ChannelNameSuffix = "SingeInstanceIPCChannel";
		private const string RemoteServiceName = "SingleInstanceApplicationService";

		private static Mutex singleInstanceMutex;
		private static IpcServerChannel channel;

		/// <summary>
		/// Gets the command line arguments of this instance, the executable's path first.
		/// </summary>
		public static IList<string> CommandLineArgs { get; private set; }

		/// <summary>
		/// Returns true when this is the first instance for the identifier and user; otherwise
		/// hands this instance's arguments to the first instance and returns false.
		/// </summary>
		public static bool InitializeAsFirstInstance(string uniqueName)
		{
			CommandLineArgs = Environment.GetCommandLineArgs();
			string applicationIdentifier = uniqueName + Environment.UserName;
			string channelName = string.Concat(applicationIdentifier, Delimiter, ChannelNameSuffix);

			bool firstInstance;
			singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
			if (firstInstance)
			{
				CreateRemoteService(channelName);
			}
			else
			{
				SignalFirstInstance(channelName, CommandLineArgs);
			}

			return firstInstance;
		}

		/// <summary>
		/// Releases the mutex and the channel of the first instance.
		/// </summary>
		public static void Cleanup()
		{
			if (singleInstanceMutex != null)
			{
				singleInstanceMutex.Close();
				singleInstanceMutex = null;
			}

			if (channel != null)
			{
				ChannelServices.UnregisterChannel(channel);
				channel = null;
			}
		}

		private static void CreateRemoteService(string channelName)
		{
			var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
			IDictionary properties = new Dictionary<string, string>
			{
				["name"] = channelName,
				["portName"] = channelName,
				["exclusiveAddressUse"] = "false"
			};

			channel = new IpcServerChannel(properties, serverProvider);
			ChannelServices.RegisterChannel(channel, true);
			RemotingServices.Marshal(new IPCRemoteService(), RemoteServiceName);
		}

		private static void SignalFirstInstance(string channelName, IList<string> args)
		{
			var secondInstanceChannel = new IpcClientChannel();
			ChannelServices.RegisterChannel(secondInstanceChannel, true);
			try
			{
				string remotingServiceUrl = "ipc://" + channelName + "/" + RemoteServiceName;
				var firstInstanceRemoteServiceReference = (IPCRemoteService)RemotingServices.Connect(typeof(IPCRemoteService), remotingServiceUrl);
				if (firstInstanceRemoteServiceReference != null)
				{
					firstInstanceRemoteServiceReference.InvokeFirstInstance(args);
				}
			}
			finally
			{
				ChannelServices.UnregisterChannel(secondInstanceChannel);
			}
		}

		private static object ActivateFirstInstanceCallback(object arg)
		{
			ActivateFirstInstance(arg as IList<string>);
			return null;
		}

		private static void ActivateFirstInstance(IList<string> args)
		{
			var application = Application.Current as TApplication;
			if (application != null)
			{
				application.SignalExternalCommandLineArgs(args);
			}
		}

		/// <summary>
		/// Runs in the first instance: a later instance calls it through the IPC channel.
		/// </summary>
		private class IPCRemoteService : MarshalByRefObject
		{
			public void InvokeFirstInstance(IList<string> args)
			{
				if (Application.Current != null)
				{
					// The call arrives on a remoting thread; the application runs on its dispatcher.
					Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(ActivateFirstInstanceCallback), args);
				}
			}

			/// <summary>
			/// Keeps the service alive for the life of the first instance.
			/// </summary>
			public override object InitializeLifetimeService()
			{
				return null;
			}
		}
	}
}
