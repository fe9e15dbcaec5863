/*
 * Delegate shapes for saving and loading interface layout: SaveGuiInfoHandler returns the
 * SaveLoadGuiInfo type that LoadGuiInfoHandler takes.
 */
using Evdador.DirectShow;
using Evdador.Forms;
using Evdador.Maths;
using Evdador.Podium.Forms.ApplicationForm;
using System.Windows.Forms;
using Evdador.Podium.Controls;
using Evdador.Podium.Forms.ProgressBar;

namespace Evdador.Podium.Controller
{
    internal delegate SaveLoadGuiInfo SaveGuiInfoHandler();
    internal delegate void LoadGuiInfoHandler(SaveLoadGuiInfo guiInfo);
    /// <summary>
    /// Has the same signature as ShowErrorMessageBoxDelegate, so either delegate can wrap the same
    /// method.
    /// </summary>
    internal delegate void LoadSaveErrorHandler(object sender, SaveLoadError e);
}
