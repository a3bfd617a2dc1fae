/*
 * Keeps one process-wide instance that caches two persisted objects, the managed system list and
 * the preferences. GetPersistenceObject loads each one lazily from its XML file on first request
 * and returns the cached object afterwards. UpdatePersistenceData swaps a cached object for one
 * the caller supplies. Nothing is written back to disk until the finalizer saves both objects,
 * list first and then preferences. Serialize, Deserialize and the unknown-type branch set
 * LogGlobalConfig.main_exit to true when they finish.
 */
namespace IBM.SysMgmt.SC.SysUpdates.UI.Persistence
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.IO;

    using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity;
    using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System;
    using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration;
    using IBM.SysMgmt.SC.SysUpdates.UI.Common;

    using IBM.SysMgmt.Common.Log;

    public class PersistenceManager
    {
        /// <summary>
        /// The constructor is private, so the only instance is the static _instance, reached
        /// through Singleton.
        /// </summary>
        private PersistenceManager ()
        {
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the single instance, typically at process
        /// exit; the current column rule is copied into the preferences before saving.
        /// </summary>
        ~PersistenceManager ()
        {
            if (_preferences != null)
                _preferences.ColumnItemRule = UIConstants.ShowColumnItemRule;
            // If a cache field is null because it was never loaded or was already saved, Serialize
            // writes nothing and the file on disk keeps its earlier content.
            Serialize<ManagedSystemList> (_machineList);
            Serialize<Preference> (_preferences);
        }

        public static PersistenceManager Singleton
        {
            get { return _instance; }
        }

        #region Serialize and Deserialize, ShouldSave

        /// <summary>
        /// Overwrites the file at the object's own GetSerilizePath with the XML form of type T,
        /// since the StreamWriter is opened with append false. If the write throws, the writer is
        /// closed, the error is logged and the cached object is kept.
        /// </summary>
        private void Serialize<T> (T obj) where T : IPersistence
        {
            if (obj == null)
            {
                LogGlobalConfig.main_exit = true;
                return;
            }

            TextWriter writer = null;
            try
            {
                log.Info ("Serialize object into file: \n");
                string path = obj.GetSerilizePath ();
                System.Xml.Serialization.XmlSerializer serializerobj = new System.Xml.Serialization.XmlSerializer (typeof (T));
                writer = new StreamWriter (path, false);
                serializerobj.Serialize (writer, obj);
                writer.Close ();
                log.Info ("Path: " + path + "object: " + typeof (T).ToString ());

                // Once the write succeeds, the matching cache field is cleared. A later
                // GetPersistenceObject call then reads the file back instead of returning the
                // in-memory object.
                if (obj is ManagedSystemList)
                {
                    _machineList = null;
                }
                else if (obj is Preference)
                {
                    _preferences = null;
                }
            }

            catch (System.Exception e)
            {
                if (writer != null) writer.Close ();
                log.Error ("Persistence<Serialize> Error msg: " + e.Message);
            }
            finally { LogGlobalConfig.main_exit = true; }
        }

        //attention--if return null: old data file is not suit for new class definition
        private IPersistence Deserialize<T> (ref T obj) where T : class, IPersistence
        {
            // obj is passed by ref, so a successful load replaces the caller's field with the
            // deserialized object; the default object passed in only supplies the file path. If
            // the file is missing or reading throws, null is returned but the field keeps that
            // default object. A second GetPersistenceObject call then returns the default instead
            // of null.
            FileStream fs = null;
            try
            {
                System.Xml.Serialization.XmlSerializer xmlformat = new System.Xml.Serialization.XmlSerializer (typeof (T));
                if (System.IO.File.Exists (obj.GetSerilizePath ()))
                {
                    log.Info ("Deserialize object from file: \n");
                    fs = new FileStream (obj.GetSerilizePath (), FileMode.Open, FileAccess.Read);
                    obj = xmlformat.Deserialize (fs) as T;
                    fs.Close ();
                    log.Info ("Path: " + obj.GetSerilizePath () + "object: " + typeof (T).ToString ());

                    LogGlobalConfig.main_exit = true;

                    return obj;
                }
                else
                {
                    LogGlobalConfig.main_exit = true;
                    return null;
                }
            }

            catch (System.Exception e)
            {
                if (fs != null) fs.Close ();
                log.Error ("Persistence<Deserialize> Error msg: " + e.Message);
                return null;
            }
            finally { LogGlobalConfig.main_exit = true; }
        }

        public void UpdatePersistenceData<T> (T obj) where T : IPersistence
        {
            // Matches on the runtime type and ignores any other IPersistence type. Nothing reaches
            // disk here; the replaced object is saved only when Serialize runs.
            if (obj is ManagedSystemList)
                _machineList = obj as ManagedSystemList; 
            else if (obj is Preference)
                _preferences = obj as Preference;
        }

        public IPersistence GetPersistenceObject (Type t)
        {
            // The first request for a type creates a default object and tries to load the file
            // into it. Later requests return the cached field without touching the disk.
            if (t == System.Type.GetType ("IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System.ManagedSystemList"))
            {
                if (_machineList != null)
                {
                    return _machineList;
                }
                _machineList = new ManagedSystemList ();
                return Deserialize<ManagedSystemList> (ref _machineList);
            }

            else if (t == System.Type.GetType ("IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration.Preference"))
            {
                if (_preferences != null)
                {
                    return _preferences;
                }
                _preferences = new Preference ();
                return Deserialize<Preference> (ref _preferences);
            }
            else
            {
                // Any type other than the two listed is logged and yields null.
                log.Error ("Persistence<GetPersistenceObject> Error: input unknown type" + t.ToString ());
                LogGlobalConfig.main_exit = true;
                return null;
            }
        }
        #endregion

        #region Member Variable
        /// <summary>
        /// Created once during type initialization; it is readonly, so it is never replaced.
        /// </summary>
        private static readonly PersistenceManager _instance = new PersistenceManager ();
        private ILog log = IBM.SysMgmt.Common.Log.LogManager.GetLogObject (UIConstants.LogName.PersistenceManager);

        /// <summary>
        /// A null field means "not loaded yet or already saved". Both GetPersistenceObject and
        /// Serialize rely on this meaning.
        /// </summary>
        private ManagedSystemList _machineList = null;
        private Preference _preferences = null;
        #endregion

    }
}
