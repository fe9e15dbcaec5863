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
            // This override is PreFilterProperties, but it calls the base PostFilterProperties.
            base.PostFilterProperties(properties);
        }
    }
}
