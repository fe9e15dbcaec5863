#region Using Directives
using System;
#endregion
namespace Evdador.Forms
{
 	/// <summary>
 	/// VolumeControlPointMovedEventArgs
 	/// </summary>
    public class VolumeControlPointMovedEventArgs : EventArgs
    {
    } // End of VolumeControlPointMovedEventArgs
}
