/*
 * Attribute carrying the name an enum type or enum member gets in an ATFX file, read by AtfxHelper
 * through reflection.
 */
using System;

namespace AtfxTools
{
    [System.AttributeUsage(System.AttributeTargets.Enum | System.AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class AtfxNameAttribute : Attribute
    {
        private readonly string _nameInAtfxFile;

        public AtfxNameAttribute(string nameInAtfxFile)
        {
            _nameInAtfxFile = nameInAtfxFile;
        }

        public string NameInAtfxFile => _nameInAtfxFile;
    }
}
