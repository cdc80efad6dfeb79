using System;
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data.Primitives;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    internal unsafe partial struct PropertySetConverter
    {
        // ----------------------------------------------------------------------
        private static unsafe object FromNative( ImportCommon.IFC2X3Property* property )
        {
            // Only simple and complex kinds are converted; any other kind yields null, which the
            // set converter drops.
            ImportCommon.IFC2X3Property.Type_t propertyType = Module1.GetPropertyType( property );

            return propertyType == ImportCommon.IFC2X3Property.Type_t.eType_SIMPLE
                    ? (object)FromNative( Module1.GetPropertyName( property ),
                            Module1.GetPropertyDescription( property ),
                            Module1.GetSingleValueProperty( property )
                    )
                    : propertyType == ImportCommon.IFC2X3Property.Type_t.eType_COMPLEX
                    ? FromNative( Module1.GetPropertyName( property ),
                            Module1.GetPropertyDescription( property ),
                            Module1.GetComplexProperty( property )
                    )
                    : null;
        }

        // ----------------------------------------------------------------------
        private static unsafe Ifc2X3ComplexProperty FromNative( char* pName, char* pDescription,
                ImportCommon.IFC2X3PropertyComplex* propertyComplex )
        {
            // A complex property holds a nested property set, so conversion recurses through the
            // set converter and can descend to any depth.
            List<object> list_properties = FromNative( Module1.GetComplexPropertySet( propertyComplex ) );

            return new Ifc2X3ComplexProperty(
                    StringConverter.FromNative( pName ),
                    StringConverter.FromNative( pDescription ),
                    StringConverter.FromNative( Module1.GetComplexPropertyName( propertyComplex ) ),
                    list_properties
            );
        }

        // ----------------------------------------------------------------------
        private static unsafe List<object> FromNative(
                ImportCommon.IFC2X3PropertySet* propertySet
        )
        {
            // An empty native set gives an empty list, never null.
            List<object> list_properties = new List<object>();

            // -- Convert all entries
            for (uint index = 0; index < Module1.GetPropertyCount( propertySet ); ++index)
            {
                // Null means a property kind with no managed counterpart; skipping it keeps the
                // list free of nulls, so its count may be lower than the native count.
                object property = FromNative( Module1.GetPropertyAt( propertySet, index ) );
                if (property != null)
                    list_properties.Add( property );
            }

            return list_properties;
        }
    }
}
