/*
 * Compiles C# snippets given in XAML into delegates at runtime. Compiler<TDelegate> holds a
 * signature and a body template and caches one delegate per snippet text. On a cache miss it calls
 * Compiler.Compile, which wraps the body in a uniquely named static class and compiles it in
 * memory against a fixed set of framework assemblies. Compile then logs any diagnostics and
 * returns the delegate, or null.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Xaml;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CSharp;
using Microsoft.CSharp.RuntimeBinder;

namespace Tekla.WPF.Code
{
    internal static class Compiler
    {
        private static readonly CompilerParameters CompilerParameters;

        private static readonly CSharpCodeProvider CodeProvider = new CSharpCodeProvider();

        private static int _identifierCount;

        static Compiler()
        {
            // Each type here stands for an assembly the generated code may use, and their
            // locations become the compiler's references.
            Type[] referencedTypes = new Type[]
            {
                typeof(Uri),
                typeof(XmlDocument),
                typeof(XDocument),
                typeof(DynamicObject),
                typeof(RuntimeBinderException),
                typeof(XamlLanguage),
                typeof(DependencyObject),
                typeof(FrameworkElement),
                typeof(UIElement),
            };
            var referencedAssemblies = Array.ConvertAll(referencedTypes, type => type.Assembly.GetReferencePath());
            CompilerParameters = new CompilerParameters(referencedAssemblies)
            {
                CompilerOptions = "/optimize",
                GenerateExecutable = false,
                GenerateInMemory = true,
                WarningLevel = 4,
            };
        }

        public static TDelegate Compile<TDelegate>(object origin, string signature, string methodBody, string snippet) where TDelegate : class
        {
            // Doubled braces are literal braces for string.Format. {0} is the class name, {1} the
            // method signature and {2} the formatted body.
            const string classTemplate = @"
                using System;
                using System.Collections.Generic;
                using System.ComponentModel;
                using System.Globalization;
                using System.Linq;
                using System.Text;
                using System.Windows;
                using System.Xml;
                using System.Xml.Linq;

                public static class {0} {{
                    public static {1} {{
                        {2}
                    }}
                }}";

            // The snippet goes into methodBody as a format argument, so braces inside the snippet
            // are not read as placeholders.
            string compilationUnit = string.Format(classTemplate, NewIdentifier(), signature, string.Format(methodBody, snippet));
            CodeSnippetCompileUnit codeSnippet = new CodeSnippetCompileUnit(compilationUnit);
            var compilerResults = CodeProvider.CompileAssemblyFromDom(CompilerParameters, codeSnippet);
            // Warnings alone still yield a delegate; only errors make the result null.
            if (compilerResults.Errors.Count > 0)
            {
                foreach (var line in snippet.Split('\n'))
                    DebugOutput.WriteLine(origin, line);
                foreach (CompilerError error in compilerResults.Errors)
                {
                    if (error.IsWarning)
                        DebugOutput.WriteLine(origin, "Compiler warning: {0}", error.ErrorText);
                    else
                        DebugOutput.WriteLine(origin, "Compiler error: {0}", error.ErrorText);
                }
            }
            // GetSnippetMethod relies on the template producing exactly one exported type with one
            // public static method.
            return compilerResults.Errors.HasErrors ? null : compilerResults.CompiledAssembly.GetSnippetMethod().AsDelegate<TDelegate>();
        }

        private static string NewIdentifier()
        {
            // For example, ticks whose low 16 bits are 0x1A2B and a counter that reaches 3 give
            // XamlCode_1A2B_3. The interlocked counter keeps names distinct within the process.
            return string.Format("XamlCode_{0:X}_{1:X}", DateTime.Now.Ticks & 0xFFFF, System.Threading.Interlocked.Increment(ref _identifierCount));
        }
    } 

    public sealed class Compiler<TDelegate> where TDelegate : class
    {
        private readonly ConcurrentDictionary<string, TDelegate> compiledSnippets = new ConcurrentDictionary<string, TDelegate>();

        public string Signature { get; set; }

        public string MethodBody { get; set; }

        public TDelegate Compile(object origin, string snippet)
        {
            // A blank snippet, signature or body returns null without compiling or caching
            // anything.
            if (string.IsNullOrWhiteSpace(snippet) || string.IsNullOrWhiteSpace(Signature) || string.IsNullOrWhiteSpace(MethodBody))
                return null;
            // A failed compile stores null, so the same faulty snippet is not recompiled. Under
            // concurrency GetOrAdd may run the factory more than once but keeps a single result.
            return compiledSnippets.GetOrAdd(snippet, code => Compiler.Compile<TDelegate>(origin, Signature, MethodBody, code));
        }
    }
}
