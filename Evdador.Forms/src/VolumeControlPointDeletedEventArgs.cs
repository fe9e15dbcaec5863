#region Using Directives
using System;
#endregion
namespace Evdador.Forms
{
    /// <summary>
    /// VolumeControlPointDeletedEventArgs
    /// </summary>
    public class VolumeControlPointDeletedEventArgs : EventArgs
    {
    } // End of VolumeControlPointDeletedEventArgs
}
