/*
 * Links a product serial number to its board entries, which can mix subtypes.
 */
using System;

namespace Gardenor.Client.Reviewer.Structure
{
    [Serializable]
    public class ProductInformation
    {
        public string ProductSN;

        public BoardInformation[] BoardInformation;
    }
}
