/*
 * Declares the handler type for the volume control point added event.
 */
using Evdador.DirectShow;
namespace Evdador.Forms{
	public delegate void VolumeControlPointAddedEventHandler(object sender, VolumeControlPointAddedEventArgs e);

	/// <summary>
	/// VolumeControlPointAddedEventArgs
	/// </summary>
	public class VolumeControlPointAddedEventArgs : System.EventArgs
	{
	} // End of VolumeControlPointAddedEventArgs
}
