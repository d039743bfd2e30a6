/*
 * Defines the classes that XmlSerializer maps the voice string XML onto. The root element
 * ElnerioVoiceStrings holds repeated Message elements. Each Message has Language and Identifier
 * child elements and repeated Segment elements. A segment carries Type, Prefix and Postfix as
 * child elements and its index as an attribute.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// The root element lies in the empty namespace and, like the other classes here, is marked as
    /// an anonymous type for schema purposes.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ElnerioVoiceStrings
    {

        private ElnerioVoiceStringsMessage[] messageField;

        /// <summary>
        /// Each Message element directly under the root becomes one array entry, with no wrapping
        /// element around the list.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Message")]
        public ElnerioVoiceStringsMessage[] Message
        {
            get
            {
                return this.messageField;
            }
            set
            {
                this.messageField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ElnerioVoiceStringsMessage
    {

        private string languageField;

        private string identifierField;

        private ElnerioVoiceStringsMessageSegment[] segmentField;

        /// <summary>
        /// Having no XML attributes, Language and Identifier are read and written as child
        /// elements, not as attributes.
        /// </summary>
        public string Language
        {
            get
            {
                return this.languageField;
            }
            set
            {
                this.languageField = value;
            }
        }

        public string Identifier
        {
            get
            {
                return this.identifierField;
            }
            set
            {
                this.identifierField = value;
            }
        }

        /// <summary>
        /// Segments repeat directly inside the Message element and are kept in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Segment")]
        public ElnerioVoiceStringsMessageSegment[] Segment
        {
            get
            {
                return this.segmentField;
            }
            set
            {
                this.segmentField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ElnerioVoiceStringsMessageSegment
    {

        private string typeField;

        private string prefixField;

        private string postfixField;

        private byte indexField;

        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        public string Prefix
        {
            get
            {
                return this.prefixField;
            }
            set
            {
                this.prefixField = value;
            }
        }

        public string Postfix
        {
            get
            {
                return this.postfixField;
            }
            set
            {
                this.postfixField = value;
            }
        }

        /// <summary>
        /// The only XML attribute in this structure, written in lower case; as a byte it takes
        /// values from 0 to 255, and the serializer rejects any other value.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte index
        {
            get
            {
                return this.indexField;
            }
            set
            {
                this.indexField = value;
            }
        }
    }
}
