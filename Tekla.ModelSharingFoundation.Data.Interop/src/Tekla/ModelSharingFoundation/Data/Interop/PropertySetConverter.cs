/*
 * Converts a native custom IFC2X3 property set into a managed Ifc2X3PropertySet. The overloads all
 * share the name FromNative and recurse into each other. A set is read as a list of properties,
 * and each property dispatches on its kind to a single-value or complex converter. A complex
 * property reads its own nested set the same way, so nesting depth follows the native data.
 * Properties of unknown kind are dropped from the lists.
 */
using System;
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data.Primitives;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    internal unsafe partial struct PropertySetConverter
    {
        // ----------------------------------------------------------------------
        public static unsafe Ifc2X3PropertySet FromNative( ImportCommon.IFC2X3_PSet_Custom_s* propertySet )
        {
            // The Guid is passed through as is; only the name, the description and the properties
            // are converted.
            return new Ifc2X3PropertySet( propertySet->Guid,
                    StringConverter.FromNative( propertySet->Name ),
                    StringConverter.FromNative( propertySet->Description ),
                    FromNative( propertySet->Properties )
            );
        }

        // ----------------------------------------------------------------------
        private static unsafe Ifc2X3PropertySingleValue FromNative( char* pName, char* pDescription,
                ImportCommon.IFC2X3PropertySingleValue* propertySingleValue )
        {
            // A null value stays null; the other kinds become string, long, double or Ifc2X3Logical.
            object value = null;
            // The null flag is checked first, so a null property never has its type or value read.
            if (!Module1.IsSingleValueNull( propertySingleValue ))
            {
                // A value type without a case here leaves the value null, just as a null property
                // does.
                switch (Module1.GetSingleValueType( propertySingleValue ))
                {
                    case ImportCommon.IFC2X3PropertySingleValue.ValueType_t.eVT_STRING:
                        value = StringConverter.FromNative( Module1.GetStringValue( propertySingleValue ) );
                        break;
                    case ImportCommon.IFC2X3PropertySingleValue.ValueType_t.eVT_INTEGER:
                        value = Module1.GetIntegerValue( propertySingleValue );
                        break;
                    case ImportCommon.IFC2X3PropertySingleValue.ValueType_t.eVT_REAL:
                        value = Module1.GetRealValue( propertySingleValue );
                        break;
                    case ImportCommon.IFC2X3PropertySingleValue.ValueType_t.eVT_LOGICAL:
                        value = (Ifc2X3Logical)Module1.GetLogicalValue( propertySingleValue );
                        break;
                }
            }

            return new Ifc2X3PropertySingleValue( StringConverter.FromNative( pName ),
                    StringConverter.FromNative( pDescription ), value );
        }

        // ----------------------------------------------------------------------
        private static unsafe object FromNative( ImportCommon.IFC2X3Property* property )
        {
            // Name and description are read from the property itself and handed, together with the
            // inner value, to the converter for that kind.
            ImportCommon.IFC2X3Property.Type_t propertyType = Module1.GetPropertyType( property );

            // Any kind other than simple or complex returns null, which the list builder filters
            // out.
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
            // The nested set is converted first through the same list builder, so a complex
            // property inside a complex property recurses again.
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
                // GetPropertyCount is called again on each loop test; indices run from 0 to the
                // count minus one.
                object property = FromNative( Module1.GetPropertyAt( propertySet, index ) );
                // Skipped entries make the list shorter than the native count: three properties,
                // one of unknown kind, give two entries in their native order.
                if (property != null)
                    list_properties.Add( property );
            }

            return list_properties;
        }
    }
}
