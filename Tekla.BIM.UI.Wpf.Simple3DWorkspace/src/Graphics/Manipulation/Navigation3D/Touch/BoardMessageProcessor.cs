/*
 * Bridges an external inking helper process to the workspace. A .NET Remoting IPC server exposes
 * RemoteActivationService, whose point and colour calls run static callbacks registered by
 * AttachInputProvider. Those callbacks queue work on the WPF dispatcher to raise PointDown,
 * PointMove and PointUp or to set the pen colour switch. AttachInputProvider must start the
 * server, then register the callbacks, then launch the helper with the window handle. The channel,
 * mutex, marshalled object, callbacks and ServerAvailable flag are static, so all instances in the
 * process share them.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Runtime.Serialization.Formatters;
    using System.Threading;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.Common.Geometry;

    public partial class BoardMessageProcessor
    {
        public delegate bool ColorChangeCallback(Color color);

        public delegate bool IsActiveCallback();

        /// <summary>
        /// Each callback's bool goes back to the remote caller; the lambdas registered on attach
        /// return DispatchToCurrent's result.
        /// </summary>
        public delegate bool PointDownCallback(TouchPoint point);

        public delegate bool PointMoveCallback(TouchPoint point);

        public delegate bool PointUpCallback(TouchPoint point);

        /// <summary>
        /// Folder of the entry assembly, so the helper executable is looked for beside the
        /// application rather than beside this library.
        /// </summary>
        private static readonly string AssemblyFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

        /// <summary>
        /// One static slot per input kind. A Register method fills a slot only while it is empty,
        /// so the first registration in the process stays until CloseIpcServer clears it.
        /// </summary>
        private static BoardMessageProcessor.PointDownCallback _registeredPointDownCallback;

        private static BoardMessageProcessor.PointMoveCallback _registeredPointMoveCallback;

        private static BoardMessageProcessor.PointUpCallback _registeredPointUpCallback;

        private static BoardMessageProcessor.ColorChangeCallback _registeredColorChangeCallback;

        /// <summary>
        /// Raised on the dispatcher with the attached window as sender, each carrying the
        /// TouchPoint built from a remote call.
        /// </summary>
        public event EventHandler<EventArgs<TouchPoint>> PointDown;

        public event EventHandler<EventArgs<TouchPoint>> PointUp;

        public event EventHandler<EventArgs<TouchPoint>> PointMove;

        /// <summary>
        /// Null before attach and after DetachInputProvider. Queued actions check it, so input
        /// arriving after detach is dropped.
        /// </summary>
        private Window inputProvider;

        private IntPtr inputProviderHandle = IntPtr.Zero;

        /// <summary>
        /// Helper executable started by AttachInputProvider, which passes the window handle as its
        /// only argument.
        /// </summary>
        private readonly string windowHandlerFilename = Path.Combine(AssemblyFolder, "Reviewer.SmartIntegration.exe");

        /// <summary>
        /// Receives colour changes as the PenColor switch on its Manipulator.
        /// </summary>
        private readonly IWorkspace workspace;

        public BoardMessageProcessor(IWorkspace workspace)
        {
            if (workspace == null)
                throw new ArgumentNullException("workspace");

            this.workspace = workspace;
        }

        /// <summary>
        /// StartIpcServer must run before the Register calls, because each Register method ignores
        /// the callback while no channel exists. The method returns true whenever it does not
        /// throw.
        /// </summary>
        public bool AttachInputProvider(Window window)
        {
            if (window == null)
                throw new ArgumentNullException("window");

            inputProvider = window;

            // WindowInteropHelper.Handle is IntPtr.Zero when the window has no native handle yet,
            // and that zero would then reach the helper.
            inputProviderHandle = new WindowInteropHelper(window).Handle;
            int hWnd = inputProviderHandle.ToInt32();
          
            StartIpcServer();

            // Each callback returns a flag at once and raises the event later on the dispatcher,
            // so the remote call does not wait for WPF handlers.
            RegisterPointDown((point) => DispatchToCurrent(() => RaiseEvent(PointDown, new EventArgs<TouchPoint>(point))));
            RegisterPointMove((point) => DispatchToCurrent(() => RaiseEvent(PointMove, new EventArgs<TouchPoint>(point))));
            RegisterPointUp((point) => DispatchToCurrent(() => RaiseEvent(PointUp, new EventArgs<TouchPoint>(point))));
            RegisterColorChange((color) => DispatchToCurrent(() => workspace.Manipulator.SetSwitch(CommonSwitches.PenColor, color)));

            // The helper starts through InvokeLater at ContextIdle priority, after the server is
            // listening. The handle is passed as an invariant decimal string, so handle 0x1A2B
            // becomes the argument 6699.
            Application.Current.InvokeLater(() => System.Diagnostics.Process.Start(windowHandlerFilename, hWnd.ToString(CultureInfo.InvariantCulture)), DispatcherPriority.ContextIdle);
            return true;
        }

        /// <summary>
        /// Queues the action on the application dispatcher and returns ServerAvailable as read now,
        /// before the action runs. Without Application.Current nothing is queued and the result is
        /// false.
        /// </summary>
        private bool DispatchToCurrent(Action action)
        {
            if (Application.Current == null)
            {
                return false;
            }

            Application.Current.Dispatcher.BeginInvoke(
                (Action)(() => TryAction<System.Runtime.Remoting.RemotingException>(() =>
                {
                    // Input that arrives with no window or no channel clears ServerAvailable and
                    // is dropped, so later IsActive calls report false.
                    if (inputProvider == null || _remoteAccessChannel == null)
                    {
                        ServerAvailable = false;
                        return;
                    }
                    action();
                })),
                new object[0]);

            return ServerAvailable;
        }

        /// <summary>
        /// Does nothing when no window is attached, so a second call has no effect.
        /// </summary>
        public void DetachInputProvider()
        {
            if (inputProvider != null)
            {
                CloseIpcServer();
                inputProvider = null;
            }
        }

        /// <summary>
        /// Raises through a further InvokeLater at Render priority, so a point reaches handlers two
        /// dispatcher hops after the remote call. args is cast to TEventArgs and must be of that
        /// type.
        /// </summary>
        private void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> handler, EventArgs args)
            where TEventArgs : EventArgs
        {
            Application.Current.InvokeLater(() =>
            {
                handler.Raise(inputProvider, (TEventArgs)args);
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// Flag reported by IsActive and returned to remote callers. It starts true, StartIpcServer
        /// sets it true, and CloseIpcServer and the guard in DispatchToCurrent set it false.
        /// </summary>
        static bool ServerAvailable = true;

        /// <summary>
        /// A null callback throws. A non-null one is ignored if a callback is already registered or
        /// if no channel exists yet.
        /// </summary>
        public static void RegisterPointDown(PointDownCallback callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            try
            {
                if (_registeredPointDownCallback == null && _remoteAccessChannel != null)
                {
                    _registeredPointDownCallback = callback;
                }
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                _registeredPointDownCallback = null;
            }
        }

        /// <summary>
        /// Same slot rules as RegisterPointDown, for move events.
        /// </summary>
        public static void RegisterPointMove(PointMoveCallback callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            try
            {
                if (_registeredPointMoveCallback == null && _remoteAccessChannel != null)
                {
                    _registeredPointMoveCallback = callback;
                }
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                _registeredPointMoveCallback = null;
            }
        }

        /// <summary>
        /// Same slot rules as RegisterPointDown, for up events.
        /// </summary>
        public static void RegisterPointUp(PointUpCallback callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            try
            {
                if (_registeredPointUpCallback == null && _remoteAccessChannel != null)
                {
                    _registeredPointUpCallback = callback;
                }
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                _registeredPointUpCallback = null;
            }
        }

        /// <summary>
        /// CloseIpcServer clears the colour callback, so a later attach can register again.
        /// </summary>
        public static void RegisterColorChange(ColorChangeCallback callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            try
            {
                if (_registeredColorChangeCallback == null && _remoteAccessChannel != null)
                {
                    _registeredColorChangeCallback = callback;
                }
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                _registeredColorChangeCallback = null;
            }
        }

        /// <summary>
        /// Sets up IPC server for communication with possible Smart inking client.
        /// </summary>
        private void StartIpcServer()
        {
            // Both names include Environment.UserName, so each user gets a separate mutex and
            // channel. The channel name is the mutex name followed by ":RemoteAccessChannel".
            string mutexName = string.Format("{0}_{1}", "SMART", Environment.UserName);
            string channelName = string.Format("{0}:RemoteAccessChannel" , mutexName);
            string activationServiceName = "RemoteActivationService";

            // Created once per process with initial ownership requested and kept in a static
            // field; CloseIpcServer does not touch it.
            if (_singleInstanceMutex == null)
            {
                _singleInstanceMutex = new Mutex(true, mutexName);
            }

            // name and portName share one value, and exclusiveAddressUse is set to false.
            var properties = new Dictionary<string, string> { { "name", channelName }, { "portName", channelName }, { "exclusiveAddressUse", "false" } };

            // Each call creates a new channel and overwrites the static field.
            _remoteAccessChannel = new IpcServerChannel(
                properties,
                new BinaryServerFormatterSinkProvider
                {
                    TypeFilterLevel = TypeFilterLevel.Low
                }
            );

            ChannelServices.RegisterChannel(_remoteAccessChannel, true);

            // The service is marshalled only the first time; later attaches keep the same ObjRef
            // under the same name.
            if (_marshalledObjectReference == null)
            {
                // Expose an object for remote calls. Lifetime of this instance must be manually controlled later on.
                // MarshalByRefObject marked with Serializable attribute cannot participate in lifetime management.
                _marshalledObjectReference = RemotingServices.Marshal(
                    new RemoteActivationService(), activationServiceName);
            }

            // Re-arms the flag that CloseIpcServer or the dispatch guard cleared.
            ServerAvailable = true;
        }

        private static ObjRef _marshalledObjectReference = null;

        private static Mutex _singleInstanceMutex = null;

        private static IpcServerChannel _remoteAccessChannel = null;

        /// <summary>
        /// Execute releasing of resources after overall work is done in this assembly.
        /// </summary>
        private void CloseIpcServer()
        {
            // Errors while unregistering are swallowed so that the callback and flag resets below
            // still run. The field keeps the old channel until StartIpcServer replaces it.
            if (_remoteAccessChannel != null)
            {
                try
                {
                    ChannelServices.UnregisterChannel(_remoteAccessChannel);
                }
                catch (Exception)
                {
                }
            }

            // Emptying the slots makes remote point and colour calls return false and lets the
            // next attach register new callbacks.
            _registeredPointDownCallback = null;
            _registeredPointMoveCallback = null;
            _registeredPointUpCallback = null;
            _registeredColorChangeCallback = null;
            ServerAvailable = false;
        }

        /// <summary>
        /// Remote Activation Service implementation shared for our inking and actual receiving client.
        /// </summary>
        private sealed class RemoteActivationService : MarshalByRefObject, IRemoteActivation
        {
            /// <summary>
            /// Lets the helper ask whether input is being accepted.
            /// </summary>
            public bool IsActive()
            {
                return ServerAvailable;
            }

            /// <summary>
            /// Integer coordinates become a WPF Point. The method returns false with no registered
            /// callback and otherwise returns the callback's result.
            /// </summary>
            public bool PointDown(int x, int y, int id, int type)
            {
                return _registeredPointDownCallback != null &&
                       _registeredPointDownCallback(
                           new TouchPoint(id, new System.Windows.Point(x, y), GetContact(type)));
            }

            public bool PointMove(int x, int y, int id, int type)
            {
                return _registeredPointMoveCallback != null &&
                       _registeredPointMoveCallback(
                           new TouchPoint(id, new System.Windows.Point(x, y), GetContact(type)));
            }

            public bool PointUp(int x, int y, int id, int type)
            {
                return _registeredPointUpCallback != null &&
                       _registeredPointUpCallback(
                           new TouchPoint(id, new System.Windows.Point(x, y), GetContact(type)));
            }

            /// <summary>
            /// A null or empty string returns false without calling the callback. Otherwise
            /// ColorTranslator.FromHtml parses it, so "#FF0000" gives red.
            /// </summary>
            public bool ColorChange(string color)
            {
                return _registeredColorChangeCallback != null &&
                    !String.IsNullOrEmpty(color) &&
                       _registeredColorChangeCallback(System.Drawing.ColorTranslator.FromHtml(color));
            }

            /// <remarks>
            /// Disables timeout based lifetime of RemoteActivationService class, so the instance stays
            /// available until the IPC connection is released.
            /// </remarks>
            public override object InitializeLifetimeService()
            {
                return null;
            }

            /// <summary>
            /// Only 1 and 2 map to Pen and Eraser; any other value, such as 0, -1 or 7, becomes
            /// Touch.
            /// </summary>
            private ContactType GetContact(int contact)
            {
                switch (contact)
                {
                    case (int)ContactType.Pen:
                        return ContactType.Pen;
                    case (int)ContactType.Eraser:
                        return ContactType.Eraser;
                    default:
                        return ContactType.Touch;
                }
            }
        }
    }
}
