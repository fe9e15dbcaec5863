/*
 * Declares two parameterless predicates so a caller can ask whether playback is running or paused
 * through a delegate instead of a direct reference.
 */
using Evdador.Podium.Forms.ApplicationForm;
using Evdador.DirectShow;
using System.Windows.Forms;
using Evdador.Podium.Properties;
using Evdador.Forms;
using Evdador.Maths;
using Evdador.Podium.Controls;
using Evdador.Media;
using Evdador.IO;
using Evdador.Podium.Controller.Serializable.ProjectBackup;
using Evdador.Media.Encode.Interface;
using Evdador.Podium.Controller.Tools;
using Evdador.Network;
using Evdador.Podium.Forms.Settings;
using Evdador.Podium.Forms.ProgressBar;

namespace Evdador.Podium.Controller
{
    internal delegate bool IsPlaying();
    /// <summary>
    /// Kept separate from IsPlaying, so the two states are queried independently.
    /// </summary>
    internal delegate bool IsPaused();
}
