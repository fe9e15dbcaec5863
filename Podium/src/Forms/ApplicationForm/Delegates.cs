/*
 * Delegate shapes for closing, applying a loaded SaveLoadGuiInfo, and showing save or load errors.
 */
using Evdador.Podium.Controller;

namespace Evdador.Podium.Forms.ApplicationForm
{
    delegate void CloseDelegate();
    delegate void LoadGuiInfoDel(SaveLoadGuiInfo guiInfo);
    delegate void ShowErrorMessageBoxDelegate(object sender, Evdador.Podium.Controller.SaveLoadError e);
}
