/*
 * Writes settings as flat string entries into a custom-properties collection, each under the key
 * "root.key". Typed overloads convert values to invariant-culture strings and all end in one Add
 * call. Sizes and colors become several sub-keys, and paths get a leading special folder replaced
 * by a tag.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using Kofax.ReleaseLib;

namespace GALRANIA.Common
{
	internal class Serializer : IDisposable
	{
		readonly string m_KeyRoot;
		readonly ICustomProperties2 m_Properties;
		
		/// <summary>
		/// Clears the collection first, so it then holds only the entries written through this
		/// instance.
		/// </summary>
		internal Serializer(string keyRoot, ICustomProperties2 properties)
		{
			m_KeyRoot = keyRoot;
			m_Properties = properties;
			m_Properties.RemoveAll();
		}
		~Serializer()
		{
			Dispose(false);
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
		}
		void WriteLine(string key, string value)
		{
			m_Properties.Add(string.Format("{0}.{1}", m_KeyRoot, key), value);
		}
		internal void Write(string key, string value)
		{
			WriteLine(key, value);
		}
		internal void Write(string key, bool value)
		{
			Write(key, value.ToString(CultureInfo.InvariantCulture));
		}
		internal void Write(string key, int value)
		{
			Write(key, value.ToString(CultureInfo.InvariantCulture));
		}
		internal void Write(string key, long value)
		{
			Write(key, value.ToString(CultureInfo.InvariantCulture));
		}
		internal void Write(string key, Guid value)
		{
			Write(key, value.ToString());
		}
		internal void Write(string key, Size value)
		{
			Write(key + ".Width" , value.Width);
			Write(key + ".Height", value.Height);
		}
		/// <summary>
		/// Each channel is a byte widened to the int overload, giving four keys: key.A, key.R,
		/// key.G and key.B.
		/// </summary>
		internal void Write(string key, Color value)
		{
			Write(key + ".A", value.A);
			Write(key + ".R", value.R);
			Write(key + ".G", value.G);	
			Write(key + ".B", value.B);	
		}		
		/// <summary>
		/// Writes two sub-keys: Version set to 1, and Value holding the Base64 of the text's UTF-8
		/// bytes.
		/// </summary>
		internal void WritePassword(string key, string value)
		{
			Write(key + ".Version", 1);
			Write(key + ".Value", Convert.ToBase64String(Encoding.UTF8.GetBytes(value)));
		}
		internal void WritePath(string key, string value)
		{
			Write(key, TagPath(value));
		}
		static string TagPath(string path)
		{
			Environment.SpecialFolder[] specialFolders = new Environment.SpecialFolder[]
			{
				Environment.SpecialFolder.CommonApplicationData,
				Environment.SpecialFolder.DesktopDirectory,
				Environment.SpecialFolder.Personal
			};
			foreach (Environment.SpecialFolder specialFolder in specialFolders)
			{
				string folder = Environment.GetFolderPath(specialFolder);
				if (string.Compare(folder, 0, path, 0, folder.Length, true) == 0)
				{
					return string.Format("%{0}%", specialFolder) + path.Substring(folder.Length);
				}
			}
			return path;
		}
	}
}
