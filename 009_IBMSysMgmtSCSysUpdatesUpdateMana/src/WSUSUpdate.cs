/*
 * Carries the data of one update as listed on a WSUS server: identifiers, name, machine type,
 * version, title, manufacturer, architecture and creation date. Every setter except those of
 * IsExpired and IsSelected is internal, so the object is filled inside this assembly, while
 * callers may mark expiry and selection. UpdateView takes its display fields from the first
 * WsusUpdate of a list.
 */
using System;
using Microsoft.UpdateServices.Administration;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    public class WsusUpdate
    {
        #region field

        /// <summary>
        /// Apart from binaryFileExtension these fields have no initializers, so the strings read as
        /// null until set, not empty as in Update.
        /// </summary>
        private string id;
        private string name;
        private string machineType;
        private PackageType packageType;
        private string version;
        private string title;
        private string manufacturer;
        private string guid;
        private Expired isExpired;
        private bool isSelected;
        private string description;
        private string createDate;
        private UpdateArch arch;
        private string binaryFileExtension = "";        
        #endregion

        #region Contructor
        /// <summary>
        /// Leaves every field at its default; the values are filled afterwards through the internal
        /// setters.
        /// </summary>
        public WsusUpdate()
        {
        }
        #endregion

        #region properties
        
        public string ID
        {
            get { return id; }
            internal set { id = value; }
        }
        public string Name
        {
            get { return name; }
            internal set { name = value; }
        }
        public string MachineType
        {
            get { return machineType; }
            internal set { machineType = value; }
        }
        public string Version
        {
            get { return version; }
            internal set { version = value; }
        }
        public PackageType Packagetype
        {
            get { return packageType; }
            internal set { packageType = value; }
        }

        public string Title
        {
            get { return title; }
            internal set { title = value; }
        }
        public string Manufacturer
        {
            get { return manufacturer; }
            internal set { manufacturer = value; }
        }
        /// <summary>
        /// Backed by the guid field, kept separate from ID.
        /// </summary>
        public string PackageId
        {
            get { return guid; }
            internal set { guid = value; }
        }
        public Expired IsExpired
        {
            get { return isExpired; }
            set { isExpired = value; }
        }
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }
        public string Description
        {
            get { return description; }
            internal set { description = value; }
        }
        public string CreateDate
        {
            get { return createDate; }
            internal set { createDate = value; }
        }

        public UpdateArch Arch
        {
            get { return arch; }
            internal set { arch = value; }
        }
        public string BinaryFileExtension
        {
            get { return binaryFileExtension; }
            internal set { binaryFileExtension = value; }
        }

        #endregion
    }
}
