/*
 * Keeps the managed machine types, each a machine type with its product family, and names the XML
 * file it is saved in. The XmlSerializer attributes shape that file as a ManagedSystems element of
 * ManagedSystem elements, with MachineType and ProductFamily as attributes. Entries are added at
 * the end and removed by list position.
 */
namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Xml.Serialization;

    /// <summary>
    /// The machine types the user manages, stored in ManagedSystemList.xml beside the program.
    /// </summary>
    public class ManagedSystemList : IPersistence
    {
        public class ManagedSystem
        {
            private string _machineType;
            private string _productFamily;

            [XmlAttribute("MachineType")]
            public string MachineType
            {
                get { return _machineType; }
                set { _machineType = value; }
            }

            [XmlAttribute("ProductFamily")]
            public string ProductFamily
            {
                get { return _productFamily; }
                set { _productFamily = value; }
            }
        }

        /// <summary>
        /// Starts as an empty list, so a new object can take entries at once; the setter replaces
        /// it on deserialization.
        /// </summary>
        private List<ManagedSystem> _managedSystemArray = new List<ManagedSystem>();

        [XmlArray("ManagedSystems")]
        [XmlArrayItem("ManagedSystem")]
        public List<ManagedSystem> ManagedSystemArray
        {
            get { return _managedSystemArray; }
            set { _managedSystemArray = value; }
        }

        /// <summary>
        /// There is no duplicate check, so adding a machine type twice gives two entries.
        /// </summary>
        public void AddMachineSystem(string machineType, string productFamily)
        {
            ManagedSystem system = new ManagedSystem();
            system.MachineType = machineType;
            system.ProductFamily = productFamily;
            _managedSystemArray.Add(system);
        }

        /// <summary>
        /// The index is a position in ManagedSystemArray; an out-of-range index makes List.RemoveAt
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveMachineSystem(int index)
        {
            _managedSystemArray.RemoveAt(index);
        }

        public string GetSerilizePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ManagedSystemList.xml");
        }
    }
}
