#region Using Directives
using System.Collections;
using System.Windows.Forms.Design;
#endregion
namespace Evdador.Forms
{
    internal class RoundTextButtonDesigner : TextButtonDesigner
    {
        protected override void PreFilterProperties(IDictionary properties)
        {
            // This override is PreFilterProperties, and it calls the base PreFilterProperties.
            base.PreFilterProperties(properties);
        }
    }
}
