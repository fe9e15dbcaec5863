/*
 * Declares the handler type for the volume control point deleted event.
 */
namespace Evdador.Forms{
	public delegate void VolumeControlPointDeletedEventHandler(object sender, VolumeControlPointDeletedEventArgs e);
}
