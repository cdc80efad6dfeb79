/*
 * Board information for a pen, holding its characteristics as key/value string pairs and reporting
 * Type.Pen.
 */
namespace Gardenor.Client.Reviewer.Structure
{
    public class PenInformation : BoardInformation
    {
        /// <summary>
        /// Null until assigned; nothing here keeps keys unique.
        /// </summary>
        public CharacteristicsType[] Characteristics { get; set; }


        public override Type GetInformationType()
        {
            return Type.Pen;
        }

        
        public class CharacteristicsType
        {
            public string Key { get; set; }

            public string Value { get; set; }
        }
    }
}
