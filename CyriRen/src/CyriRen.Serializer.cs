using System;

namespace CyriRen
{
    /* 
     * Attributes to be used to indicate a field in an entity should
     * be serialized, what it is played as in the saving/loading, and
     * whether the entity must be remade in an as-loaded version of the
     * game
     */
    /// <summary>
    /// Used to declare a class as a MapEntity, which can then be
    /// serialized to the level file. That is, an Entity that can be
    /// created from the Map Editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MapEntity : Attribute
    {
    }
    /// <summary>
    /// Used to declare a field in a MapEntity as a MapProperty. That is, a
    /// value that can be set in the Map Editor, or when an entity is created
    /// from the SpawnMap, and existing therein until it is removed. Can
    /// be fundamental type or string types by default, may define
    /// properties to be used for those values based on the Pi/Tri primitive
    /// classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MapProperty : Attribute
    {
        /// <summary>
        /// An empty Name means no alternative name was given.
        /// </summary>
        public string Name = string.Empty;
        public MapProperty()
            : base()
        {
            Name = string.Empty;
        }
        public MapProperty(string _Name)
            : base()
        {
            Name = _Name;
        }
    }
}
