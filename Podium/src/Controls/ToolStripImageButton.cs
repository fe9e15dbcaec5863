/*
 * Base for tool-strip buttons that switch between an enabled and a disabled image depending on
 * DisabledText. Subclasses supply the two images, and OnDisabledTextChanged picks one. Hover
 * colours and a colour-map entry follow ApplicationColours through its change event, which is
 * subscribed in the constructor and removed in Dispose.
 */
namespace Evdador.Podium.Controls
{
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Evdador.Forms;

/// <summary>
/// Summary description for ToolStripImageButton.
/// </summary>
internal abstract class ToolStripImageButton : ImageButton, IGroupBoxToolStripControl
{
	//--------------------------------------------------------------------------------
	#region Constructors
	public ToolStripImageButton()
	{
		// This handler keeps hover and border colours in step with the application palette.
		ApplicationColours.Instance.ApplicationColoursChanged += 
			new ApplicationColoursChangedEventHandler(this.ApplicationColours_ApplicationColoursChanged);

		// Transparent colours leave only the hover state visibly styled until palette updates
		// arrive.
		this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.BackColor = Color.Transparent;
		this.DisabledBackColor = Color.Transparent;
		this.PressedBackColor = Color.Transparent;
		this.BorderColor = Color.Transparent;
		this.DisabledBorderColor = Color.Transparent;
		this.PressedBorderColor = Color.Transparent;
	}
	#endregion

	//--------------------------------------------------------------------------------
	#region Properties
	[Browsable(false)]
	public bool Enabled
	{ 
		// Enabled is true exactly when DisabledText is null or empty, the same test
		// OnDisabledTextChanged uses.
		get { return (string.IsNullOrEmpty(this.DisabledText)); }
	}
	#endregion

	//--------------------------------------------------------------------------------
	#region Events
	private void ApplicationColours_ApplicationColoursChanged(
		object sender, ApplicationColoursChangedEventArgs e)
	{
		this.OnApplicationColoursChanged(e);
	}

	/// <summary>
	/// Each flag is checked independently, so one event may update both border and tool-strip
	/// colours.
	/// </summary>
	protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
	{
		if (e.ApplicationChanged)
		{
			this.OnUpdateApplicationColours();
		}

		if (e.BorderChanged)
		{
			this.OnUpdateBorderColours();
		}

		if (e.ToolStripChanged)
		{
			this.OnUpdateToolStripColours();
		}
	}

	protected virtual void OnUpdateApplicationColours()
	{
	}

	/// <summary>
	/// Replaces ColorMap with a single entry mapping the fixed key colour to BorderNormal.
	/// </summary>
	protected virtual void OnUpdateBorderColours()
	{
		this.HoverBorderColor = ApplicationColours.Instance.BorderNormal;

		this.ColorMap = new ColorMap[1];

		this.ColorMap[0] = new ColorMap();
		this.ColorMap[0].OldColor = Color.FromArgb(255, 0, 255);
		this.ColorMap[0].NewColor = ApplicationColours.Instance.BorderNormal;
	}

	protected virtual void OnUpdateToolStripColours()
	{
		// The hover border set here replaces the one set by OnUpdateBorderColours when both flags
		// are raised, because this runs after it.
		this.HoverBackColor = ApplicationColours.Instance.ToolStripLight;
		this.HoverBorderColor = ApplicationColours.Instance.ToolStripNormal;
	}

	/// <summary>
	/// The base handler runs first, then the image is swapped to match the new text.
	/// </summary>
	protected override void OnDisabledTextChanged(EventArgs e)
	{
		base.OnDisabledTextChanged(e);

		// handle enabled/disabled image
		if (string.IsNullOrEmpty(this.DisabledText))
		{
			this.SetEnabledImage();
		}
		else
		{
			this.SetDisabledImage();
		}
	}
	#endregion

	//--------------------------------------------------------------------------------
	#region Methods
	protected void SetNormalImageFromByteArray(byte[] imageData)
	{
		// Builds NormalImage from embedded resource bytes through a memory stream.
		MemoryStream imageStream = new MemoryStream(imageData);
		Image image = Image.FromStream(imageStream);
		this.NormalImage = image;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Removing the handler releases the singleton's reference to this button.
			ApplicationColours.Instance.ApplicationColoursChanged -= 
				new ApplicationColoursChangedEventHandler(this.ApplicationColours_ApplicationColoursChanged);
		}

		base.Dispose(disposing);
	}
	#endregion

	//--------------------------------------------------------------------------------
	#region Abstract Methods
	public abstract void SetEnabledImage();

	/// <summary>
	/// Called when DisabledText becomes non-empty.
	/// </summary>
	public abstract void SetDisabledImage();
	#endregion
}
}
