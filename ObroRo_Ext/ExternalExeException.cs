/*
 * Writes an exception with BinaryFormatter into a file, creating the file or replacing any
 * existing one.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ObroRo_Ext
{
	public class ExternalExeException
	{
		public static void Serialize(Exception exc, string fileName)
		{
			using (Stream stream = File.Open(fileName, FileMode.Create))
			{
				BinaryFormatter bin = new BinaryFormatter();
				bin.Serialize(stream,exc);
			}
		}
	}
}
