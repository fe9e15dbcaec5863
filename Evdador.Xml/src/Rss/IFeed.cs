/*
 * Declares an internal interface with one method that saves to a Feed.
 */
using System.Xml;


namespace Evdador.Xml.Rss
{
    interface IFeed
    {
        void Save(Feed feed);
    }
}
