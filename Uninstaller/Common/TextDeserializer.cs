/*
 * Reads back the text records that TextSerializer writes. Each value, even a number or a Guid, is
 * one record made of a byte count, a comma, UTF-8 bytes and CR LF, so every typed reader goes
 * through ReadString. Composite values, arrays and dictionaries are read as a fixed run of
 * records, so calls must follow the writer's order exactly. FromFile drives this by handing the
 * reader to an ISerializable's Deserialize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace Uninstaller.Common
{
    public class TextDeserializer : IDisposable
    {
        /// <summary>
        /// The new T only supplies a Deserialize call; the result is whatever instance that method
        /// returns, which may be a different object.
        /// </summary>
        public static T FromFile<T>(String fileName) where T : ISerializable, new()
        {
            T value;
            using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            using (var reader = new TextDeserializer(stream)){    value = new T();    value = (T)value.Deserialize(reader);    }
            return value;
        }

        #region Constructors and destructor

        public TextDeserializer(Stream stream) {    m_Reader = new BinaryReader(stream);    }
        ~TextDeserializer() { Dispose(false); }

        public void Dispose() {    Dispose(true); GC.SuppressFinalize(this);    }
        protected virtual void Dispose(bool disposing) {    if (m_Reader != null) m_Reader.Close();    }

        #endregion

        #region ReadXXX

        private readonly String ControlA = ((char)1).ToString();

        /// <summary>
        /// The count is read a byte at a time until a comma, and no comma within 20 bytes rejects
        /// the data. For "5,hello\r\n" the comma sits at index 1, so 5 bytes are read and the next
        /// two, CR LF, are skipped.
        /// </summary>
        public String ReadString()
        {
            var bytes = new byte[20];
            var index = 0;
            do
            {
                m_Reader.Read(bytes, index, 1);
                if (',' == bytes[index]) break; 
            } while (++index != bytes.Length);
            if (index == bytes.Length) throw new InvalidDataException("Deserialization failed.");

            var byteCount = Convert.ToInt32(Encoding.UTF8.GetString(bytes, 0, index));
            var byteValue = m_Reader.ReadBytes(byteCount);

            m_Reader.ReadBytes(2);
            // Undoes the writer's escapes. "~~" goes to a placeholder first and back to "~" last,
            // so a stored "~~n" becomes the text "~n", while "~n" alone becomes a newline.
            return Encoding.UTF8.GetString(byteValue).Replace("~~", ControlA).Replace("~l", "\r\n").Replace("~r", "\r").Replace("~n", "\n").Replace(ControlA, "~");
        }
        public Boolean ReadBoolean()            {   return Convert.ToBoolean(ReadString(), CultureInfo.InvariantCulture);   }
        public Byte ReadByte()                  {   return Convert.ToByte(ReadString(), CultureInfo.InvariantCulture);   }        
        public Int32 ReadInt32()                {   return Convert.ToInt32(ReadString(), CultureInfo.InvariantCulture);   }        
        /// <summary>
        /// Parsed with the invariant culture, which the writer also uses to format it, so the
        /// decimal mark is always '.'.
        /// </summary>
        public Single ReadSingle()              {   return Convert.ToSingle(ReadString(), CultureInfo.InvariantCulture);   }        
        public Double ReadDouble()              {   return Convert.ToDouble(ReadString(), CultureInfo.InvariantCulture);   }        
        public Decimal ReadDecimal()            {   return Convert.ToDecimal(ReadString(), CultureInfo.InvariantCulture);   }        
        public DateTime ReadDate()              {   return DateTime.ParseExact(ReadString(), "yyyy-MM-dd HH-mm-ss-fffff", CultureInfo.InvariantCulture);   }    
        public Guid ReadGuid()                  {   return new Guid(ReadString());   }
        /// <summary>
        /// Arguments are evaluated left to right, so X is read before Y, the order the writer used;
        /// the other composite readers rely on the same rule.
        /// </summary>
        public Point ReadPoint()                {   return new Point(ReadInt32(), ReadInt32());   }
        public PointF ReadPointF()              {   return new PointF(ReadSingle(), ReadSingle());   }
        public Size ReadSize()                  {   return new Size(ReadInt32(), ReadInt32());   }
        public SizeF ReadSizeF()                {   return new SizeF(ReadSingle(), ReadSingle());   }
        public RectangleF ReadRectangleF()      {   return new RectangleF(ReadPointF(), ReadSizeF());    }
        public Color ReadColor()                {   return Color.FromArgb(ReadInt32(), ReadInt32(), ReadInt32(), ReadInt32());   }
        public Font ReadFont()                  {   return new Font(ReadString(), ReadSingle(), (FontStyle)ReadInt32());   }
        /// <summary>
        /// A flag record of 0 means Base64 of UTF-8 text. Any other flag gives an empty string,
        /// though the value record is still consumed.
        /// </summary>
        public String ReadPassword()            {   var encoding = ReadInt32(); var value = ReadString(); return 0 == encoding ? Encoding.UTF8.GetString(Convert.FromBase64String(value)) : String.Empty;   }
        public String ReadPath()                {   return ExpandPathTag(ReadString());    }

        public Int32[] ReadArrayInt32()   
        {   
            var values = new Int32[ReadInt32()];    
            for (var i = 0; i < values.Length ; ++i) values[i] = ReadInt32();    
            return values;    
        }

        public Int32[][] ReadArrayArrayInt32()   
        {   
            var values = new Int32[ReadInt32()][];    
            for (var i = 0; i < values.Length ; ++i) values[i] = ReadArrayInt32();    
            return values;    
        }

        public String[] ReadArrayString()   
        {   
            var values = new String[ReadInt32()];    
            for (var i = 0; i < values.Length ; ++i) values[i] = ReadString();    
            return values;    
        }

        public Point[] ReadArrayPoint()   
        {   
            var values = new Point[ReadInt32()];    
            for (var i = 0; i < values.Length ; ++i) values[i] = ReadPoint();    
            return values;    
        }

        public Guid[] ReadArrayGuid()   
        {   
            var values = new Guid[ReadInt32()];    
            for (var i = 0; i < values.Length ; ++i) values[i] = ReadGuid();    
            return values;    
        }

        public IDictionary<Guid, String> ReadDictionaryGuidString()
        {
            var dictionary = new Dictionary<Guid, String>();
            var count = ReadInt32();
            // The pre-decrement runs the body count times, and a count of 0 or below adds nothing;
            // a repeated Guid makes Dictionary.Add throw.
            while (0 <= --count) 
            {   
                var id = ReadGuid();
                dictionary.Add(id, ReadString());
            }
            return dictionary;
        }
        public IDictionary<Guid, Byte[]> ReadDictionaryGuidArrayByte()
        {
            var dictionary = new Dictionary<Guid, Byte[]>();
            var count = ReadInt32();
            while (0 <= --count) 
            {   
                var id = ReadGuid();
                // Values here are raw bytes after a length record, not escaped text, so exactly
                // that many bytes are taken and then the CR LF.
                dictionary.Add(id, m_Reader.ReadBytes(ReadInt32()));
                m_Reader.ReadBytes(2);
            }
            return dictionary;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Expands a leading %Name% tag into that folder's path, where Name is any
        /// Environment.SpecialFolder member matched case-insensitively: "%programfiles%\App"
        /// becomes the ProgramFiles path plus "\App". A path that does not start with '%' is
        /// returned unchanged, and one with no matching tag throws.
        /// </summary>
        internal static String ExpandPathTag(String taggedPath)
        {
            if (0 < taggedPath.Length && '%' == taggedPath[0])
            {
                foreach (Environment.SpecialFolder specialFolder in Enum.GetValues(typeof(Environment.SpecialFolder)))
                {
                    var folderString = String.Format("%{0}%", specialFolder);
                    if (0 < folderString.Length && 0 == String.Compare(folderString, 0, taggedPath, 0, folderString.Length, true))
                    {
                        return Environment.GetFolderPath(specialFolder) + taggedPath.Substring(folderString.Length);
                    }
                }
                throw new Exception("Unexpected path tag: " + taggedPath);
            }
            return taggedPath;
        }

        #endregion

        #region Member data

        private readonly BinaryReader m_Reader;

        #endregion
    }
}
