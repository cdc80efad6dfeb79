/*
 * Checks the application's MEF wiring without running it. The constructor IL of Tekla.Reviewer.App
 * is scanned for typeof(...) to find the catalog assemblies, which are then read into a
 * MetadataLoadContext. Imports and exports are matched by contract strings that Contract and Name
 * build the same way on both sides, and the theme XAML is checked against the [CommandHandler]
 * attributes gathered from the same assemblies. InCatalog owns the context, so each query has to
 * finish its work, for example with ToList, before it returns.
 */
namespace TeklaBIMsight.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Reflection.Metadata;
    using System.Reflection.Metadata.Ecma335;
    using System.Reflection.PortableExecutable;
    using System.Text.RegularExpressions;
    using Xunit;

    /// <summary>
    /// Reads the parts of the application's catalogs without loading them (WPF does not run here)
    /// and checks that every single import finds exactly one export.
    /// </summary>
    public class CatalogContractTests
    {
        private const string Mef = "System.ComponentModel.Composition.";

        /// <summary>
        /// Parts that nothing imports, so MEF never creates them: the touch-table start-up of Tekla.Reviewer.UserInterface,
        /// whose platform (IDirectManipulation) no assembly of the application implements.
        /// </summary>
        private static readonly string[] NeverCreated = { "Tekla.Reviewer.UserInterface.DirectManipulation" };

        [Fact]
        public void EveryImportOfTheAppCatalogsHasOneExport()
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            var names = CatalogAssemblyNames(Path.Combine(here, "TeklaBIMsight.exe")).ToList();
            // Adding or removing a typeof in App's constructor changes this count.
            Assert.Equal(9, names.Count);

            var missing = UnsatisfiedImports(names);
            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>
        /// Single imports of the parts of the named assemblies, and of App, that do not find exactly
        /// one export among those parts (an import that allows a default may find none).
        /// </summary>
        internal static List<string> UnsatisfiedImports(IEnumerable<string> assemblyNames)
        {
            return InCatalog(assemblyNames, (context, types) =>
            {
                // App is added explicitly to the types whose imports are checked.
                var app = context.LoadFromAssemblyPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TeklaBIMsight.exe")).GetType("Tekla.Reviewer.App", true);
                // A part is any concrete class with at least one export.
                var parts = types.Where(t => t.IsClass && !t.IsAbstract && Exports(t).Any()).ToList();
                // This lookup maps each contract to its exports; a contract exported twice counts
                // 2, which fails an import of it.
                var exports = parts.SelectMany(Exports).ToLookup(c => c);
                // This set also holds ImportMany contracts, since it serves only to show that
                // nothing needs the never-created parts.
                var imported = new HashSet<string>(new[] { app }.Concat(parts).SelectMany(p => Imports(p, true)).Select(i => i.Item1));
                Assert.DoesNotContain(NeverCreated, imported.Contains);
                parts.RemoveAll(p => NeverCreated.Contains(p.FullName));
                // An import fails when its contract has other than one export, except that
                // AllowDefault lets it find none: 0 exports with AllowDefault passes, while 2
                // exports fails either way.
                return new[] { app }.Concat(parts).SelectMany(p => Imports(p).Select(i => new { Part = p, Import = i }))
                    .Where(x => exports[x.Import.Item1].Count() != 1 && !(x.Import.Item2 && !exports[x.Import.Item1].Any()))
                    .Select(x => string.Format("{0} imports {1}: {2} exports", x.Part.FullName, x.Import.Item1, exports[x.Import.Item1].Count()))
                    .Distinct().OrderBy(s => s).ToList();
            });
        }

        /// <summary>
        /// Every "{comp:Command Name}" of the theme styles names a [CommandHandler] of the catalogs,
        /// and one for the same parameter type where the binding names one: the router finds no other.
        /// </summary>
        [Fact]
        public void EveryCommandTheThemesBindHasAHandler()
        {
            var names = CatalogAssemblyNames(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TeklaBIMsight.exe"));
            // Each handler becomes "Name(ParameterType)", or "Name()" when the attribute names no
            // type; for example "Remove(Tekla.WPF.Tests.Item)".
            var handlers = InCatalog(names, (context, types) => types.SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .SelectMany(m => m.GetCustomAttributesData()).Where(a => a.Constructor.DeclaringType.FullName == "Tekla.WPF.Composition.CommandHandlerAttribute")
                .Select(a => a.ConstructorArguments[0].Value + "(" + (a.ConstructorArguments.Count > 1 ? ((Type)a.ConstructorArguments[1].Value).FullName : "") + ")").ToList());
            // The themes folder comes from metadata attached to this test assembly.
            var themes = typeof(CatalogContractTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ThemesPath").Value;
            var unbound = new List<string>();
            foreach (var file in Directory.GetFiles(themes, "*.xaml"))
            {
                var text = File.ReadAllText(file);
                // Maps each XAML prefix to its CLR namespace; the pattern stops at ';', so an
                // assembly= part is left out.
                var namespaces = Regex.Matches(text, "xmlns:(\\w+)=\"clr-namespace:([\\w.]+)").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
                // Matches {comp:Command Name} with an optional ParameterType={x:Type prefix:Type},
                // whose prefix is resolved through the map above.
                foreach (Match m in Regex.Matches(text, @"\{comp:Command (?<name>[\w.]+)(, ParameterType=\{x:Type (?<ns>\w+):(?<type>\w+)\})?"))
                {
                    var name = m.Groups["name"].Value + "(";
                    // With a type, the handler string must match exactly, as Name(Namespace.Type);
                    // without one, any handler of that name will do, whatever its parameter.
                    if (m.Groups["type"].Success ? !handlers.Contains(name + namespaces[m.Groups["ns"].Value] + "." + m.Groups["type"].Value + ")") : !handlers.Any(h => h.StartsWith(name)))
                        unbound.Add(Path.GetFileName(file) + ": " + m.Value);
                }
            }
            Assert.True(unbound.Count == 0, string.Join(Environment.NewLine, unbound));
        }

        /// <summary>
        /// Runs the query over the types of the named assemblies, read without loading them.
        /// </summary>
        private static T InCatalog<T>(IEnumerable<string> assemblyNames, Func<MetadataLoadContext, List<Type>, T> query)
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            // The framework reference folder also comes from assembly metadata;
            // MetadataLoadContext needs every referenced assembly as a file.
            var framework = typeof(CatalogContractTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "FrameworkReferencePath").Value;
            // Framework files are listed before Facades, so for a file name found in both, the
            // first group member, the main folder's copy, wins.
            var paths = Directory.GetFiles(framework, "*.dll").Concat(Directory.GetFiles(Path.Combine(framework, "Facades"), "*.dll"))
                .GroupBy(Path.GetFileName).Select(g => g.First()).ToDictionary(Path.GetFileNameWithoutExtension, StringComparer.OrdinalIgnoreCase);
            // Files of the build output replace framework entries of the same name.
            foreach (var file in Directory.GetFiles(here, "*.dll").Concat(Directory.GetFiles(here, "*.exe")))
                paths[Path.GetFileNameWithoutExtension(file)] = file;

            // "mscorlib" names the core assembly of the reference set; the types are read and
            // queried inside the context, which is disposed on return.
            using (var context = new MetadataLoadContext(new PathAssemblyResolver(paths.Values), "mscorlib"))
                return query(context, assemblyNames.Select(n => context.LoadFromAssemblyPath(paths[n])).SelectMany(a => a.GetTypes()).Distinct().ToList());
        }

        /// <summary>
        /// The assemblies whose types App's constructor names by typeof(...): each
        /// "ldtoken T; call GetTypeFromHandle" in its IL, read with System.Reflection.Metadata.
        /// </summary>
        private static IEnumerable<string> CatalogAssemblyNames(string exePath)
        {
            // The exe is read as a PE file and never loaded.
            using (var pe = new PEReader(File.OpenRead(exePath)))
            {
                var md = pe.GetMetadataReader();
                var app = md.TypeDefinitions.Select(md.GetTypeDefinition).Single(t => md.GetString(t.Name) == "App" && md.GetString(t.Namespace) == "Tekla.Reviewer");
                // Single requires App to have exactly one constructor.
                var ctor = app.GetMethods().Select(md.GetMethodDefinition).Single(m => md.GetString(m.Name) == ".ctor");
                var il = pe.GetMethodBody(ctor.RelativeVirtualAddress).GetILBytes();
                var names = new List<string>();
                // Looks for 0xD0, the ldtoken opcode, with 0x28, the call opcode, right after its
                // four-byte token; the bound keeps i + 5 inside the array.
                for (int i = 0; i + 5 < il.Length; i++)
                {
                    if (il[i] != 0xD0 || il[i + 5] != 0x28)
                        continue;
                    // The four bytes after ldtoken form the metadata token.
                    var handle = MetadataTokens.EntityHandle(BitConverter.ToInt32(il, i + 1));
                    // A type defined in the exe itself keeps the exe's own assembly name.
                    var name = md.GetString(md.GetAssemblyDefinition().Name);
                    if (handle.Kind == HandleKind.TypeReference)
                    {
                        // A nested type's scope is its enclosing type reference, so the loop
                        // climbs out until it reaches the assembly reference.
                        var scope = md.GetTypeReference((TypeReferenceHandle)handle).ResolutionScope;
                        while (scope.Kind == HandleKind.TypeReference)
                            scope = md.GetTypeReference((TypeReferenceHandle)scope).ResolutionScope;
                        name = md.GetString(md.GetAssemblyReference((AssemblyReferenceHandle)scope).Name);
                    }
                    // Names keep the order in which they first appear, each listed once.
                    if (!names.Contains(name))
                        names.Add(name);
                }
                return names;
            }
        }

        /// <summary>
        /// Collects contract strings from three places: export attributes on the class, including
        /// ones derived from ExportAttribute; InheritedExport on the class, its bases and its
        /// interfaces, with that type as default contract; and export attributes on members.
        /// </summary>
        private static IEnumerable<string> Exports(Type part)
        {
            foreach (var a in part.GetCustomAttributesData().Where(a => IsA(a.Constructor.DeclaringType, Mef + "ExportAttribute")))
                yield return Contract(a, part);
            // Interfaces are taken only at the part itself because GetInterfaces already includes
            // those of its bases.
            for (var t = part; t != null; t = t.BaseType)
                foreach (var i in new[] { t }.Concat(t == part ? part.GetInterfaces() : new Type[0]))
                    foreach (var a in i.GetCustomAttributesData().Where(a => a.Constructor.DeclaringType.FullName == Mef + "InheritedExportAttribute"))
                        yield return Contract(a, i);
            foreach (var m in Members(part))
                foreach (var a in m.GetCustomAttributesData().Where(a => IsA(a.Constructor.DeclaringType, Mef + "ExportAttribute")))
                    yield return Contract(a, MemberType(m));
        }

        /// <summary>
        /// Contract and whether the import may stay empty, for single imports only.
        /// </summary>
        private static IEnumerable<Tuple<string, bool>> Imports(Type part, bool many = false)
        {
            // With many set, ImportMany members are read too and their element type is used; for
            // example IEnumerable<Lazy<T>> gives Lazy<T>, which Unwrap turns into T.
            foreach (var m in Members(part))
                foreach (var a in m.GetCustomAttributesData().Where(a => IsA(a.Constructor.DeclaringType, Mef + "ImportAttribute") || many && IsA(a.Constructor.DeclaringType, Mef + "ImportManyAttribute")))
                {
                    var type = MemberType(m);
                    if (IsA(a.Constructor.DeclaringType, Mef + "ImportManyAttribute") && type.IsGenericType)
                        type = type.GetGenericArguments()[0];
                    // The flag is true only when AllowDefault is set to true by name.
                    yield return Tuple.Create(Contract(a, Unwrap(type)), a.NamedArguments.Any(n => n.MemberName == "AllowDefault" && (bool)n.TypedValue.Value));
                }
            // For an importing constructor, ImportMany parameters are skipped, a parameter without
            // an attribute uses its type as contract, and no parameter is allowed a default.
            foreach (var c in part.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (c.GetCustomAttributesData().Any(a => a.Constructor.DeclaringType.FullName == Mef + "ImportingConstructorAttribute"))
                    foreach (var p in c.GetParameters())
                    {
                        var a = p.GetCustomAttributesData().FirstOrDefault(x => IsA(x.Constructor.DeclaringType, Mef + "ImportAttribute") || IsA(x.Constructor.DeclaringType, Mef + "ImportManyAttribute"));
                        if (a == null || IsA(a.Constructor.DeclaringType, Mef + "ImportAttribute"))
                            yield return Tuple.Create(a == null ? Name(Unwrap(p.ParameterType)) : Contract(a, Unwrap(p.ParameterType)), false);
                    }
        }

        private static IEnumerable<MemberInfo> Members(Type part)
        {
            // Walks the class chain up to, but not including, System.Object; DeclaredOnly yields
            // each member only at its own level, so base members, private ones too, appear once.
            for (var t = part; t != null && t.FullName != "System.Object"; t = t.BaseType)
                foreach (var m in t.GetMembers(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m is PropertyInfo || m is FieldInfo || m is MethodInfo)
                        yield return m;
        }

        private static string Contract(CustomAttributeData attribute, Type memberType)
        {
            var args = attribute.ConstructorArguments;
            // A string argument is the contract name, as in [Import("Measurement.Activate")];
            // failing that, a Type argument gives the contract through Name.
            var name = args.Where(a => a.ArgumentType.FullName == "System.String").Select(a => (string)a.Value).FirstOrDefault();
            if (name != null)
                return name;
            var type = args.Where(a => a.ArgumentType.FullName == "System.Type").Select(a => (Type)a.Value).FirstOrDefault();
            if (type != null)
                return Name(type);
            // Export attributes of Tekla.WPF that name their contract in a constant.
            var constant = attribute.Constructor.DeclaringType.GetField("ContractName");
            // GetRawConstantValue reads the constant from metadata, since fields of a
            // MetadataLoadContext type cannot be read with GetValue; with no constant, the member
            // type is the contract.
            return constant != null ? (string)constant.GetRawConstantValue() : Name(memberType);
        }

        private static Type MemberType(MemberInfo member)
        {
            var property = member as PropertyInfo;
            var field = member as FieldInfo;
            // Anything but a property or field, such as a method, falls back to its declaring
            // type.
            return property != null ? property.PropertyType : field != null ? field.FieldType : member.DeclaringType;
        }

        private static Type Unwrap(Type type)
        {
            // Lazy<T>, Lazy<T, M> and ExportFactory<T> give T; ExportFactory is matched by Name,
            // so any namespace counts. Only one level is removed.
            if (type.IsGenericType && (type.GetGenericTypeDefinition().FullName == "System.Lazy`1" || type.GetGenericTypeDefinition().FullName == "System.Lazy`2" || type.Name == "ExportFactory`1"))
                return type.GetGenericArguments()[0];
            return type;
        }

        private static string Name(Type type)
        {
            // Plain and open generic types use FullName, falling back to Name when FullName is
            // null.
            if (!type.IsGenericType || type.IsGenericTypeDefinition)
                return type.FullName ?? type.Name;
            var definition = type.GetGenericTypeDefinition().FullName;
            // Closed generics are written as Definition(Args); for example Func<int, string> gives
            // System.Func(System.Int32,System.String).
            return definition.Substring(0, definition.IndexOf('`')) + "(" + string.Join(",", type.GetGenericArguments().Select(Name)) + ")";
        }

        private static bool IsA(Type type, string baseName)
        {
            // Compares by full name along the base chain, since types from a MetadataLoadContext
            // never equal the runtime's own types.
            for (var t = type; t != null; t = t.BaseType)
                if (t.FullName == baseName)
                    return true;
            return false;
        }
    }
}
