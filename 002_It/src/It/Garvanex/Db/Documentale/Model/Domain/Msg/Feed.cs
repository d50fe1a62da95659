/*
 * Stores a Feeds string against nullable Id and Res values, with no logic of its own.
 */
using System.Xml.Serialization;

namespace It.Garvanex.Db.Documentale.Model.Domain.Msg
{
    public class Feed
    {
        public decimal? Id { get; set; }
        public decimal? Res { get; set; }
        public string Feeds { get; set; }
    }
}
