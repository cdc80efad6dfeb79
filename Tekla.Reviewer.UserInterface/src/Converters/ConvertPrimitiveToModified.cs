/*
 * Turns a primitive into the text of its modification time, using the first imported info provider
 * that accepts the value. When no provider accepts it, the current UTC time is shown instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.UserInterface.Contracts;

namespace Tekla.Reviewer.UserInterface.Converters
{
    [Export(typeof (ConvertPrimitiveToModified))]
    internal class ConvertPrimitiveToModified : ConvertPrimitiveTo<string>
    {
        #region ConvertedValue

        public override string Convert(object value)
        {
            var infoProvider = this.PrimitiveInfoProviders.FirstOrDefault(i => i.CanProvideInfo(value));
            if (infoProvider != null)
            {
                DateTime modified = infoProvider.GetModified(value);
                // Formatted with the current culture's default date and time pattern.
                return modified.ToString();
            }
            
            return DateTime.UtcNow.ToString();
        }        

        #endregion

        /// <summary>
        /// Filled by MEF with every exported IPrimitiveInfoProvider, and searched in the order MEF
        /// supplies them.
        /// </summary>
        [ImportMany(typeof(IPrimitiveInfoProvider))]
        public IEnumerable<IPrimitiveInfoProvider> PrimitiveInfoProviders { get; set; }
    }
}
