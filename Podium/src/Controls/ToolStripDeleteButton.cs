/*
 * Supplies the enabled and disabled delete images for a tool-strip image button;
 * ToolStripImageButton chooses between them whenever DisabledText changes.
 */
namespace Evdador.Podium.Controls
{
using Evdador.Podium.Properties;

/// <summary>
/// Summary description for ToolStripDeleteButton.
/// </summary>
internal class ToolStripDeleteButton : ToolStripImageButton
{
	//--------------------------------------------------------------------------------
	#region Constructors
	public ToolStripDeleteButton()
	{
	}
	#endregion

	//--------------------------------------------------------------------------------
	#region Methods
	public override void SetEnabledImage()
	{
		// The resource is a byte array, decoded into NormalImage by SetNormalImageFromByteArray.
		this.SetNormalImageFromByteArray(Resources.DeleteEnabled);
	}

	public override void SetDisabledImage()
	{
		this.SetNormalImageFromByteArray(Resources.DeleteDisabled);
	}
	#endregion
}
}
