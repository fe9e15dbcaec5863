/*
 * Declares the streaming XML Save and Load pair that ChapterCollection implements to write and
 * read itself.
 */
using System.Xml;

namespace Evdador.Xml.Podcasting
{
    #region IPodcastingItem serialising interface
    interface IPodcastingItem
    {
        void Save(XmlTextWriter xmlTextWriter);
        void Load(XmlTextReader xmlTextReader);
    }
    #endregion
}
