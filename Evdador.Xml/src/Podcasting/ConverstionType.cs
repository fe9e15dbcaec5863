/*
 * Lists two conversion modes, one for publishing and one for saving.
 */
namespace Evdador.Xml.Podcasting
{
    #region ConversionType enum
    public enum ConverstionType
    {
        ConvertToPublish,
        ConvertToSave
    }
    #endregion
}
