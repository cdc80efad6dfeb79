/*
 * Holds small converters that map a primitive to something shown in the UI: an author name, an
 * image, a display name, a view, or a reference's file name or location. All but the author
 * converter follow one pattern: ask the imported provider set for the first provider that accepts
 * the value, then delegate to it, falling back to null or an empty string. The author converter
 * instead looks up the owner through the imported project data.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows;

using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.UserInterface;
using Tekla.Reviewer.UserInterface.Contracts;

namespace Tekla.Reviewer.UserInterface.Converters
{
    /// <summary>
    /// Acts as a WPF value converter from Primitive to string. The project data must have been
    /// imported by composition before Convert runs.
    /// </summary>
    [Export(typeof(ConvertPrimitiveToAuthor))]
    [ValueConversion(typeof (Primitive), typeof (string))]
    class ConvertPrimitiveToAuthor : Tekla.WPF.Converters.ValueConverter<Primitive, string>
    {
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        public override string Convert(Primitive value, object parameter, CultureInfo culture)
        {
            Person author = Extensions.GetOwner(ProjectData, value);
            // A primitive with no owner yields an empty string, so bound text shows blank instead
            // of null.
            return author == null ? string.Empty : author.DisplayName;
        }
    }

    [Export(typeof(ConvertPrimitiveToImage))]
    class ConvertPrimitiveToImage : ConvertPrimitiveTo<BitmapSource>
    {
        [ImportMany(typeof(IImageProvider))]
        public System.Collections.Generic.IEnumerable<IImageProvider> ImageProviders { get; set; }

        public override BitmapSource Convert(object value)
        {
            // Uses the same rule as the project bitmap converter: the first accepting image
            // provider wins, or null is returned when none accepts.
            IImageProvider provider = ImageProviders.FirstOrDefault(i => i.CanProvideImage(value));
            return provider == null ? null : provider.GetImage(value);
        }
    }

    [Export(typeof(ConvertPrimitiveToName))]
    class ConvertPrimitiveToName : ConvertPrimitiveTo<string>
    {
        [ImportMany(typeof(IPrimitiveInfoProvider))]
        public System.Collections.Generic.IEnumerable<IPrimitiveInfoProvider> PrimitiveInfoProviders { get; set; }

        public override string Convert(object value)
        {
            IPrimitiveInfoProvider provider = PrimitiveInfoProviders.FirstOrDefault(i => i.CanProvideInfo(value));
            // Names fall back to an empty string rather than null, so text bindings stay blank for
            // unsupported values.
            return provider == null ? string.Empty : provider.GetName(value);
        }
    }

    [Export(typeof(ConvertPrimitiveToView))]
    class ConvertPrimitiveToView : ConvertPrimitiveTo<UIElement>
    {
        [ImportMany(typeof(IPrimitiveViewProvider))]
        public System.Collections.Generic.IEnumerable<IPrimitiveViewProvider> PrimitiveViewProviders { get; set; }

        public override UIElement Convert(object value)
        {
            // Returns null when no view provider accepts the value, which leaves the host with no
            // view.
            IPrimitiveViewProvider provider = PrimitiveViewProviders.FirstOrDefault(i => i.CanProvideView(value));
            if (provider != null)
            {
                return provider.GetView(value);
            }
            return null;
        }
    }

    /// <summary>
    /// Converter for file name from reference primitive.
    /// </summary>
    [Export(typeof(ConvertReferencePrimitiveToFileName))]
    class ConvertReferencePrimitiveToFileName : ConvertPrimitiveTo<string>
    {
        /// <summary>
        /// Imports the same provider contract as the location converter below. Both pick the first
        /// provider whose CanProvideInfo accepts the value.
        /// </summary>
        [ImportMany(typeof(IReferencePrimitiveInfoProvider))]
        public System.Collections.Generic.IEnumerable<IReferencePrimitiveInfoProvider> ReferencePrimitiveInfoProviders { get; set; }

        public override string Convert(object value)
        {
            IReferencePrimitiveInfoProvider provider = ReferencePrimitiveInfoProviders.FirstOrDefault(i => i.CanProvideInfo(value));
            // Unsupported values give an empty string instead of null.
            return provider == null ? string.Empty : provider.GetFileName(value);
        }
    }

    /// <summary>
    /// Converter for location from reference primitive.
    /// </summary>
    [Export(typeof(ConvertReferencePrimitiveToLocation))]
    class ConvertReferencePrimitiveToLocation : ConvertPrimitiveTo<string>
    {
        [ImportMany(typeof(IReferencePrimitiveInfoProvider))]
        public System.Collections.Generic.IEnumerable<IReferencePrimitiveInfoProvider> PrimitiveInfoProviders { get; set; }

        public override string Convert(object value)
        {
            IReferencePrimitiveInfoProvider provider = PrimitiveInfoProviders.FirstOrDefault(i => i.CanProvideInfo(value));
            // Returns the provider's full location string, or an empty string when no provider
            // accepts the value.
            return provider == null ? string.Empty : provider.GetLocation(value);
        }
    }
}
