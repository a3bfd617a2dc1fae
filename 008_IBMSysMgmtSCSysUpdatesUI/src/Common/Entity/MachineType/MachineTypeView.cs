using System;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.MachineType
{
    /// <summary>
    /// Row data for one supported machine type: display name, type code and whether updates exist.
    /// </summary>
    public class MachineTypeView
    {
        private string machineTypeName;
        private string machineType;
        private bool hasUpdates;

        /// <summary>
        /// Machine Type Display Name, e.g x3850 M2
        /// </summary>
        public string MachineTypeDisplayName
        {
            get { return machineTypeName; }
            set { machineTypeName = value; }
        }
        /// <summary>
        /// Machine Type, e.g 7141
        /// </summary>
        public string MachineType
        {
            get { return machineType; }
            set { machineType = value; }
        }
        /// <summary>
        /// If this machine has updates or not
        /// </summary>
        public bool HasUpdates
        {
            get { return hasUpdates; }
            set { hasUpdates = value; }
        }
    }
}
