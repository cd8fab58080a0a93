/*
 * Holds an aspect's id, name and XML as read-only values, and gives each aspect a "Name (Id)" text
 * that is also used to sort them.
 */
using System;
using System.Xml;

namespace CB_Alfresco.Alfresco
{
    /// <summary>
    /// This class represents an Alfresco document aspect
    /// </summary>
    public class Aspect : IComparable
    {
        #region Internal Fields

        internal readonly string Id;
        internal readonly string Name;
        internal readonly XmlDocument Xml;

        #endregion Internal Fields

        #region Internal Constructors

        internal Aspect(string id, string name, XmlDocument xml)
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
            // Compares the "Name (Id)" texts with culture-sensitive string order, so any object
            // can be passed in; a null argument throws.
            return ToString().CompareTo(obj.ToString());
        }

        #endregion Public Methods
    }
}
