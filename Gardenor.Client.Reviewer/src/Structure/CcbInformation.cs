/*
 * CCB board record that adds no fields and reports its type as Ccb.
 */
using System;
using System.Xml.Serialization;
using Gardenor.Otd;

namespace Gardenor.Client.Reviewer.Structure
{
    public class CcbInformation : BoardInformation
    {
        public override Type GetInformationType()
        {
            return Type.Ccb;
        }
    }
}
