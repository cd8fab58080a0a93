/*
 * Holds the settings of a Kofax Capture export connector, loads them from the release setup's
 * custom properties and writes them back. Every constructor calls Deserialize, which reads a
 * stored version number and then one of four key layouts; any failure resets every field to its
 * built-in default. Setup copies the fields into a dialog and, on OK, copies them back and calls
 * Save. Save serializes in the newest layout, rebuilds the index field links and applies the
 * release settings. ActionEvent reacts to Kofax administration events and uses a static flag, so
 * an index field deletion seen by one instance can open the setup dialog when END reaches a later
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using GALRANIA;
using GALRANIA.Common;
using GALRANIA.Common.Kofax;

using ObroRo.Dialog;

using System.Linq;
using System.Windows.Forms;

using Kofax.ReleaseLib;

namespace ObroRo
{
    /// <summary>
    /// Export Connector settings
    /// </summary>
    class ExporterSettings : KfxReleaseSettings
    {
        /// <summary>
        /// Export Connector definition
        /// </summary>
        internal static ExporterInfo Exporter = new ExporterInfo("AlfrescoKC", "Alfresco for Kofax Capture");

        /// <summary>
        /// URL
        /// </summary>
        internal string Url = "http://localhost:8080/alfresco";

        /// <summary>
        /// Connected
        /// </summary>
        internal bool Connected;

        /// <summary>
        /// UserName
        /// </summary>
        internal string UserName = String.Empty;

        /// <summary>
        /// Password
        /// </summary>
        internal string Password = String.Empty;

        /// <summary>
        /// Authorization
        /// </summary>
        internal AuthorizationMode Authorization;

        /// <summary>
        /// NoChunk
        /// </summary>
        internal bool NoChunk;

        /// <summary>
        /// ChunkSize
        /// </summary>
        internal int ChunkSize = 64 * 1024;

        /// <summary>
        /// Timeout
        /// </summary>
        internal int Timeout = 100;

        /// <summary>
        /// CheckOut
        /// </summary>
        internal bool CheckOut;

        /// <summary>
        /// Log
        /// </summary>
        internal bool Log;

        /// <summary>
        /// FileType
        /// </summary>
        internal enum ImageFileType
        {
            /// <summary>
            /// PDF
            /// </summary>
            Pdf,

            /// <summary>
            /// TIF
            /// </summary>
            Tif,
        }

        /// <summary>
        /// FileType
        /// </summary>
        internal ImageFileType FileType;

        /// <summary>
        /// TifFormat
        /// </summary>
        internal int TifFormat = -1;

        /// <summary>
        /// Repository
        /// </summary>
        internal string Repository = String.Empty;

        /// <summary>
        /// DocumentName
        /// </summary>
        internal string DocumentName = String.Empty;

        /// <summary>
        /// Description
        /// </summary>
        internal string Description = String.Empty;

        /// <summary>
        /// ContentType
        /// </summary>
        internal string ContentType = String.Empty;

        /// <summary>
        /// AspectId
        /// </summary>
        internal string[] AspectIds = new string[0];

        /// <summary>
        /// Custom document index field order
        /// </summary>
        internal string[] IndexFieldOrder = new string[0];
        /// <summary>
        /// Returns the document's index values ordered by the names in IndexFieldOrder, through the
        /// overload of the same name that takes that array; it is recomputed on each read, so it
        /// follows the current IndexFieldOrder.
        /// </summary>
        internal KfxIndexValue[] SortedDocumentIndexValues => this.SortedDocumentIndexValues(IndexFieldOrder);

        /// <summary>
        /// Custom index field mapping
        /// </summary>
        internal IndexFieldMapping[] FieldMapping = new IndexFieldMapping[0];

        /// <summary>
        /// DateFormat
        /// </summary>
        internal string DateFormat = "YYYYMMDD";

        /// <summary>
        /// UsingDefaults
        /// </summary>
        internal bool UsingDefaults = true;

        /// <summary>
        /// Constructor
        /// </summary>
        internal ExporterSettings(ReleaseSetupData settings) : base(settings)
        {
            // Stored values are loaded right after the base constructor has attached the release
            // data; if loading fails, the object still builds, holds defaults and has
            // UsingDefaults set to true.
            this.Deserialize();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal ExporterSettings(ReleaseData settings, ExporterInfo exporter) : base(settings, exporter)
        {
            this.Deserialize();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal ExporterSettings(ReleaseData settings) : base(settings, false)
        {
            this.Deserialize();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal ExporterSettings(ReleaseData settings, bool cleanUp) : base(settings, cleanUp)
        {
            this.Deserialize();
        }

        /// <summary>
        /// Deserializer
        /// </summary>
        internal void Deserialize()
        {
            // The current document index fields are read once, before any stored key, and each
            // IndexFieldMapping is built against this same array.
            var indexFields = this.DocumentIndexFields;
            // Cleared before reading so that only a completed read leaves it false; the catch
            // block below sets it back to true.
            this.UsingDefaults = false;
            using (var deserializer = new Deserializer(Exporter.Id, this.CustomProperties))
            {
                try
                {
                    // The version selects the key layout. Versions 0 and 1 store an authorization
                    // GUID under "Protocol", 100 replaces it with Authorization, NoChunk and
                    // ChunkSize, and 101 adds CheckOut. A field absent from the layout keeps its
                    // current value, e.g. CheckOut stays false for versions 0, 1 and 100.
                    var version = deserializer.ReadInt32("Version");
                    switch (version)
                    {
                        case 0:
                            this.Url = deserializer.ReadString("Url");
                            this.Connected = deserializer.ReadBoolean("Connected");
                            this.UserName = deserializer.ReadString("UserName");
                            this.Password = deserializer.ReadPassword("Password");
                            // The setter converts the stored GUID into Authorization, because
                            // versions 0 and 1 have no Authorization key.
                            this.DeprecatedProtocol = deserializer.ReadGuid("Protocol");
                            this.Timeout = deserializer.ReadInt32("Timeout");
                            this.Log = deserializer.ReadBoolean("Log");
                            // The stored integer is cast by the enum's declaration order: 0 gives
                            // Pdf and 1 gives Tif.
                            this.FileType = (ImageFileType)deserializer.ReadInt32("FileType");
                            this.TifFormat = deserializer.ReadInt32("TifFormat");
                            this.Repository = deserializer.ReadString("Repository");
                            this.DocumentName = deserializer.ReadString("DocumentName");
                            this.Description = deserializer.ReadString("Description");
                            this.ContentType = deserializer.ReadString("ContentType");
                            // Version 0 stores no aspects, so an empty array replaces whatever the
                            // field held before.
                            this.AspectIds = new string[0];
                            // The count comes first, then one name per index; a count of 2 reads
                            // "IndexFieldOrder.Name.0" and "IndexFieldOrder.Name.1".
                            this.IndexFieldOrder = new string[deserializer.ReadInt32("IndexFieldOrder.Count")];
                            for (var i = 0; i < this.IndexFieldOrder.Length; ++i)
                            {
                                this.IndexFieldOrder[i] = deserializer.ReadString("IndexFieldOrder.Name." + i);
                            }
                            var fieldMapping = new List<IndexFieldMapping>();
                            // The loop condition reads FieldMappingCount again on every pass. A
                            // mapping whose constructor throws is dropped and the loop goes on, so
                            // with a count of 3 and entry 1 failing, FieldMapping holds entries 0
                            // and 2 and its length is 2.
                            for (var i = 0; i < deserializer.ReadInt32("FieldMappingCount"); ++i)
                            {
                                try
                                {
                                    fieldMapping.Add(new IndexFieldMapping(deserializer, "FieldMapping." + i, indexFields));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            this.FieldMapping = fieldMapping.ToArray();
                            // DateFormat is the last key in every layout; a missing key here still
                            // sends the whole load to the defaults in the catch block.
                            this.DateFormat = deserializer.ReadString("DateFormat");
                            break;
                        // Same as version 0, except that the aspect list is read: "AspectId.Count"
                        // followed by "AspectId.0", "AspectId.1" and so on.
                        case 1:
                            this.Url = deserializer.ReadString("Url");
                            this.Connected = deserializer.ReadBoolean("Connected");
                            this.UserName = deserializer.ReadString("UserName");
                            this.Password = deserializer.ReadPassword("Password");
                            this.DeprecatedProtocol = deserializer.ReadGuid("Protocol");
                            this.Timeout = deserializer.ReadInt32("Timeout");
                            this.Log = deserializer.ReadBoolean("Log");
                            this.FileType = (ImageFileType)deserializer.ReadInt32("FileType");
                            this.TifFormat = deserializer.ReadInt32("TifFormat");
                            this.Repository = deserializer.ReadString("Repository");
                            this.DocumentName = deserializer.ReadString("DocumentName");
                            this.Description = deserializer.ReadString("Description");
                            this.ContentType = deserializer.ReadString("ContentType");
                            // A stored count of 0 gives an empty array and no "AspectId." keys are
                            // read.
                            this.AspectIds = new string[deserializer.ReadInt32("AspectId.Count")];
                            for (var i = 0; i < this.AspectIds.Length; ++i)
                            {
                                this.AspectIds[i] = deserializer.ReadString("AspectId." + i);
                            }
                            this.IndexFieldOrder = new string[deserializer.ReadInt32("IndexFieldOrder.Count")];
                            for (var i = 0; i < this.IndexFieldOrder.Length; ++i)
                            {
                                this.IndexFieldOrder[i] = deserializer.ReadString("IndexFieldOrder.Name." + i);
                            }
                            var fieldMapping2 = new List<IndexFieldMapping>();
                            for (var i = 0; i < deserializer.ReadInt32("FieldMappingCount"); ++i)
                            {
                                try
                                {
                                    fieldMapping2.Add(new IndexFieldMapping(deserializer, "FieldMapping." + i, indexFields));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            this.FieldMapping = fieldMapping2.ToArray();
                            this.DateFormat = deserializer.ReadString("DateFormat");
                            break;
                        // From this version on, Authorization is read as an integer and cast, and
                        // the GUID key is no longer read; ChunkSize replaces the 64 KiB default.
                        case 100:
                            this.Url = deserializer.ReadString("Url");
                            this.Connected = deserializer.ReadBoolean("Connected");
                            this.UserName = deserializer.ReadString("UserName");
                            this.Password = deserializer.ReadPassword("Password");
                            this.Authorization = (AuthorizationMode)deserializer.ReadInt32("Authorization");
                            this.NoChunk = deserializer.ReadBoolean("NoChunk");
                            this.ChunkSize = deserializer.ReadInt32("ChunkSize");
                            this.Timeout = deserializer.ReadInt32("Timeout");
                            this.Log = deserializer.ReadBoolean("Log");
                            this.FileType = (ImageFileType)deserializer.ReadInt32("FileType");
                            this.TifFormat = deserializer.ReadInt32("TifFormat");
                            this.Repository = deserializer.ReadString("Repository");
                            this.DocumentName = deserializer.ReadString("DocumentName");
                            this.Description = deserializer.ReadString("Description");
                            this.ContentType = deserializer.ReadString("ContentType");
                            this.AspectIds = new string[deserializer.ReadInt32("AspectId.Count")];
                            for (var i = 0; i < this.AspectIds.Length; ++i)
                            {
                                this.AspectIds[i] = deserializer.ReadString("AspectId." + i);
                            }
                            this.IndexFieldOrder = new string[deserializer.ReadInt32("IndexFieldOrder.Count")];
                            for (var i = 0; i < this.IndexFieldOrder.Length; ++i)
                            {
                                this.IndexFieldOrder[i] = deserializer.ReadString("IndexFieldOrder.Name." + i);
                            }
                            var fieldMapping3 = new List<IndexFieldMapping>();
                            for (var i = 0; i < deserializer.ReadInt32("FieldMappingCount"); ++i)
                            {
                                try
                                {
                                    fieldMapping3.Add(new IndexFieldMapping(deserializer, "FieldMapping." + i, indexFields));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            this.FieldMapping = fieldMapping3.ToArray();
                            this.DateFormat = deserializer.ReadString("DateFormat");
                            break;
                        // This layout is the one Serialize writes, so key names and order here
                        // must stay matched with Serialize.
                        case 101:
                            this.Url = deserializer.ReadString("Url");
                            this.Connected = deserializer.ReadBoolean("Connected");
                            this.UserName = deserializer.ReadString("UserName");
                            this.Password = deserializer.ReadPassword("Password");
                            this.Authorization = (AuthorizationMode)deserializer.ReadInt32("Authorization");
                            this.NoChunk = deserializer.ReadBoolean("NoChunk");
                            this.ChunkSize = deserializer.ReadInt32("ChunkSize");
                            this.Timeout = deserializer.ReadInt32("Timeout");
                            // CheckOut exists only in this layout.
                            this.CheckOut = deserializer.ReadBoolean("CheckOut");
                            this.Log = deserializer.ReadBoolean("Log");
                            this.FileType = (ImageFileType)deserializer.ReadInt32("FileType");
                            this.TifFormat = deserializer.ReadInt32("TifFormat");
                            this.Repository = deserializer.ReadString("Repository");
                            this.DocumentName = deserializer.ReadString("DocumentName");
                            this.Description = deserializer.ReadString("Description");
                            this.ContentType = deserializer.ReadString("ContentType");
                            this.AspectIds = new string[deserializer.ReadInt32("AspectId.Count")];
                            for (var i = 0; i < this.AspectIds.Length; ++i)
                            {
                                this.AspectIds[i] = deserializer.ReadString("AspectId." + i);
                            }
                            this.IndexFieldOrder = new string[deserializer.ReadInt32("IndexFieldOrder.Count")];
                            for (var i = 0; i < this.IndexFieldOrder.Length; ++i)
                            {
                                this.IndexFieldOrder[i] = deserializer.ReadString("IndexFieldOrder.Name." + i);
                            }
                            var fieldMapping4 = new List<IndexFieldMapping>();
                            for (var i = 0; i < deserializer.ReadInt32("FieldMappingCount"); ++i)
                            {
                                try
                                {
                                    fieldMapping4.Add(new IndexFieldMapping(deserializer, "FieldMapping." + i, indexFields));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            this.FieldMapping = fieldMapping4.ToArray();
                            this.DateFormat = deserializer.ReadString("DateFormat");
                            break;
                        default:
                            // An unknown version is thrown as an exception so that it goes through
                            // the same default reset as a missing or unreadable key.
                            throw new Exception(Exporter.Label + ": Deserialization: Unexpected version.");
                    }
                }
                catch (Exception)
                {
                    // Values read before the failure are overwritten, so the object never mixes
                    // stored and default values; the reset values are the same as the field
                    // initializers, except that Authorization is set to Ticket here.
                    this.UsingDefaults = true;
                    this.Url = "http://localhost:8080/alfresco";
                    this.Connected = false;
                    this.UserName = String.Empty;
                    this.Password = String.Empty;
                    this.Authorization = AuthorizationMode.Ticket;
                    this.NoChunk = false;
                    this.ChunkSize = 64 * 1024;
                    this.Timeout = 100;
                    this.CheckOut = false;
                    this.Log = false;
                    this.FileType = ImageFileType.Pdf;
                    this.TifFormat = -1;
                    this.Repository = String.Empty;
                    this.DocumentName = String.Empty;
                    this.Description = String.Empty;
                    this.ContentType = String.Empty;
                    this.AspectIds = new string[0];
                    this.IndexFieldOrder = new string[0];
                    this.FieldMapping = new IndexFieldMapping[0];
                    this.DateFormat = "YYYYMMDD";
                }
            }
        }

        /// <summary>
        /// Protocol
        /// </summary>
        internal Guid DeprecatedProtocol
        {
            // Write-only: it converts a stored GUID into Authorization. The one GUID in the
            // comparison gives BasicAuthentication and every other value gives Ticket.
            set
            {
                this.Authorization = (value == new Guid("{CBCD68F3-2586-4DF0-A370-7A9ABCA66485}")) ? AuthorizationMode.BasicAuthentication : AuthorizationMode.Ticket;
            }
        }
        
        /// <summary>
        /// Serializer
        /// </summary>
        internal void Serialize()
        {
            // The serializer works on the same custom properties and the same exporter id that
            // Deserialize reads.
            using (var serializer = new Serializer(Exporter.Id, this.CustomProperties))
            {
                // Always written as version 101, so a saved configuration is read back through
                // case 101, whatever version it was loaded from.
                serializer.Write("Version", 101);
                serializer.Write("Url", this.Url);
                serializer.Write("Connected", this.Connected);
                serializer.Write("UserName", this.UserName);
                // Written with WritePassword, which pairs with ReadPassword in Deserialize.
                serializer.WritePassword("Password", this.Password);
                serializer.Write("Authorization", (int)this.Authorization);
                serializer.Write("NoChunk", this.NoChunk);
                serializer.Write("ChunkSize", this.ChunkSize);
                serializer.Write("Timeout", this.Timeout);
                serializer.Write("CheckOut", this.CheckOut);
                serializer.Write("Log", this.Log);
                serializer.Write("FileType", (int)this.FileType);
                serializer.Write("TifFormat", this.TifFormat);
                serializer.Write("Repository", this.Repository);
                serializer.Write("DocumentName", this.DocumentName);
                serializer.Write("Description", this.Description);
                serializer.Write("ContentType", this.ContentType);
                // The count is written before the items, because Deserialize sizes the array from
                // it.
                serializer.Write("AspectId.Count", this.AspectIds.Length);
                for (var i = 0; i < this.AspectIds.Length; ++i)
                {
                    serializer.Write("AspectId." + i, this.AspectIds[i]);
                }
                // The order is written from the current document index field names, not from the
                // IndexFieldOrder field, so after a save and reload IndexFieldOrder matches the
                // field order in place at save time.
                serializer.Write("IndexFieldOrder.Count", this.DocumentIndexFields.Length);
                for (var i = 0; i < this.DocumentIndexFields.Length; ++i)
                {
                    serializer.Write("IndexFieldOrder.Name." + i, this.DocumentIndexFields[i].Name);
                }
                serializer.Write("FieldMappingCount", this.FieldMapping.Length);
                for (var i = 0; i < this.FieldMapping.Length; ++i)
                {
                    // Each mapping writes its own keys under the prefix "FieldMapping." plus its
                    // index; these are the prefixes Deserialize passes to the IndexFieldMapping
                    // constructor.
                    this.FieldMapping[i].Serialize(serializer, "FieldMapping." + i);
                }
                serializer.Write("DateFormat", this.DateFormat);
                
                this.SaveCaller();
                
                // Links are rebuilt from scratch: one link per document index field, which maps
                // the field name to itself. Validate later checks that these links still name
                // existing fields.
                this.Settings.Links.RemoveAll();
                foreach (var field in this.DocumentIndexFields)
                {
                    this.Settings.Links.Add(field.Name, KfxLinkSourceType.KFX_REL_INDEXFIELD, field.Name);
                }

                // Image and text file paths are cleared and no first page is skipped.
                this.Settings.ImageFilePath = String.Empty;
                this.Settings.TextFilePath = String.Empty;
                this.Settings.SkipFirstPage = 0;

                this.Settings.KofaxPDFPath = String.Empty;
                // The Kofax PDF path is left empty, and the PDF release script flag is set on
                // every save.
                this.Settings.KofaxPDFReleaseScriptEnabled = true;
            }
        }
        
        /// <summary>
        /// Setup
        /// </summary>
        internal bool Setup()
        {
            // The dialog receives this object as well as the copied values. Connected is not
            // copied in; it is passed to ShowDialog instead.
            var setup = new SetupDialog(this);
            setup.Url = this.Url;
            setup.UserName = this.UserName;
            setup.Password = this.Password;
            setup.Authorization = this.Authorization;
            setup.NoChunk = this.NoChunk;
            setup.ChunkSize = this.ChunkSize;
            setup.Timeout = this.Timeout;
            setup.CheckOut = this.CheckOut;
            setup.Log = this.Log;
            setup.FileType = this.FileType;
            setup.TifFormat = this.TifFormat;
            setup.Repository = this.Repository;
            setup.DocumentName = this.DocumentName;
            setup.Description = this.Description;
            setup.ContentType = this.ContentType;
            // The arrays are handed over by reference, not copied, so the dialog receives the same
            // array objects.
            setup.AspectIds = this.AspectIds;
            setup.FieldMapping = this.FieldMapping;
            setup.DateFormat = this.DateFormat;

            // Only OK commits. On any other result no field is changed and nothing is saved, and
            // the method returns false.
            if (System.Windows.Forms.DialogResult.OK == setup.ShowDialog(this.Connected))
            {
                this.Url = setup.Url;
                // Connected is taken from the dialog, which may have changed it, e.g. after a
                // connection attempt.
                this.Connected = setup.Connected;
                this.UserName = setup.UserName;
                this.Password = setup.Password;
                this.Authorization = setup.Authorization;
                this.NoChunk = setup.NoChunk;
                this.ChunkSize = setup.ChunkSize;
                this.Timeout = setup.Timeout;
                this.CheckOut = setup.CheckOut;
                this.Log = setup.Log;
                this.FileType = setup.FileType;
                this.TifFormat = setup.TifFormat;
                this.Repository = setup.Repository;
                this.DocumentName = setup.DocumentName;
                this.Description = setup.Description;
                this.ContentType = setup.ContentType;
                this.AspectIds = setup.AspectIds;
                this.FieldMapping = setup.FieldMapping;
                this.DateFormat = setup.DateFormat;

                // The values are serialized and applied before true is returned, so a caller that
                // sees true knows the release settings were saved.
                this.Save();
                return true;
            }
            return false;
        }

        /// <summary>
        /// ActionEvent
        /// </summary>
        internal KfxReturnValue ActionEvent(KfxActionValue actionId, string str1, string str2)
        {
            // Any exception, including the one Validate throws, is logged with the action name and
            // turned into KFX_REL_ERROR instead of being passed on.
            try
            {
                switch (actionId)
                {
                    case KfxActionValue.KFX_REL_START:
                        // The flag is cleared at the start of a batch of events, so a deletion
                        // from an earlier batch cannot trigger the dialog.
                        m_OpenSetup = false;
                        return KfxReturnValue.KFX_REL_SUCCESS;

                    case KfxActionValue.KFX_REL_END:
                        // Set by KFX_REL_INDEXFIELD_DELETE. If one or more index fields were
                        // deleted since START, the setup dialog opens once, here, at END.
                        if (m_OpenSetup)
                        {
                            this.Setup();
                        }
                        m_OpenSetup = false;
                        return KfxReturnValue.KFX_REL_SUCCESS;

                    case KfxActionValue.KFX_REL_IMPORT:
                        // Save rebuilds the links from the current index fields, so the import is
                        // stored in the newest layout.
                        this.Save();
                        return KfxReturnValue.KFX_REL_SUCCESS;

                    case KfxActionValue.KFX_REL_INDEXFIELD_DELETE:
                        // No action yet; only the flag is set, and the dialog opens at END.
                        m_OpenSetup = true;
                        return KfxReturnValue.KFX_REL_SUCCESS;

                    case KfxActionValue.KFX_REL_INDEXFIELD_INSERT:
                        // An added field only needs the links and the stored field order rebuilt,
                        // so the settings are saved without opening the dialog.
                        this.Save();
                        return KfxReturnValue.KFX_REL_SUCCESS;

                    case KfxActionValue.KFX_REL_UPGRADE:
                        // An upgrade opens the dialog. If the user confirms, Setup saves, which
                        // rewrites the settings as version 101.
                        this.Setup();
                        return KfxReturnValue.KFX_REL_SUCCESS;

                    case KfxActionValue.KFX_REL_PUBLISH_CHECK:
                        // Validate throws on the first link that names a missing field; the catch
                        // below logs it and returns KFX_REL_ERROR, so the check fails.
                        Validate();
                        return KfxReturnValue.KFX_REL_SUCCESS;

                    case KfxActionValue.KFX_REL_UNDEFINED_ACTION:
                    // These events are acknowledged as successful and change nothing.
                    case KfxActionValue.KFX_REL_RELEASESETUP_DELETE:
                    case KfxActionValue.KFX_REL_BATCHFIELD_DELETE:
                    case KfxActionValue.KFX_REL_BATCHFIELD_INSERT:
                    case KfxActionValue.KFX_REL_BATCHCLASS_RENAME:
                    case KfxActionValue.KFX_REL_DOCCLASS_RENAME:
                        return KfxReturnValue.KFX_REL_SUCCESS;

                    default:
                        // Any action not listed above is reported as unsupported.
                        return KfxReturnValue.KFX_REL_UNSUPPORTED;
                }
            }
            catch (Exception e)
            {
                Utilities.Log(Settings, string.Format("Export Connector: {0}", Exporter.Label), string.Format("ActionEvent: {0}", actionId.ToString()), e);
                return KfxReturnValue.KFX_REL_ERROR;
            }
        }
        
        /// <summary>
        /// Static so that the flag survives between instances: ExporterSetup builds a new
        /// ExporterSettings for each event. It is shared by every instance in the process.
        /// </summary>
        private static bool m_OpenSetup = false;

        /// <summary>
        /// Save
        /// </summary>
        private void Save()
        {
            // Serialize writes the custom properties and links first; Apply then commits them to
            // the release setup.
            this.Serialize();
            this.Settings.Apply();
        }

        /// <summary>
        /// Validate
        /// </summary>
        private void Validate()
        {
            // Only links whose source is an index field are checked. Each one must name a current
            // document index field. For example, with fields "A" and "B", a link from "C" throws.
            var indexFields = this.DocumentIndexFields;
            foreach (Link link in this.Settings.Links)
            {
                if (link.SourceType == KfxLinkSourceType.KFX_REL_INDEXFIELD)
                {
                    var found = false;
                    foreach (var field in indexFields)
                    {
                        if (field.Name == link.Source)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        // The message reaches the log through ActionEvent's catch. Confirming the
                        // setup dialog with OK calls Save, and Serialize then rebuilds the links
                        // from the current fields.
                        throw new Exception("Invalid field mapping. Please open the Export Connector Setup dialog and click OK.");
                    }
                }
            }
        }
    }
}
