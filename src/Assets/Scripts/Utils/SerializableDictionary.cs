/*
 * A dictionary that XmlSerializer can write and read: each pair becomes an item element with a
 * key and a value, each written by the serializer of its declared type.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Reads and writes pairs as item elements inside the element that XmlSerializer supplies, each
    /// holding a key element and a value element. Both are handled by two static serializers, built
    /// once per closed generic type and rooted at those names. ReadXml expects the layout that
    /// WriteXml produces.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private static readonly XmlSerializer keySerializer = new XmlSerializer(typeof(TKey), new XmlRootAttribute("key"));
        private static readonly XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue), new XmlRootAttribute("value"));

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // A self-closing element has no end tag, so after consuming it the method returns
            // before the final ReadEndElement would look for one.
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty) return;
            reader.MoveToContent();
            // The loop stops at the first node that is not an item element, normally the outer end
            // tag consumed after it.
            while (reader.NodeType == XmlNodeType.Element && reader.Name == "item")
            {
                reader.ReadStartElement("item");
                reader.MoveToContent();
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.MoveToContent();
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.MoveToContent();
                reader.ReadEndElement();
                reader.MoveToContent();
                // The indexer lets a repeated key overwrite the earlier value instead of throwing,
                // so the last item wins.
                this[key] = value;
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");
                keySerializer.Serialize(writer, pair.Key);
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
            }
        }
    }
}
