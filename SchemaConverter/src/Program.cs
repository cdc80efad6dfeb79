/*
 * Console tool that converts a project folder's data schema, in place, to the latest version. Run
 * builds a MEF container from three assemblies and composes the program itself, which fills the
 * ConversionManager import. It then prints a banner and warnings, and either shows usage or calls
 * Convert with the first argument, sending progress reports to OnProgress. A failed conversion is
 * caught, its message is written to standard error, and the exit code is set to 2.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Tekla.Network.Services;

namespace Tekla.Reviewer.SchemaConverter
{
    class Program
    {
        internal static void Main(string[] args)
        {
            new Program().Run(args);
        }

        private void Run(IEnumerable<string> args)
        {
            var catalogs = new List<System.ComponentModel.Composition.Primitives.ComposablePartCatalog>
            {
                new AssemblyCatalog(typeof(NetworkService).Assembly),
                new AssemblyCatalog(typeof(IAuthentication).Assembly),
                new AssemblyCatalog(typeof(IConversionManager).Assembly),
            };
            CompositionContainer = new CompositionContainer(new AggregateCatalog(catalogs));
            // This must run before the banner reads ConversionManager.LatestVersion, since it is
            // what fills the import.
            CompositionContainer.ComposeParts(this);
            
            Console.WriteLine("Tekla BIMsight data schema converter (up to version {0}).", ConversionManager.LatestVersion);
            Console.WriteLine("WARNING: Project data is converted in-place, please make a backup copy before running conversion.");
            Console.WriteLine("WARNING: If project folder is changed (non-default) the conversion doesn't work correctly.  BIMsight automatic conversion should be used instead.");
            // Only the first argument is looked at and any others are ignored; with no arguments
            // or a help token such as "/?", usage is printed and nothing is converted.
            if (!args.Any() || new[] { "help", "?", "-help", "-?", "/help", "/?" }.Contains(args.First()))
            {
                Console.WriteLine();
                Console.WriteLine("Usage: SchemaConverter.exe <project_folder>");
                return;
            }

            try
            {
                Console.Write("Converting.");
                var projectFolder = args.First();
                // The target is always LatestVersion, and each Information report adds a dot after
                // "Converting.".
                ConversionManager.Convert(projectFolder, ConversionManager.LatestVersion, OnProgress);

                Console.WriteLine();
                Console.WriteLine("Conversion completed.");
            }
            catch (Exception ex)
            {
                Console.WriteLine();
                Console.Error.WriteLine("Conversion failed with error: {0}", ex.Message);
                // A nonzero exit code lets calling scripts detect failure; on success it stays at
                // the default of 0.
                Environment.ExitCode = 2;
            }
        }

        /// <summary>
        /// Information reports become dots on the current line, warnings go to standard output,
        /// errors go to standard error, and any other type prints nothing.
        /// </summary>
        private static void OnProgress(ConversionProgressEventArgs eventArgs)
        {
                switch (eventArgs.MessageType)
                {
                    case ConversionProgressMessageType.Information:
                        Console.Write(".");
                        break;
                    case ConversionProgressMessageType.Warning:
                        Console.WriteLine("Warning: {0}", eventArgs.Message);
                        break;
                    case ConversionProgressMessageType.Error:
                        Console.Error.WriteLine("Error: {0}", eventArgs.Message);
                        break;
                    default:
                        break;
                }
        }

        private CompositionContainer CompositionContainer { get; set; }

        /// <summary>
        /// MEF sets this during ComposeParts; the private getter means only this class can read it.
        /// </summary>
        [Import(typeof(IConversionManager))]
        public IConversionManager ConversionManager { private get; set; }
    }
}
