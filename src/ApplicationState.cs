/*
 * Keeps a process-wide table of named ObjectState entries and persists it as XML in a file named
 * after the running executable. CreateInstance has to run before Instance is used: it builds the
 * singleton and loads any existing file straight away. Save walks the dictionary and writes one
 * Object element per entry, and each ObjectState writes its own properties. Load goes the other
 * way through XmlContentReader callbacks: this class pushes itself as the content reader, and each
 * Object element gets a fresh ObjectState that reads its Property elements. RetrieveObjectState
 * creates missing entries on demand, so callers always get a state to read defaults from.
 */
using System.Diagnostics;
using DALVERA.Common.XmlTools;

namespace DALVERA.Common.Utilities
{
    /// <summary>Maintains the persistent state of the application</summary>

    public class ApplicationState : IXmlContentWriter, IXmlContentReader
    {
        /// <summary>
        /// Stays null until CreateInstance assigns it; the null! only silences the nullable
        /// warning.
        /// </summary>
        public static ApplicationState Instance { get; set; } = null!;

        /// <summary>Constructor</summary>
        private ApplicationState(string programDataFolder, string programName)
        {
            _programDataFolder = programDataFolder;
            _programName       = programName;
            _objectStates      = new Dictionary<string, ObjectState>(); // Maps object names to their states
        }

        /// <summary>Creates an instance of the ApplicationState singleton</summary>
        public static void CreateInstance(string programDataFolder = "")
        {
            string? programFileName = Process.GetCurrentProcess().MainModule?.FileName;
            string? fileName = Path.GetFileName(programFileName);
            // Keeps the file name up to its first dot, so "Viewer.App.exe" gives "Viewer" and a
            // state file named "Viewer.AppState.xml".
            string programName = fileName!.Split('.')[0];
            Instance = new ApplicationState(programDataFolder, programName);
            // Loading here means the first caller of Instance already sees the persisted entries.
            Instance.Load();
        }

        /// <summary>Loads an ApplicationState from an XML file</summary>
        public void Load()
        {
            // With an empty folder, Path.Combine returns just the file name, which resolves
            // against the current working directory.
            string filePath = Path.Combine(_programDataFolder, _programName+".AppState.xml");
            if(File.Exists(filePath))
            {
                // Any read or parse failure is swallowed; entries added before the failure stay in
                // the dictionary.
                try
                {
                    XmlContentReader xmlReader = new XmlContentReader(filePath);
                    xmlReader.Read(this);
                }
                catch {}
            }
        }

        /// <summary>Saves an ApplicationState to an XML file</summary>
        public void Save()
        {
            // An empty folder means the current directory, so there is nothing to create.
            if(_programDataFolder != string.Empty && !Directory.Exists(_programDataFolder))
            {
                Directory.CreateDirectory(_programDataFolder);
            }
            string filePath = Path.Combine(_programDataFolder, _programName+".AppState.xml");
            XmlContentWriter xmlWriter = new XmlContentWriter(filePath);
            xmlWriter.Write(this);
        }

        /// <summary>Deletes the ApplicationState file</summary>
        public void Delete()
        {
            string filePath = Path.Combine(_programDataFolder, _programName+".AppState.xml");
            if(File.Exists(filePath))
                File.Delete(filePath);
        }

        /// <summary>Retrieves the state associated with an object name. Creates a new state if there is no object with that name</summary>
        public ObjectState RetrieveObjectState(string objectName)
        {
            ObjectState? objectState;
            // Add runs only when the key is missing, so repeated calls share one ObjectState, and
            // changes made through it are written by the next Save.
            if(!_objectStates.TryGetValue(objectName, out objectState))
            {
                objectState = new ObjectState();
                _objectStates.Add(objectName, objectState);
            }
            return objectState;
        }

        /// <summary>Writes object state to an XmlWriter</summary>
        public void WriteXmlContent(XmlContentWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ApplicationState");
            foreach(KeyValuePair<string, ObjectState> variableState in _objectStates)
            {
                ObjectState objectState = variableState.Value;
                xmlWriter.WriteStartElement("Object");
                // The key is stored as the Name attribute, which the reader uses to rebuild the
                // dictionary key.
                xmlWriter.WriteAttribute("Name", variableState.Key);
                objectState.WriteXmlContent(xmlWriter);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>Called when an xml start element is read by XmlContentReader</summary>
        public void OnXmlStartElementRead(XmlContentReader xmlReader, string elementName, XmlAttributes xmlAttributes)
        {
            switch(elementName)
            {
                case "ApplicationState" :
                    // After this push, the following Object start elements are routed back here
                    // until the matching end element pops this reader.
                    xmlReader.PushContentReader(this);
                    break;

                case "Object" :
                    ObjectState objectState = new ObjectState();
                    // Forwarding the Object element lets the new ObjectState push itself, so the
                    // Property elements inside go to it until its end element pops it.
                    objectState.OnXmlStartElementRead(xmlReader, elementName, xmlAttributes);
                    string name = xmlAttributes.RetrieveValue("Name");
                    // Add throws on a repeated Name, for example when Load runs twice on the same
                    // instance; inside Load that exception is caught by the empty catch.
                    _objectStates.Add(name, objectState);
                    break;
            }
        }

        /// <summary>Called when an xml end element is read by XmlContentReader</summary>
        public void OnXmlEndElementRead(XmlContentReader xmlReader, string elementName, string elementText)
        {
            switch(elementName)
            {
                case "ApplicationState" :
                    // Pops the reader pushed at the ApplicationState start element, keeping the
                    // reader stack balanced.
                    xmlReader.PopContentReader();
                    break;

                case "Object" :
                    break;
            }
        }

        #region Member variables
        private const string ApplicationStateFileName = "ApplicationState.xml";
        private readonly Dictionary<string, ObjectState> _objectStates; // Maps object names to their states
        private readonly string                          _programDataFolder = "";
        private readonly string                          _programName = "";
        #endregion
    }
}
