namespace TeklaBIMsight.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using Xunit;

    /// <summary>
    /// Every <c>{comp:Command Name[, ParameterType=...]}</c> of the user interface themes must reach a
    /// [CommandHandler] of the built assemblies with that name (and parameter type when one is given),
    /// or its button starts nothing.
    /// </summary>
    public class ThemeCommandTests
    {
        [Fact]
        public void EveryThemeCommandHasAHandler()
        {
            var handlers = Handlers();
            Assert.Contains(Tuple.Create("DeleteSelectedItems", "System.Object"), handlers);

            var missing = new List<string>();
            foreach (var file in Directory.GetFiles(Path.Combine(RepositoryRoot(), "013_TeklaReviewerUserInterface", "Themes"), "*.xaml"))
            {
                var xaml = File.ReadAllText(file);
                var namespaces = Regex.Matches(xaml, @"xmlns:(\w+)=""clr-namespace:([\w.]+)").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
                foreach (Match m in Regex.Matches(xaml, @"\{comp:Command ([\w.]+)(?:, ParameterType=\{x:Type (\w+):(\w+)\})?\}"))
                {
                    var name = m.Groups[1].Value;
                    var type = m.Groups[2].Success ? namespaces[m.Groups[2].Value] + "." + m.Groups[3].Value : null;
                    if (type == null ? !handlers.Any(h => h.Item1 == name) : !handlers.Contains(Tuple.Create(name, type)))
                        missing.Add(Path.GetFileName(file) + ": " + name + (type == null ? "" : "(" + type + ")"));
                }
            }

            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>
        /// Name and parameter type (null without one) of each command handler in the application's
        /// output, read without loading the assemblies.
        /// </summary>
        private static HashSet<Tuple<string, string>> Handlers()
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            var framework = typeof(ThemeCommandTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "FrameworkReferencePath").Value;
            var paths = Directory.GetFiles(framework, "*.dll").Concat(Directory.GetFiles(Path.Combine(framework, "Facades"), "*.dll"))
                .GroupBy(Path.GetFileName).Select(g => g.First()).ToDictionary(Path.GetFileNameWithoutExtension, StringComparer.OrdinalIgnoreCase);
            var own = Directory.GetFiles(here, "*.dll").Concat(Directory.GetFiles(here, "*.exe")).ToList();
            foreach (var file in own)
                paths[Path.GetFileNameWithoutExtension(file)] = file;

            var handlers = new HashSet<Tuple<string, string>>();
            using (var context = new MetadataLoadContext(new PathAssemblyResolver(paths.Values), "mscorlib"))
            {
                foreach (var file in own)
                {
                    Type[] types;
                    try { types = context.LoadFromAssemblyPath(file).GetTypes(); }
                    catch (Exception e) when (e is BadImageFormatException || e is FileLoadException) { continue; }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }

                    foreach (var method in types.SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                        foreach (var a in method.GetCustomAttributesData().Where(a => a.Constructor.DeclaringType.FullName == "Tekla.WPF.Composition.CommandHandlerAttribute"))
                            handlers.Add(Tuple.Create((string)a.ConstructorArguments[0].Value, a.ConstructorArguments.Count > 1 ? ((Type)a.ConstructorArguments[1].Value).FullName : null));
                }
            }

            return handlers;
        }

        private static string RepositoryRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "013_TeklaReviewerUserInterface")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
