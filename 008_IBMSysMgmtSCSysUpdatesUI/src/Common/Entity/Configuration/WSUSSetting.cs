/*
 * Holds update-server settings as plain data that XmlSerializer reads and writes as attributes of
 * one element, each property mapped to an attribute of the same name. Getters and setters only
 * return or store their backing fields, with no checks.
 */
using System.Xml.Serialization;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration
{
    public class WSUSSetting
    {
        /// <summary>
        /// These fields stay false or null until set, and an attribute missing from the XML leaves
        /// its field at that default.
        /// </summary>
        private bool _bLocalUpdateServer;
        private bool _bUseSSL;
        private string _Name;
        private string _Port;
        private string _SigningCertificate;

        [XmlAttribute(AttributeName = "bLocalUpdateServer")]
        public bool bLocalUpdateServer
        {
            get
            {
                return _bLocalUpdateServer;
            }
            set
            {
                _bLocalUpdateServer = value;
            }
        }

        /// <summary>
        /// The attribute text must parse as an XML boolean, such as true or false, or
        /// deserialization fails.
        /// </summary>
        [XmlAttribute(AttributeName = "bUseSSL")]
        public bool bUseSSL
        {
            get
            {
                return _bUseSSL;
            }
            set
            {
                _bUseSSL = value;
            }
        }

        [XmlAttribute(AttributeName = "Name")]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// Port is a string, so any text is accepted here and no numeric range is checked.
        /// </summary>
        [XmlAttribute(AttributeName = "Port")]
        public string Port
        {
            get
            {
                return _Port;
            }
            set
            {
                _Port = value;
            }
        }

        [XmlAttribute(AttributeName = "SigningCertificate")]
        public string SigningCertificate
        {
            get
            {
                return _SigningCertificate;
            }
            set
            {
                _SigningCertificate = value;
            }
        }
    }
}
