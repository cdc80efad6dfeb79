using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    [CompilerGenerated]
    [DebuggerNonUserCode]
    [GeneratedCode( "System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0" )]
    internal class Resources
    {
        internal Resources() { }

        [EditorBrowsable( EditorBrowsableState.Advanced )]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if ( object.ReferenceEquals( resourceMan, null ) )
                {
                    var manager = new ResourceManager( "Tekla.Properties.Resources", typeof( Resources ).Assembly );
                    resourceMan = manager;
                }

                return resourceMan;
            }
        }

        [EditorBrowsable( EditorBrowsableState.Advanced )]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }

            set { resourceCulture = value; }
        }

        internal static Bitmap ConflictMarkBlue
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkBlue", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkBlueHighlighted
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkBlueHighlighted", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkBlueSelected
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkBlueSelected", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkGray
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkGray", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkGrayHighlighted
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkGrayHighlighted", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkGraySelected
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkGraySelected", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkGreen
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkGreen", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkGreenHighlighted
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkGreenHighlighted", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkGreenSelected
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkGreenSelected", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkOrange
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkOrange", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkOrangeHighlighted
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkOrangeHighlighted", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkOrangeSelected
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkOrangeSelected", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkRed
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkRed", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkRedHighlighted
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkRedHighlighted", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkRedSelected
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkRedSelected", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkYellow
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkYellow", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkYellowHighlighted
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkYellowHighlighted", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ConflictMarkYellowSelected
        {
            get
            {
                var obj = ResourceManager.GetObject( "ConflictMarkYellowSelected", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap Crosshair
        {
            get
            {
                var obj = ResourceManager.GetObject( "Crosshair", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairAdd
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairAdd", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairAddDisabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairAddDisabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairArea
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairArea", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairAreaAdd
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairAreaAdd", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairAreaAddDisabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairAreaAddDisabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairAreaDisabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairAreaDisabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairAreaExclusiveor
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairAreaExclusiveor", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairAreaSubtract
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairAreaSubtract", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairAreaSubtractDisabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairAreaSubtractDisabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairDisabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairDisabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairExclusiveor
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairExclusiveor", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairExclusiveorDisabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairExclusiveorDisabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairMeasure
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairMeasure", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairMeasureDisabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairMeasureDisabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairSection
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairSection", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairSectionDisabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairSectionDisabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairSubtract
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairSubtract", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap CrosshairSubtractDisabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "CrosshairSubtractDisabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap DocumentMark
        {
            get
            {
                var obj = ResourceManager.GetObject( "DocumentMark", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap DocumentMarkHighlighted
        {
            get
            {
                var obj = ResourceManager.GetObject( "DocumentMarkHighlighted", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap DocumentMarkSelected
        {
            get
            {
                var obj = ResourceManager.GetObject( "DocumentMarkSelected", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap Hand
        {
            get
            {
                var obj = ResourceManager.GetObject( "Hand", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap HandDragging
        {
            get
            {
                var obj = ResourceManager.GetObject( "HandDragging", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap LookAround
        {
            get
            {
                var obj = ResourceManager.GetObject( "LookAround", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap NoteMark
        {
            get
            {
                var obj = ResourceManager.GetObject( "NoteMark", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap NoteMarkHighlighted
        {
            get
            {
                var obj = ResourceManager.GetObject( "NoteMarkHighlighted", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap NoteMarkSelected
        {
            get
            {
                var obj = ResourceManager.GetObject( "NoteMarkSelected", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap Orbit
        {
            get
            {
                var obj = ResourceManager.GetObject( "Orbit", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap RedFlag
        {
            get
            {
                var obj = ResourceManager.GetObject( "RedFlag", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap RedlineDisabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "RedlineDisabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap RedlineEnabled
        {
            get
            {
                var obj = ResourceManager.GetObject( "RedlineEnabled", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap TolerationMark
        {
            get
            {
                var obj = ResourceManager.GetObject( "TolerationMark", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ZoomIn
        {
            get
            {
                var obj = ResourceManager.GetObject( "ZoomIn", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        internal static Bitmap ZoomOut
        {
            get
            {
                var obj = ResourceManager.GetObject( "ZoomOut", resourceCulture );
                return ( ( Bitmap )( obj ) );
            }
        }

        static ResourceManager resourceMan;
        static CultureInfo resourceCulture;
    }
}
