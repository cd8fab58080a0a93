/*
 * Writes values as length-prefixed UTF-8 text records that TextDeserializer reads back. Each Write
 * overload reduces its value to strings formatted with the invariant culture and passes each one
 * to WriteLine, which escapes line breaks and frames the record. Composite values, arrays and
 * dictionaries emit several records in a fixed order that the reader must mirror. Paths under a
 * few special folders are stored as %Folder% tags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace Uninstaller.Common
{
    public class TextSerializer : IDisposable
    {
        #region Constructors and destructor

        public TextSerializer(Stream stream) {    m_Writer = new BinaryWriter(stream);    }
        ~TextSerializer() { Dispose(false); }

        public void Dispose() {    Dispose(true); GC.SuppressFinalize(this);    }
        protected virtual void Dispose(bool disposing) { if (m_Writer != null) m_Writer.Close(); }

        #endregion

        #region Write - simple types

        private void WriteLine(String value)
        {            
            // Tildes are doubled before the other escapes are added, and "\r\n" is replaced before
            // a lone "\r" or "\n", so the pair becomes one "~l" token: "a~b\r\nc" becomes
            // "a~~b~lc".
            value = value.Replace("~", "~~").Replace("\r\n", "~l").Replace("\r", "~r").Replace("\n", "~n");        
            var bytes = Encoding.UTF8.GetBytes(value);
            // The prefix counts UTF-8 bytes, not chars: "a~~b~lc" gives "7," while "é" alone gives
            // "2,". The BinaryWriter's default UTF-8 encoding writes the comma, CR and LF chars as
            // one byte each.
            m_Writer.Write(Encoding.UTF8.GetBytes(string.Format("{0}", bytes.Length)));
            m_Writer.Write(',');
            m_Writer.Write(bytes);
            m_Writer.Write('\r');
            m_Writer.Write('\n');
        }

        public void Write(String value)         {   WriteLine(value);   }
        public void Write(Boolean value)        {   Write(value.ToString(CultureInfo.InvariantCulture));   }
        public void Write(Int32 value)          {   Write(value.ToString(CultureInfo.InvariantCulture));   }
        public void Write(Single value)         {   Write(value.ToString(CultureInfo.InvariantCulture));   }
        public void Write(Double value)         {   Write(value.ToString(CultureInfo.InvariantCulture));   }
        public void Write(Decimal value)        {   Write(value.ToString(CultureInfo.InvariantCulture));   }
        public void Write(DateTime value)       {   Write(value.ToString(@"yyyy-MM-dd HH-mm-ss-fffff", CultureInfo.InvariantCulture));   }    
        public void Write(Guid value)           {   Write(value.ToString());   }
        public void Write(Point value)          {   Write(value.X); Write(value.Y);   }
        public void Write(PointF value)         {   Write(value.X); Write(value.Y);   }
        public void Write(Size value)           {   Write(value.Width); Write(value.Height);   }
        public void Write(SizeF value)          {   Write(value.Width); Write(value.Height);   }
        public void Write(RectangleF value)     {   Write(value.Location); Write(value.Size);   }    
        /// <summary>
        /// The components are bytes and go out through the Int32 overload as four records, alpha
        /// first.
        /// </summary>
        public void Write(Color value)          {   Write(value.A); Write(value.R); Write(value.G); Write(value.B);   }
        public void Write(Font value)           {   Write(value.Name); Write(value.Size); Write((Int32)value.Style);   }
        /// <summary>
        /// A flag record of 0, then Base64 of the UTF-8 bytes; ReadPassword decodes only flag 0.
        /// </summary>
        public void WritePassword(String value) {   Write(0); Write(Convert.ToBase64String(Encoding.UTF8.GetBytes(value)));   }
        
        public void WritePath(String value)    
        {   
            Write(TagPath(value));    
        }

        /// <summary>
        /// The count record comes first, then each element; the reader sizes its array from that
        /// count.
        /// </summary>
        public void Write(Int32[] values)   
        {   
            Write(values.Length);   
            foreach (Int32 value in values) Write(value);    
        }

        public void Write(Int32[][] values)   
        {   
            Write(values.Length);   
            foreach (Int32[] value in values) Write(value);    
        }

        public void Write(String[] values)   
        {   
            Write(values.Length);   
            foreach (String value in values) Write(value);    
        }

        public void Write(Point[] values)   
        {   
            Write(values.Length);   
            foreach (Point value in values) Write(value);    
        }

        public void Write(Guid[] values)   
        {   
            Write(values.Length);   
            foreach (Guid value in values) Write(value);    
        }

        public void Write(NumberFormatInfo currencyFormat)
        {
            // A leading 0 record, then six currency settings as separate records in this order.
            Write(0);
            Write(currencyFormat.CurrencySymbol);
            Write(currencyFormat.CurrencyDecimalSeparator);
            Write(currencyFormat.CurrencyDecimalDigits);
            Write(currencyFormat.CurrencyGroupSeparator);
            Write(currencyFormat.CurrencyPositivePattern);
            Write(currencyFormat.CurrencyNegativePattern);
        }
        public void Write(ICollection<KeyValuePair<Guid, String>> value) 
        {
            Write(value.Count); 
            foreach (var pair in value)
            {
                Write(pair.Key);
                Write(pair.Value);
            }
        }
        public void Write(ICollection<KeyValuePair<Guid, Byte[]>> value) 
        {
            Write(value.Count); 
            foreach (var pair in value)
            {
                Write(pair.Key);
                Write(pair.Value.Length);
                // The bytes go straight to the stream with no escaping and no "n," prefix, since
                // the length was already written as its own record; the CR LF after them is what
                // ReadDictionaryGuidArrayByte skips.
                m_Writer.Write(pair.Value);
                m_Writer.Write('\r');
                m_Writer.Write('\n');
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Replaces a matching folder prefix with a %Folder% tag, trying the four folders in array
        /// order and taking the first case-insensitive match. With ProgramFiles at "C:\Program
        /// Files", "c:\program files\App\a.exe" becomes "%ProgramFiles%\App\a.exe". The length
        /// check skips folders for which GetFolderPath returns an empty string, which would
        /// otherwise match any path.
        /// </summary>
        private static String TagPath(String path)
        {
            // Only return tagged paths for a few special folders that are always constant,
            // because that is what we will see in the uninstaller
            var specialFolders = new[]
            {
                Environment.SpecialFolder.CommonApplicationData,
                Environment.SpecialFolder.DesktopDirectory,
                Environment.SpecialFolder.Personal,
                Environment.SpecialFolder.ProgramFiles
            };
            foreach (var specialFolder in specialFolders)
            {
                var folderString = Environment.GetFolderPath(specialFolder);
                if (0 < folderString.Length && 0 == String.Compare(folderString, 0, path, 0, folderString.Length, true))
                {
                    return String.Format(@"%{0}%", specialFolder) + path.Substring(folderString.Length);
                }
            }
            return path;
        }

        #endregion

        #region Member data

        /// <summary>
        /// Owned by this instance; Dispose closes it along with the underlying stream.
        /// </summary>
        private readonly BinaryWriter m_Writer;

        #endregion
    }
}
