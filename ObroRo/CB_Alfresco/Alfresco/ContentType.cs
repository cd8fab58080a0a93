/*
 * Holds a content type's id, name and XML, fixed at construction, and orders content types by
 * their "Name (Id)" display text.
 */
using System;
using System.Xml;

namespace CB_Alfresco.Alfresco
{
    /// <summary>
    /// This class represents an Alfresco content type.
    /// </summary>
    public class ContentType : IComparable
    {
        #region Internal Fields

        internal readonly string Id;
        internal readonly string Name;
        internal readonly XmlDocument Xml;

        #endregion Internal Fields

        #region Internal Constructors

        internal ContentType(string id, string name, XmlDocument xml)
        {
            Id = id;
            Name = name;
            Xml = xml;
        }

        #endregion Internal Constructors

        #region Public Methods

        public override string ToString()
        {
            return Name + " (" + Id + ")";
        }

        public int CompareTo(object obj)
        {
            // Only display texts are compared, so types with equal name and id rank as equal even
            // if their XML differs; null throws.
            return ToString().CompareTo(obj.ToString());
        }

        #endregion Public Methods
    }
}
