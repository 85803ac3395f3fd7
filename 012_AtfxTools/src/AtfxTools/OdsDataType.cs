using System;

namespace AtfxTools
{
    /// <summary>
    /// ODS table column data types
    /// </summary>
    public enum OdsDataType
    {
        /// <summary>
        /// The numbers are the ones written out for each declared attribute type, so existing
        /// values must not be renumbered; new types go at the end.
        /// </summary>
        Unknown = 0,
        String = 1, //! UTF-encoded String
        Short = 2, //! short int (16 bit)
        Float = 3, //! float (4 bytes)
        Boolean = 4, //! Boolean
        Byte = 5, //! byte (8 bit)
        Long = 6, //! long int (32/64 bit )
        Double = 7, //! Double word (8 bytes)
        LongLong = 8, //! Long long (64 bit)
        Id = 9, //! ODSID of an instance object
        Date = 10, //! DateTime
        ByteStr = 11, //! Sequence of Bytes
        Blob = 12, //! Large ByteStr value
        Complex = 13, //! Float part of a complex value
        DComplex = 14, //! Double part of a complex value
        ExternalReference = 15, //! Reference to external data
        /// <summary>
        /// Enum columns are declared together with an enum type, which supplies the names written
        /// for each value.
        /// </summary>
        Enum = 16
    };
}
