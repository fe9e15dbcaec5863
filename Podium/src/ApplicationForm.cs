/*
 * Declares the handler signature for notifications that the application colours changed, carrying
 * ApplicationColoursChangedEventArgs.
 */
using System.Windows.Forms;
using Evdador.DirectShow;
using Evdador.Forms;
using Evdador.Forms.Properties;
using Evdador.IO;
using Evdador.Maths;
using Evdador.Media;
using Evdador.Media.Encode.Interface;
using Evdador.Network;
using Evdador.Podium.Controller.Serializable.ProjectBackup;
using Evdador.Podium.Controls;
using Evdador.Podium.Forms.Settings;
using Evdador.Runtime;
using System.Reflection.Emit;

namespace Evdador.Podium
{
    /// <summary>
    /// Public, so subscribers in other assemblies can use this signature too.
    /// </summary>
    public delegate void ApplicationColoursChangedEventHandler(object sender, ApplicationColoursChangedEventArgs e);
}
