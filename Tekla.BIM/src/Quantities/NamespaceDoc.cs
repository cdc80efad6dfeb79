namespace Tekla.BIM.Quantities
{
    #region NamespaceDoc

    /// <summary>
    /// <see cref="Tekla.BIM.Quantities"/> namespace documentation.
    /// </summary>
    /// <content>
    /// <h1>Introduction</h1>
    /// Namespace <see cref="Tekla.BIM.Quantities"/> represents the quantities used in Tekla BIM.
    /// <h1>Usages</h1>
    /// Some examples how to use quantities:
    /// <h2>Parsing quantity values</h2>
    /// If content to be parses uses culture invariant formatting (dot as a decimal separator) then:
    /// <code lang="cs">
    /// var lengthText = "123" ; // For example from a text file.
    /// var lengthUnit = LengthUnit.Meter ;
    /// Length length ;
    /// var status = Length.TryParse( lengthText, out length, lengthUnit ) ;
    /// if( status == QuantityParseStatus.Success )
    /// {
    ///     // The length is 123 meters.
    ///     System.Diagnostics.Debug.WriteLine( "Success: "+ length ) ; // Writes "Success: 123 m"
    /// }
    /// else
    /// {
    ///     // Failed to parse length. 
    ///     System.Diagnostics.Debug.WriteLine( "Failed : "+ lengthText ) ;
    /// }
    /// </code>
    /// If content to be parses uses formatting with the same culture of current culture (culture specific thousand and decimal separators) then:
    /// <code lang="cs">
    /// var lengthText = "123.456" ; // For example from user interface.
    /// var lengthUnit = LengthUnit.Meter ;
    /// var lengthCulture = CultureInfo.CurrentCulture;
    /// Length length ;
    /// var status = Length.TryParse( lengthText, out length, lengthUnit, lengthCulture ) ;
    /// if( status == QuantityParseStatus.Success )
    /// {
    ///     // The length is 123.456 meters.
    ///     System.Diagnostics.Debug.WriteLine( "Success: "+ length ) ; // Writes "Success: 123.456 m"
    /// }
    /// else
    /// {
    ///     // Failed to parse length. 
    ///     System.Diagnostics.Debug.WriteLine( "Failed : "+ lengthText ) ;
    /// }
    /// </code>
    /// 
    /// See also 
    /// <list type="bullet">
    /// <item>
    /// <description><see cref="Length.TryParse(string, out Tekla.BIM.Quantities.Length)"/></description>
    /// </item>
    /// </list>
    /// </content>
    internal class NamespaceDoc
    {
    }

    #endregion
}
