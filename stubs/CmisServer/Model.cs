// STAND-IN: the types, aspects and users of the stand-in CMIS server, read from its model file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CmisServer
{
    public class Model
    {
        public class Type
        {
            public string Id;
            public string ParentId;
            public bool Creatable;
            public string DisplayName;
            public readonly List<Property> Properties = new List<Property>();
        }

        public class Property
        {
            public Type Owner;
            public string Id;
            public string PropertyType;
            public string Updatability;
            public string DisplayName;
        }

        public readonly List<Type> Types = new List<Type>();
        public readonly Dictionary<string, string> Users = new Dictionary<string, string>();

        /// <summary>Reads a model file: "user", "type" and "property" lines, # for comments.</summary>
        public static Model Load(string fileName)
        {
            var model = new Model();
            foreach (string line in File.ReadAllLines(fileName).Select(l => l.Trim()).Where(l => 0 < l.Length && '#' != l[0]))
            {
                string[] words = line.Split(new[] { ' ' }, 5, StringSplitOptions.RemoveEmptyEntries);
                switch (words[0])
                {
                    case "user":
                        model.Users[words[1]] = words[2];
                        break;
                    case "type":
                        model.Types.Add(new Type { Id = words[1], ParentId = "-" == words[2] ? null : words[2], Creatable = "true" == words[3], DisplayName = words[4] });
                        break;
                    case "property":
                        Type owner = model.Types.Last();
                        owner.Properties.Add(new Property { Owner = owner, Id = words[1], PropertyType = words[2], Updatability = words[3], DisplayName = words[4] });
                        break;
                    default:
                        throw new InvalidDataException("Unknown model line: " + line);
                }
            }
            return model;
        }

        /// <summary>The properties of a type: its parent's, then its own.</summary>
        public IEnumerable<Property> PropertiesOf(Type type)
        {
            Type parent = Types.FirstOrDefault(t => t.Id == type.ParentId);
            return (null == parent ? Enumerable.Empty<Property>() : PropertiesOf(parent)).Concat(type.Properties);
        }

        public Type BaseOf(Type type)
        {
            Type parent = Types.FirstOrDefault(t => t.Id == type.ParentId);
            return null == parent ? type : BaseOf(parent);
        }
    }
}
