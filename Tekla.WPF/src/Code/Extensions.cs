namespace Tekla.WPF.Code
{
    using System;
    using System.Reflection;
    using System.Windows.Threading;

    internal static class Extensions
    {
        /// <summary>
        /// Converts the <c>EscapedCodeBase</c> value of the <c>System.Reflection.Assembly</c> to an absolute path.
        /// </summary>
        /// <param name="assembly">Specifies the <c>System.Reflection.Assembly</c> to convert.</param>
        /// <returns>Returns the <c>EscapedCodeBase</c> value when it can be converted to an absolute path. Otherwise <c>null</c>.</returns>
        public static string GetReferencePath(this Assembly assembly)
        {
            // Returns null for a code base that is not an absolute URI; that null is then passed
            // as a reference.
            if (Uri.TryCreate(assembly.EscapedCodeBase, UriKind.Absolute, out Uri uri))
                return uri.LocalPath;
            return null;
        }

        /// <summary>
        /// Gets a method info for a compiler-generated snippet method.
        /// </summary>
        /// <param name="assembly">Specifies the compiled assembly that contains the generated class.</param>
        /// <returns>Returns the method info of an exported method in the generated class.</returns>
        /// <remarks>
        /// The compiler-generated class is supposed to have a single exported type - a static class containing a single static method.
        /// </remarks>
        public static MethodInfo GetSnippetMethod(this Assembly assembly)
        {
            // Throws when the assembly does not hold exactly one exported type with exactly one
            // public static method.
            return System.Linq.Enumerable.Single(System.Linq.Enumerable.Single(assembly.GetExportedTypes()).GetMethods(BindingFlags.Static | BindingFlags.Public));
        }

        /// <summary>
        /// Creates a delegate for the provided method info.
        /// </summary>
        /// <typeparam name="TDelegate">Specifies the type of the delegate to create.</typeparam>
        /// <param name="methodInfo">Specifies the method info to convert to a delegate.</param>
        /// <returns>Returns a delegate for the method info. Returns <c>null</c> when the type conversion fails.</returns>
        public static TDelegate AsDelegate<TDelegate>(this MethodInfo methodInfo) where TDelegate : class
        {
            if (methodInfo != null)
                return Delegate.CreateDelegate(typeof(TDelegate), null, methodInfo) as TDelegate;
            return null;
        }
    }
}
