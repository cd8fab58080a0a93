// STAND-IN: the capture host's interop library Kofax.ReleaseLib, which no package registry serves.
// It declares only what the connector calls, and does that work for real: a property store that
// keeps what is written, links, index fields, values made from the links, and image copies. The
// stand-in capture host (stubs/CaptureHost) fills these objects from its batch class file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Kofax.ReleaseLib
{
    public enum KfxReturnValue
    {
        KFX_REL_SUCCESS = 0,
        KFX_REL_ERROR = 1,
        KFX_REL_UNSUPPORTED = 2,
        Succeeded = KFX_REL_SUCCESS,
        Failed = KFX_REL_ERROR,
        Error = KFX_REL_ERROR,
    }

    public enum KfxActionValue
    {
        KFX_REL_UNDEFINED_ACTION,
        KFX_REL_START,
        KFX_REL_END,
        KFX_REL_IMPORT,
        KFX_REL_UPGRADE,
        KFX_REL_PUBLISH_CHECK,
        KFX_REL_RELEASESETUP_DELETE,
        KFX_REL_INDEXFIELD_INSERT,
        KFX_REL_INDEXFIELD_DELETE,
        KFX_REL_BATCHFIELD_INSERT,
        KFX_REL_BATCHFIELD_DELETE,
        KFX_REL_BATCHCLASS_RENAME,
        KFX_REL_DOCCLASS_RENAME,
    }

    public enum KfxInfoReturnValue
    {
        Error,
    }

    public enum KfxIndexFieldType
    {
        KFX_REL_VARCHAR,
        KFX_REL_DATE,
        KFX_REL_INTEGER,
    }

    public enum KfxLinkSourceType
    {
        KFX_REL_INDEXFIELD,
    }

    public class CustomProperty
    {
        public CustomProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; set; }
    }

    public interface ICustomProperties
    {
        void RemoveAll();
        void Add(string key, string value);
    }

    public interface ICustomProperties2 : ICustomProperties
    {
        /// <summary>The property of that key, or null when there is none.</summary>
        CustomProperty TryGetValue(string key);
    }

    /// <summary>Keeps the properties in the order they were written.</summary>
    public class CustomProperties : ICustomProperties2, IEnumerable<CustomProperty>
    {
        private readonly List<CustomProperty> m_Properties = new List<CustomProperty>();

        public void RemoveAll() { m_Properties.Clear(); }

        public void Add(string key, string value)
        {
            var property = TryGetValue(key);
            if (property == null)
                m_Properties.Add(new CustomProperty(key, value));
            else
                property.Value = value;
        }

        public CustomProperty TryGetValue(string key) { return m_Properties.FirstOrDefault(property => property.Name == key); }

        public IEnumerator<CustomProperty> GetEnumerator() { return m_Properties.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public interface IIndexField
    {
        string Name { get; }
        int FieldID { get; }
        KfxIndexFieldType Type { get; }
    }

    public class IndexField : IIndexField
    {
        public IndexField(string name, int fieldId, KfxIndexFieldType type)
        {
            Name = name;
            FieldID = fieldId;
            Type = type;
        }

        public string Name { get; }
        public int FieldID { get; }
        public KfxIndexFieldType Type { get; }
    }

    public class Link
    {
        public Link(string destination, KfxLinkSourceType sourceType, string source)
        {
            Destination = destination;
            SourceType = sourceType;
            Source = source;
        }

        public string Destination { get; }
        public KfxLinkSourceType SourceType { get; }
        public string Source { get; }
    }

    public class Links : IEnumerable<Link>
    {
        private readonly List<Link> m_Links = new List<Link>();

        public void RemoveAll() { m_Links.Clear(); }

        public void Add(string destination, KfxLinkSourceType sourceType, string source) { m_Links.Add(new Link(destination, sourceType, source)); }

        public IEnumerator<Link> GetEnumerator() { return m_Links.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>An image file type of the host; the connector reads it late-bound.</summary>
    public class ImageType
    {
        public ImageType(int type, int multiplePage, string description)
        {
            Type = type;
            MultiplePage = multiplePage;
            Description = description;
        }

        public int Type { get; }
        public int MultiplePage { get; }
        public string Description { get; }
    }

    /// <summary>The setup data of one batch class's export setup.</summary>
    public class ReleaseSetupData
    {
        public CustomProperties CustomProperties { get; } = new CustomProperties();
        public List<IndexField> IndexFields { get; } = new List<IndexField>();
        public List<string> BatchFields { get; } = new List<string>();
        public Links Links { get; } = new Links();
        public List<ImageType> ImageTypes { get; } = new List<ImageType>();
        public List<string> BatchVariableNames { get; } = new List<string>();
        public string Password { get; set; } = string.Empty;
        public string ImageFilePath { get; set; } = string.Empty;
        public string TextFilePath { get; set; } = string.Empty;
        public int SkipFirstPage { get; set; }
        public string KofaxPDFPath { get; set; } = string.Empty;
        public bool KofaxPDFReleaseScriptEnabled { get; set; }

        /// <summary>What LogError received, in order.</summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>Raised by Apply, so that the host stores the setup.</summary>
        public event EventHandler Applied;

        public void Apply() { Applied?.Invoke(this, EventArgs.Empty); }

        /// <summary>
        /// This only keeps the message in Messages, while the real ReleaseLib writes it to the
        /// host's error log.
        /// </summary>
        public void LogError(int errorCode, int reserved1, int reserved2, string message, string source, int reserved3)
        {
            Messages.Add(string.Format("LogError: {0}: {1}", source, message));
        }
    }

    public interface IReleaseData
    {
        string Password { get; }
    }

    public interface Value
    {
        string Destination { get; }
        string Value { get; }
    }

    internal class LinkValue : Value
    {
        internal LinkValue(string destination, string value)
        {
            Destination = destination;
            Value = value;
        }

        public string Destination { get; }
        public string Value { get; }
    }

    /// <summary>The images of one document: a multi-page TIFF.</summary>
    public class ImageFiles
    {
        private readonly string m_TiffFile;
        private readonly int m_UniqueDocumentId;

        public ImageFiles(string tiffFile, int uniqueDocumentId)
        {
            m_TiffFile = tiffFile;
            m_UniqueDocumentId = uniqueDocumentId;
        }

        /// <summary>The page count: the number of image directories in the TIFF.</summary>
        public int Count
        {
            get
            {
                using (var reader = new BinaryReader(File.OpenRead(m_TiffFile)))
                {
                    var bytes = reader.ReadBytes(8);
                    if (bytes.Length < 8 || !((bytes[0] == 'I' && bytes[1] == 'I') || (bytes[0] == 'M' && bytes[1] == 'M')))
                        throw new InvalidDataException("Not a TIFF file: " + m_TiffFile);
                    var bigEndian = bytes[0] == 'M';
                    Func<byte[], uint> number = data => data.Aggregate(0u, (sum, b) => sum << 8 | b, sum => sum);
                    Func<int, uint> read = size => number(bigEndian ? reader.ReadBytes(size) : reader.ReadBytes(size).Reverse().ToArray());
                    reader.BaseStream.Position = 4;
                    var pages = 0;
                    for (var offset = read(4); offset != 0 && offset < reader.BaseStream.Length && pages < 100000; offset = read(4))
                    {
                        pages++;
                        reader.BaseStream.Position = offset;
                        reader.BaseStream.Position = offset + 2 + 12 * read(2);
                    }
                    return pages;
                }
            }
        }

        /// <summary>Copies the document's TIFF into folder as the document id in eight hex digits.</summary>
        public void Copy(string folder, int imageType)
        {
            // imageType is ignored and the TIFF is copied unchanged, whereas the real ReleaseLib
            // writes the image in the type asked for.
            File.Copy(m_TiffFile, Path.Combine(folder, m_UniqueDocumentId.ToString("X8") + ".TIF"), true);
        }
    }

    /// <summary>The release data of one document; its values are made from the setup's links.</summary>
    public class ReleaseData : IReleaseData
    {
        public ReleaseData(ReleaseSetupData setup, string batchName, int uniqueDocumentId, string tiffFile, string pdfFile, IDictionary<string, string> indexValues)
        {
            CustomProperties = setup.CustomProperties;
            Password = setup.Password;
            BatchName = batchName;
            UniqueDocumentID = uniqueDocumentId;
            KofaxPDFFileName = pdfFile;
            ImageFiles = new ImageFiles(tiffFile, uniqueDocumentId);
            Values = setup.Links
                .Where(link => link.SourceType == KfxLinkSourceType.KFX_REL_INDEXFIELD)
                .Select(link => (Value)new LinkValue(link.Destination, indexValues.TryGetValue(link.Source, out var value) ? value : string.Empty))
                .ToList();
        }

        public CustomProperties CustomProperties { get; }
        public List<Value> Values { get; }
        public ImageFiles ImageFiles { get; }
        public string BatchName { get; }
        public string Password { get; }
        public string KofaxPDFFileName { get; }
        public int UniqueDocumentID { get; }

        /// <summary>What SendMessage and LogError received, in order.</summary>
        public List<string> Messages { get; } = new List<string>();

        public void SendMessage(string message, int messageId, KfxInfoReturnValue type)
        {
            Messages.Add(string.Format("SendMessage ({0}): {1}", type, message));
        }

        public void LogError(int errorCode, int reserved1, int reserved2, string message, string source, int reserved3)
        {
            Messages.Add(string.Format("LogError: {0}: {1}", source, message));
        }
    }
}
