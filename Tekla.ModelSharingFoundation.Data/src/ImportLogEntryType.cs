using System;

namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible types for import log entries.
	/// </summary>
	public enum ImportLogEntryType {
		/// <summary>
		/// Invalid type used.
		/// </summary>
		InvalidTypeUsed = 0,
		/// <summary>
		/// Invalid IFC value.
		/// </summary>
		InvalidIfcValue = 1,
		/// <summary>
		/// Invalid geometric item.
		/// </summary>
		InvalidGeometricItem = 2,
		/// <summary>
		/// Invalid parametric object.
		/// </summary>
		InvalidParametricObject = 3,
		/// <summary>
		/// Invalid transformation.
		/// </summary>
		InvalidTransformation = 4,
		/// <summary>
		/// Invalid IFC placement.
		/// </summary>
		InvalidIfcPlacement = 5,
		/// <summary>
		/// Agreement violation.
		/// </summary>
		AgreementViolation = 6,
		/// <summary>
		/// Unsupported IFC type.
		/// </summary>
		UnsupportedIfcType = 7,
		/// <summary>
		/// Unsupported IFC value.
		/// </summary>
		UnsupportedIfcValue = 8,
		/// <summary>
		/// Unsupported operation.
		/// </summary>
		UnsupportedOperation = 9,
		/// <summary>
		/// Required value missing.
		/// </summary>
		RequiredValueMissing = 10,
		/// <summary>
		/// Unhandled property set.
		/// </summary>
		UnhandledPropertySet = 11,
		/// <summary>
		/// Boolean solid operation error.
		/// </summary>
		BooleanSolidOperationError = 12,
		/// <summary>
		/// Too much nesting.
		/// </summary>
		TooMuchNesting = 13,
		/// <summary>
		/// IFC entity not read.
		/// </summary>
		IfcEntityNotRead = 14,
		/// <summary>
		/// Critical error.
		/// </summary>
		CriticalError = 15,
		/// <summary>
		/// Internal error.
		/// </summary>
		InternalError = 16,
		/// <summary>
		/// Internal limit error.
		/// </summary>
		InternalLimitError = 17,
		/// <summary>
		/// Parser error.
		/// </summary>
		ParserError = 18,
		/// <summary>
		/// No error.
		/// </summary>
		NoError = 19,
		BadStreamClass = 20,
		BadStreamVersion = 21,
		StreamTooOld = 22,
		StreamTooNew = 23,
		InvalidPointer = 24,
		InvalidColor = 25,
		InvalidTransparency = 26,
		InvalidNormal = 27,
		InvalidLocation = 28,
		InvalidOrientation = 29,
		InvalidMaterial = 30,
		InvalidTexture = 31,
		InvalidWireNode = 32,
		InvalidNumber = 33,
		TrimmedString = 34,
		IncompleteCache = 35,
		FacetCacheAbused = 36,
		InvalidSessionId = 37,
		InvalidData = 38,
		Undefined = 39
	}
}
