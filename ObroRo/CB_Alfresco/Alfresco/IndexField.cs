/*
 * Stores an index field's id, name and property type, all read-only after construction.
 */
namespace CB_Alfresco.Alfresco
{
    /// <summary>
    /// This class represents an index field in alfresco.
    /// </summary>
    public class IndexField
    {
        #region Internal Fields

        internal readonly string Id;
        internal readonly string Name;
        internal readonly string PropertyType;

        #endregion Internal Fields

        #region Internal Constructors

        internal IndexField(string id, string name, string propertyType)
        {
            Id = id;
            Name = name;
            PropertyType = propertyType;
        }

        #endregion Internal Constructors

        #region Public Methods

        public override string ToString()
        {
            // Only the name is shown, so two fields with the same name but different ids or types
            // print alike.
            return Name;
        }

        #endregion Public Methods
    }
}
