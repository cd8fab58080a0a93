/*
 * Uploads each released document's image file to an Alfresco repository through an
 * AlfrescoConnector, acting as a Kofax release script created over COM. OpenScript resets the
 * per-batch state. The first ReleaseDoc call loads the settings, checks activation and setup,
 * opens the connector, resolves the content type and aspects, and checks the field mapping. Later
 * calls reuse that cached state and only build names and index values before uploading. After any
 * failure the connector is closed and each later ReleaseDoc returns Failed until OpenScript runs
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CB_Alfresco.Alfresco;
using GALRANIA.Common;
using Kofax.ReleaseLib;

namespace ObroRo
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("ObroRo.Export")]
    [System.Runtime.InteropServices.Guid("C1C4F456-1A7B-48c9-8CE6-E6C311FB8A45")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ExporterExport : GALRANIA.Common.Kofax.IKfxReleaseScript, IDisposable
    {
        // ----------------------- ScriptBase -------------------------------

        public void Dispose()
        {
            Dispose(true);

            // Use SupressFinalize in case a subclass of this type implements a finalizer.
            GC.SuppressFinalize(this);
        }

        // If disposing equals true, dispose all managed and unmanaged resources.
        protected void Dispose(bool disposing)
        {
            // Releases the Values collection before its owning ReleaseData object, then clears the
            // property so a second Dispose does nothing.
            if (DocumentData != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(DocumentData.Values);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(DocumentData);
                DocumentData = null;
            }
        }

        // ----------------------- IKfxReleaseScript -------------------------------

        public ReleaseData DocumentData { get; set; }

        public KfxReturnValue OpenScript()
        {
            // Starts a batch: clears the failure flag and the first-document flag, drops the
            // cached content type, and fixes the start time that every document name in the batch
            // is evaluated with.
            m_ExportSucceeded = true;
            m_Initialized = false;
            m_ExportContentType = null;
            m_ExportStart = DateTime.Now;
            m_DocumentNumber = 0;

            return KfxReturnValue.Succeeded;
        }

        public KfxReturnValue ReleaseDoc()
        {
            // Once a document has failed, the whole body is skipped, so no further upload is tried
            // in this batch.
            if (m_ExportSucceeded)
            {
                try
                {
                    // Get the export settings.
                    ExporterSettings settings;
                    // - get the settings as initialized in core Kofax applications with no user dialog box.
                    if (m_Initialized)
                    {
                        // Later documents reload settings from the current release data only;
                        // UsingDefaults means the stored settings could not be read.
                        settings = new ExporterSettings(DocumentData);
                        if (settings.UsingDefaults)
                            throw new Exception("Failed to retrieve export settings.");
                    }
                    // - get the settings (and user dialog box) from the Import profile in Capture Pro.
                    else
                    {
                        // First document of the batch: settings are read together with the
                        // Exporter descriptor, and the connector setup below runs only here.
                        settings = new ExporterSettings(DocumentData, ExporterSettings.Exporter);
                        if (settings.UsingDefaults)
                            throw new Exception("Failed to retrieve export settings.");

                        m_Initialized = true;

                        // This is another protection against modifying the 'activationcode' value in the *.kar file.
                        // The goal is to lock the export connector as a TIFF image file type (Uncompressed).
                        if (false == settings.IsExportActivated)
                        {
                            // An unactivated connector accepts only TIFF with TifFormat 2; for
                            // example a PDF type, or TIFF with format 1, throws before any
                            // connection is made.
                            if ((ExporterSettings.ImageFileType.Tif != settings.FileType) || (2 != settings.TifFormat))
                            {
                                throw new Exception("Invalid setup. The connector has not been activated. The only TIFF image file type available is Multipage TIFF - Uncompressed.");
                            }
                        }

                        ValidateExportSettings(settings);

                        // Open the Alfresco connector.
                        string logDirectory = String.Empty;
                        if (settings.Log)
                        {
                            logDirectory = GALRANIA.Common.Utilities.GetSpecialName(GALRANIA.Common.Utilities.SpecialName.ExportLogDirectory, ExporterSettings.Exporter.Id);
                        }

                        // An empty log directory is passed when logging is off.
                        m_Connector.Open(logDirectory, new Uri(settings.Url), settings.UserName, settings.Password, settings.Authorization, settings.Timeout);

                        // - get the content type.
                        ContentType[] contentTypes = m_Connector.GetContentTypes();
                        // Matches the configured name against each type's ToString; the first
                        // match wins, and if none matches the field stays null and the check below
                        // throws.
                        foreach (ContentType contentType in contentTypes)
                        {
                            if (settings.ContentType == contentType.ToString())
                            {
                                m_ExportContentType = contentType;
                                break;
                            }
                        }
                        if (null == m_ExportContentType)
                            throw new Exception(String.Format("Content type '{0}', as defined in the export setup dialog box, does not exist.", settings.ContentType));

                        // Get content and aspect index fields, to be used further to validate the export settings (setup dialog box)
                        // - content index fields
                        List<string> indexFields = m_Connector.GetIndexFields(m_ExportContentType.Xml, true).Select(indexField => indexField.Name).ToList();

                        // - aspect index fields
                        List<Aspect> aspects = new List<Aspect>();
                        // Each configured aspect id must exist on the server; its index fields are
                        // added to the allowed destinations so the mapping check accepts them.
                        if (0 != settings.AspectIds.Length)
                        {
                            Aspect[] allAspects = m_Connector.GetAspects();
                            foreach (string aspectId in settings.AspectIds)
                            {
                                Aspect aspect = allAspects.FirstOrDefault(a => aspectId == a.Id);

                                if (null == aspect)
                                    throw new Exception(String.Format("Aspect '{0}', as defined in the setup dialog box, does not exist.", aspectId));

                                aspects.Add(aspect);
                                indexFields.AddRange(m_Connector.GetIndexFields(aspect.Xml, true).Select(indexField => indexField.Name).ToList());
                            }
                        }

                        // - validate the field mapping.
                        if (settings.FieldMapping.Any(field => false == indexFields.Contains(field.DestinationFieldName)))
                            throw new Exception("Invalid 'Index fields' mapping. See in the export setup dialog box.");

                        // Kept for every later document in the batch, which skips this setup
                        // block.
                        m_ExportAspects = aspects.ToArray();
                    }

                    // Upload the document.
                    m_DocumentNumber++;

                    string fileName;
                    // Only PDF and TIFF are handled; the file name comes from the settings, with
                    // the TIFF format choosing which TIFF file is used.
                    switch (settings.FileType)
                    {
                        case ExporterSettings.ImageFileType.Pdf:
                            fileName = settings.PdfFileName();
                            break;
                        case ExporterSettings.ImageFileType.Tif:
                            fileName = settings.TifFileName(settings.TifFormat);
                            break;
                        default:
                            throw new Exception("Unknown destination image file type.");
                    }
                                        
                    string remoteName; // folder(s) + document name
                    try
                    {
                        // The counter was just incremented, so the first document is number 1;
                        // with Repository "Sites/Inbox" and an evaluated name "Batch1_0001", the
                        // remote name is "Sites/Inbox/Batch1_0001". Any evaluation error is
                        // replaced by a generic message.
                        remoteName = String.Format("{0}/{1}", settings.Repository, EvaluateDocumentName.Instance.Evaluate(settings.DocumentName, settings.BatchName, m_ExportStart, m_DocumentNumber, DocumentData.ImageFiles.Count, DateTime.Now, settings.SortedDocumentIndexValues));
                    }
                    catch (Exception)
                    {
                        throw new Exception("Invalid document name.");
                    }

                    string description = String.Empty;
                    // Uses the first index value whose destination equals the configured
                    // description field; the description stays empty if none matches.
                    foreach (Value value in settings.DocumentIndexValues)
                    {
                        if (settings.Description == value.Destination)
                        {
                            description = value.Value;
                            break;
                        }
                    }

                    // build the list of index fields for this document
                    Dictionary<string,string> documentIndexFields = new Dictionary<string, string>();
                    // Each mapping takes the first value with the same Kofax field name; mappings
                    // without a value are left out, and Dictionary.Add throws on a repeated
                    // destination name, which fails the document below.
                    foreach(IndexFieldMapping indexFieldMapping in settings.FieldMapping)
                    {
                        foreach(Value value in settings.DocumentIndexValues)
                        {
                            if(indexFieldMapping.KofaxFieldName == value.Destination)
                            {
                                documentIndexFields.Add(indexFieldMapping.DestinationFieldName, value.Value);
                                break;
                            }
                        }
                    }

                    // The MIME type is derived from the file extension; chunking, date format and
                    // check-out options pass straight from the settings.
                    m_Connector.UploadFile(fileName, m_ExportContentType, m_ExportAspects, remoteName, GALRANIA.Common.Mime.Type(Path.GetExtension(fileName)), description, documentIndexFields, settings.DateFormat, settings.NoChunk, settings.ChunkSize, settings.CheckOut);

                }
                catch (Exception ex)
                {
                    // Marks the batch as failed and closes the connector, so the next document
                    // cannot reuse a half-initialized connection; the error goes to Kofax and the
                    // log.
                    m_ExportSucceeded = false;

                    m_Connector.Close();

                    if (DocumentData != null)
                        DocumentData.SendMessage(ex.Message, 0, KfxInfoReturnValue.Error);

                    GALRANIA.Common.Utilities.Log(DocumentData, String.Format("Export Connector: {0}", ExporterSettings.Exporter.Label), "Export.ReleaseDoc", ex);
                }
            }

            if (!m_ExportSucceeded)
                return KfxReturnValue.Failed;

            return KfxReturnValue.Succeeded;
        }

        public KfxReturnValue CloseScript()
        {
            try
            {
                // Closing is done even after a failure; the settings object built with the true
                // flag is disposed at once by the using block, which undoes the temporary
                // configuration.
                m_Connector.Close();

                // to undo temporary configuration
                using (ExporterSettings settings = new ExporterSettings(DocumentData, true))
                {
                }
            }
            catch (Exception ex)
            {
                // Errors while closing are reported only when the batch had succeeded; after an
                // earlier failure they are swallowed and Succeeded is returned.
                if (m_ExportSucceeded)
                {
                    if (DocumentData != null)
                        DocumentData.SendMessage(ex.Message, 0, KfxInfoReturnValue.Error);

                    GALRANIA.Common.Utilities.Log(DocumentData, String.Format("Export Connector: {0}", ExporterSettings.Exporter.Label), "Export.CloseScript", ex);

                    return KfxReturnValue.Error;
                }
            }

            return KfxReturnValue.Succeeded;
        }

        // ---------------------------- Utilities ------------------------


        private static void ValidateExportSettings(ExporterSettings settings)
        {
            // A TifFormat of -1 means no TIFF format was chosen in the setup.
            if (ExporterSettings.ImageFileType.Tif == settings.FileType)
            {
                if (-1 == settings.TifFormat)
                    throw new Exception("The tiff format is not defined. Please verify the export setup.");
            }

            // Repository and document name are both needed to build the remote name in ReleaseDoc.
            if (String.IsNullOrEmpty(settings.Repository))
                throw new Exception("The Repository is not defined. Please verify the export setup.");

            if (String.IsNullOrEmpty(settings.DocumentName))
                throw new Exception("The Document name is not defined. Please verify the export setup.");
        }

        // -------------------------------- Private Attributes ----------------

        private readonly CB_Alfresco.Alfresco.AlfrescoConnector m_Connector = new CB_Alfresco.Alfresco.AlfrescoConnector();

        /// <summary>
        /// Reset to true only by OpenScript; set to false by the first failing document.
        /// </summary>
        private bool m_ExportSucceeded; // TRUE as long as no error has been processed.
        /// <summary>
        /// Set true after the first ReleaseDoc of the batch completes its setup, so later documents
        /// skip it.
        /// </summary>
        private bool m_Initialized; // TRUE if the connector was opened with regular Kofax applications.
        /// <summary>
        /// Captured once in OpenScript and shared by all document names of the batch.
        /// </summary>
        private DateTime m_ExportStart;
        /// <summary>
        /// Resolved on the first document; null until then.
        /// </summary>
        private ContentType m_ExportContentType;
        /// <summary>
        /// May be empty when no aspects are configured.
        /// </summary>
        private Aspect[] m_ExportAspects;
        /// <summary>
        /// Counts documents attempted in the batch, including failed ones, and feeds the document
        /// name.
        /// </summary>
        private int m_DocumentNumber;
        
    }
}
