namespace Tekla.WPF
{
   using System;
   using System.Windows;
   using System.Windows.Threading;
   using Tekla.Diagnostics;

   /// <summary>
   /// Manage an unhandled exception.
   /// Register an event handler at the Application object and at the current domain.
   /// </summary>
   public static class UnhandledExceptionManager
   {
      /// <summary>
      /// Application name
      /// </summary>
      private const string AppName = "Tekla BIMsight";

      /// <summary>
      /// Installs the handler in the current Application.
      /// </summary>
      public static void InstallHandler()
      {
         // Covers exceptions on the UI dispatcher and those on any other thread of the domain.
         Application.Current.DispatcherUnhandledException += OnApplicationUnhandledException;
         AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;
      }

      /// <summary>
      /// Uninstalls the handler in the current Application.
      /// </summary>
      public static void UninstallHandler()
      {
         Application.Current.DispatcherUnhandledException -= OnApplicationUnhandledException;
         AppDomain.CurrentDomain.UnhandledException -= OnCurrentDomainUnhandledException;
      }

      /// <summary>
      /// Handles an unhandled exception in the current Application object.
      /// </summary>
      /// <param name="sender">The sender of the event.</param>
      /// <param name="e">Event arguments.</param>
      private static void OnApplicationUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
      {
         // Handling is marshalled to the UI thread so the message box and Shutdown run there.
         if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
         {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => HandleException(e.Exception)));
         }
         else
         {
            HandleException(e.Exception);
         }

         // Left unhandled, so WPF still treats the exception as fatal after it has been logged.
         e.Handled = false;
      }

      /// <summary>
      /// Handles an unhandled exception in the current AppDomain.
      /// </summary>
      /// <param name="sender">The sender of the event.</param>
      /// <param name="e">Event arguments.</param>
      private static void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
      {
         // Assumes Application.Current still exists; unlike the dispatcher handler, there is no
         // null check.
         if (!Application.Current.Dispatcher.CheckAccess())
         {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => HandleException(e.ExceptionObject as Exception)));
         }
         else
         {
            HandleException(e.ExceptionObject as Exception);
         }
      }

      /// <summary>
      /// Handles the exception depending on its category.
      /// </summary>
      /// <param name="exceptionToHandle">Exception to be handled</param>
      private static void HandleException(Exception exceptionToHandle)
      {
         // A thrown object that is not an Exception arrives here as null and is ignored.
         if (exceptionToHandle == null)
         {
            return;
         }

         try
         {
            DebugOutput.WriteLine(Application.Current, "Unhandled exception registred: {0}.\nSee event log for details.", exceptionToHandle.Message);
            Logger.LogException(exceptionToHandle);

            // Currently always true for a non-null exception, so the application always shuts
            // down.
            bool closeRequired = ShowFatalDialog(exceptionToHandle);

            if (closeRequired)
            {
               Application.Current.Shutdown();
            }
         }
         catch (Exception ex)
         {
            // Fallback in case unhandled exception is not displayed correctly or error is in there again (another unhandled exception)
            string message = "An unexpected exception occured while processing unhandled exception: " +
                        Environment.NewLine + Environment.NewLine + ex.Message + Environment.NewLine + Environment.NewLine +
                                "Application will be closed. Please check the event log for details about the exception.";

            // If logging or shutdown itself fails, the user is told and shutdown is attempted once
            // more.
            MessageBox.Show(message, AppName, MessageBoxButton.OK, MessageBoxImage.Stop);
            Application.Current.Shutdown();
         }
      }

      /// <summary>
      /// Decides whether the application should be closed after a fatal exception
      /// </summary>
      /// <param name="exception">the fatal exception</param>
      /// <returns>true if application should be closed, false otherwise</returns>
      private static bool ShowFatalDialog(Exception exception)
      {
         if (exception == null)
         {
            return false;
         }

         return true;
      }
   }
}
