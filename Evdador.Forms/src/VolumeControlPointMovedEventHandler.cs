/*
 * Declares the handler type for the volume control point moved event.
 */
namespace Evdador.Forms{
	public delegate void VolumeControlPointMovedEventHandler(object sender, VolumeControlPointMovedEventArgs e);
}
