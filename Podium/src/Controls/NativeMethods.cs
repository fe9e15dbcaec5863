/*
 * Window message numbers the controls compare against in their message handling.
 */
namespace Evdador.Podium.Controls
{
    internal static class NativeMethods
    {
        /// <summary>
        /// A key was pressed without Alt.
        /// </summary>
        internal const int WM_KEYDOWN = 0x0100;
    }
}
