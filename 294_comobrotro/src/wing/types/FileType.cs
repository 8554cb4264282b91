/*
 * Describes one file type association: its name, its farm-default and overwrite flags, a
 * description, parameters, and the extensions and MIME types it accepts. Every value comes in
 * through the constructor and is read back through properties with private setters.
 * supportsExtension and supportsMimeType scan the arrays without regard to case. Equals and
 * GetHashCode cover every property, and CtxArrays handles the two arrays.
 */
using System;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
    public class FileType
    {
        /// <summary>
        /// FileType constructor.
        /// </summary>
        /// <param name="name">name of the file type.</param>
        /// <param name="isFarmDefault">whether this is a farm default association.</param>
        /// <param name="isOverwrite">whether this should overwrite any existing association for this file type.</param>
        /// <param name="description">description of the file type.</param>
        /// <param name="parameters">parameters of the file type.</param>
        /// <param name="extensions">supplied extensions of the file type.</param>
        /// <param name="mimeTypes">supplied mime types of the file type.</param>
        public FileType(string name,
                        bool isFarmDefault,
                        bool isOverwrite,
                        string description,
                        string parameters,
                        string[] extensions,
                        string[] mimeTypes)
        {
            Name = name;
            IsFarmDefault = isFarmDefault;
            IsOverwrite = isOverwrite;
            Description = description;
            Parameters = parameters;
            SupportedExtensions = extensions;
            SupportedMimeTypes = mimeTypes;
        }

        /// <summary>
        /// Returns true at the first entry that matches without regard to case; an empty array
        /// gives false, and a null SupportedExtensions throws when the foreach starts.
        /// </summary>
        public bool supportsExtension(String extension)
        {
            foreach (var t in SupportedExtensions)
            {
                if (t.EqualsIgnoreCase(extension))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same scan as supportsExtension, but over SupportedMimeTypes.
        /// </summary>
        public bool supportsMimeType(String mimeType)
        {
            foreach (var t in SupportedMimeTypes)
            {
                if (t.EqualsIgnoreCase(mimeType))
                {
                    return true;
                }
            }
            return false;
        }

        public string Name { get; private set; }

        public bool IsFarmDefault { get; private set; }

        public bool IsOverwrite { get; private set; }

        public string Description { get; private set; }

        public string Parameters { get; private set; }

        public string[] SupportedExtensions { get; private set; }

        public string[] SupportedMimeTypes { get; private set; }


        /// <summary>
        /// The two-argument Equals calls resolve to object.Equals, so two null names count as equal
        /// and string values are compared case-sensitively, unlike the extension lookup.
        /// </summary>
        public override bool Equals(Object o)
        {
            FileType other = o as FileType;
            return other != null &&
                   Equals(Name, other.Name) &&
                   IsFarmDefault == other.IsFarmDefault &&
                   IsOverwrite == other.IsOverwrite &&
                   Equals(Description, other.Description) &&
                   Equals(Parameters, other.Parameters) &&
                   CtxArrays.AreEqual(SupportedExtensions, other.SupportedExtensions) &&
                   CtxArrays.AreEqual(SupportedMimeTypes, other.SupportedMimeTypes);
        }

        public override int GetHashCode()
        {
            // Each part is shifted by a different amount before the XOR so that equal values do
            // not cancel: with both flags true, 1<<1 ^ 1<<2 gives 6, not 0.
            return (Name == null ? 0 : Name.GetHashCode()) ^
                IsFarmDefault.GetHashCode() << 1 ^
                IsOverwrite.GetHashCode() << 2 ^
                (Description == null ? 0 : Description.GetHashCode() << 3) ^
                (Parameters == null ? 0 : Parameters.GetHashCode() << 4) ^
                CtxArrays.GetHashCode(SupportedExtensions) ^
                CtxArrays.GetHashCode(SupportedMimeTypes);
        }
    }
}
