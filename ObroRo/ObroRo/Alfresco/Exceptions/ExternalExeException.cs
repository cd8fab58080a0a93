using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ObroRo.Alfresco.Exceptions
{
    public class ExternalExeException
    {
        /// <summary>
        /// desirialize the exception that happen on external programm from a binary file
        /// </summary>
        /// <param name="fileName">the bin file path</param>
        /// <returns>return an exception object that contains information about external exception (or null if the serialized file doesn't exists)</returns>
        public static Exception Deserialize(string fileName)
        {
            if (File.Exists(fileName) == false)
                return null;

            using (Stream stream = File.Open(fileName, FileMode.Open))
            {
                var binaryFormatter = new BinaryFormatter();
                binaryFormatter.Binder = new ExceptionOnlyBinder();
                return (Exception)binaryFormatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// only lets the types that make up a serialized exception be created
        /// </summary>
        private sealed class ExceptionOnlyBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                while (type.IsArray)
                    type = type.GetElementType();

                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
                    return true;

                if (typeof(Exception).IsAssignableFrom(type))
                    return true;

                string fullName = type.FullName ?? string.Empty;
                return fullName == "System.Collections.ListDictionaryInternal"
                    || fullName.StartsWith("System.Collections.ListDictionaryInternal+", StringComparison.Ordinal)
                    || fullName == "System.Runtime.Serialization.SafeSerializationManager";
            }
        }

    }
}
