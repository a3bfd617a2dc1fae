/*
 * Holds outbound connection settings as XML attributes for XmlSerializer: a status number, host,
 * port, an authentication flag, a user name and a password. The password is kept in plain form in
 * a private field. The serialized Password property converts through ProtectData in both
 * directions, so the XML holds Base64 text. GetPassword and SetPassword read and write the plain
 * value directly, with no conversion.
 */
using System.Xml.Serialization;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration
{
    public class OutBoundConnectivity
    {
        /// <summary>
        /// Stays 1 unless the XML supplies an InternetStatus attribute.
        /// </summary>
        private int _internetStatus = 1;

        [XmlAttribute("InternetStatus")]
        public int InternetStatus
        {
            get { return _internetStatus; }
            set { _internetStatus = value; }
        }
        private string _hostname;
        [XmlAttribute("HostName")]
        public string HostName
        {
            get { return _hostname; }
            set { _hostname = value; }
        }
        private string _port;
        [XmlAttribute("Port")]
        public string Port
        {
            get { return _port; }
            set { _port = value; }
        }
        private bool _bAuthenticate;
        [XmlAttribute("bAuthenticate")]
        public bool bAuthenticate
        {
            get { return _bAuthenticate; }
            set { _bAuthenticate = value; }
        }
        private string _username;
        [XmlAttribute("UserName")]
        public string UserName
        {
            get { return _username; }
            set { _username = value; }
        }
        private string _password;
        [XmlAttribute("Password")]
        public string Password
        {
            // Example: a stored value of "ab" serializes as "YWI="; a null field makes Protect
            // catch the exception and return an empty string.
            get { return ProtectData.Protect(_password); }
            set
            {
                // Input that is not valid Base64 is stored as an empty string instead of throwing.
                _password = ProtectData.unProtect(value);
            }
        }

        public string GetPassword()
        {
            return _password;
        }
        public void SetPassword(string pw)
        {
            _password = pw;
        }

    }
}
