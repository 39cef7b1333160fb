using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Cynerix.iM2.Dal
{
    /// <summary>
    /// A query built on a client, as it travels to the data layer: the include paths and the query expression
    /// in the XML form of <see cref="Serializer"/>.
    /// </summary>
    [DataContract]
    public class ClientQuery
    {
        public ClientQuery(List<string> includeList, XElement xmlExpression)
        {
            IncludeList = includeList;
            XmlExpression = xmlExpression;
        }

        [DataMember]
        public List<string> IncludeList { get; private set; }

        [DataMember]
        public XElement XmlExpression { get; private set; }
    }
}
