/*
 * Holds the content matched for a KeywordOptionalSyntax in a keyword container, and copies itself
 * for whole or structural duplication by calling generic base helpers with its own type as the
 * type argument.
 */
using System;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.Core
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class KeywordOptionalStorage : KeywordStorageContainer {

        internal override KeywordStorageBase FullContainerClone(bool DeepCopy)
        {
            return StorageContainerDuplicate<KeywordOptionalStorage>(this, DeepCopy);
        }

        internal override KeywordStorageBase StructureContainerClone(int IncludingThisIndex, ref int IndexIsAtOrHigher)
        {
            // Because IndexIsAtOrHigher is passed by ref, any change the helper makes reaches the
            // caller.
            return StorageContainerDuplicateStructure<KeywordOptionalStorage>(this, IncludingThisIndex, ref IndexIsAtOrHigher);
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public KeywordOptionalStorage()
        {
            //nothing
        }

        /// <summary>
        /// KeywordOptionalSyntax calls this when matching input or creating storage.
        /// </summary>
        public KeywordOptionalStorage(KeywordOptionalSyntax Syntax, UnitSystem UnitSystem)
            : base(Syntax, UnitSystem)
        {
            //nothing
        }
    }
}
