using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// This class provides a new data construct (based on a byte list) and provides a toolset for interacting between the byte
    /// based up array and the managed types.
    /// </summary>
    public class ByteBuffer : List<byte>
    {
        //public constructors
        public ByteBuffer() : base( )
        {
        }

        public ByteBuffer(Int32 capacity) : base( capacity )
        {
        }

        public ByteBuffer(IEnumerable<byte> collection) : base( collection )
        {
        }

        /// <summary>
        /// GetRange throws ArgumentException when index plus count runs past the end of the
        /// collection. The source is copied into a list first.
        /// </summary>
        public ByteBuffer(IEnumerable<byte> collection, Int32 index, Int32 count) : base( collection.ToList().GetRange( index, count ) )
        {
        }

        /// <summary>
        /// This takes everything from index to the end, and an index equal to the length gives an
        /// empty buffer. The source is enumerated twice, once for the copy and once for Count.
        /// </summary>
        public ByteBuffer(IEnumerable<byte> collection, Int32 index) : base( collection.ToList().GetRange( index, (collection.Count( ) - index) ) )
        {
        }

        /// <summary>
        /// The object goes through AddBytes, so a type it rejects throws InvalidCastException here.
        /// </summary>
        public ByteBuffer(Object data) : this( )
        {
            AddBytes( data );
        }

        //private members
        static private Boolean InterfaceFilter(Type m, Object filterCriteria)
        {
            return m.ToString( ).Equals( filterCriteria.ToString( ), StringComparison.OrdinalIgnoreCase );
        }

        /// <summary>
        /// Interfaces are matched by type name, compared case-insensitively, rather than by Type
        /// identity.
        /// </summary>
        static private Boolean ImplementsInterface(Type type, Type interfaceType)
        {
            return type.FindInterfaces( InterfaceFilter, interfaceType ).Length > 0;
        }

        //public string handlers
        public void AddAsciiBytes(String value)
        {
            AddRange( Encoding.ASCII.GetBytes( value ) );
        }

        public void AddUnicodeBytes(String value)
        {
            AddRange( Encoding.Unicode.GetBytes( value ) );
        }

        //public object handlers
        /// <summary>
        /// This method attempts to add values as bytes to the end of the ByteBuffer. For objects that hold underlying byte values,
        /// those values are directly added. Strings are added as ASCII bytes and primitive values are added as their byte representation.
        /// </summary>
        public void AddBytes(Object value)
        {
            // A null value throws NullReferenceException here. Multi-byte values go through
            // BitConverter, so their byte order is the machine's: on little-endian hardware the
            // int 1 adds 01 00 00 00. A bool adds one byte and a char adds two.
            Type thisType = value.GetType( );
            Type baseType = null;
            IEnumerable<byte> tempBytes = null;

            if( thisType.IsEnum ) { baseType = Enum.GetUnderlyingType( thisType ); }

            if( thisType == typeof(byte) || baseType == typeof(byte) || baseType == typeof(sbyte) )
            {
                // A single byte is appended directly, without BitConverter.
                Add( (byte)value );
                return;
            }
            else if( thisType == typeof(byte[]) ) { tempBytes = (byte[])value; }
            else if( ImplementsInterface( thisType, typeof(IEnumerable<byte>) ) ) { tempBytes = (IEnumerable<byte>)value; }
            else if( thisType == typeof(string) ) { tempBytes = Encoding.ASCII.GetBytes( (string)value ); }
            else if( thisType == typeof(bool) ) { tempBytes = BitConverter.GetBytes( (bool)value ); }
            else if( thisType == typeof(char)  || baseType == typeof(char) ) { tempBytes = BitConverter.GetBytes( (char)value ); }
            else if( thisType == typeof(double) || baseType == typeof(double) ) { tempBytes = BitConverter.GetBytes( (double)value ); }
            else if( thisType == typeof(short) || baseType == typeof(short) ) { tempBytes = BitConverter.GetBytes( (short)value ); }
            else if( thisType == typeof(int) || baseType == typeof(int) ) { tempBytes = BitConverter.GetBytes( (int)value ); }
            else if( thisType == typeof(long) || baseType == typeof(long) ) { tempBytes = BitConverter.GetBytes( (long)value ); }
            else if( thisType == typeof(float) || baseType == typeof(float) ) { tempBytes = BitConverter.GetBytes( (float)value ); }
            else if( thisType == typeof(ushort) || baseType == typeof(ushort) ) { tempBytes = BitConverter.GetBytes( (ushort)value ); }
            else if( thisType == typeof(uint) || baseType == typeof(uint) ) { tempBytes = BitConverter.GetBytes( (uint)value ); }
            else if( thisType == typeof(ulong) || baseType == typeof(ulong) ) { tempBytes = BitConverter.GetBytes( (ulong)value ); }
            else { throw new InvalidCastException( "Unable to cast type '" + thisType.Name + "' to byte or byte array." ); }

            AddRange( tempBytes );
        }

        public void AddBytes(Object[] values)
        {
            // Each element is converted on its own, so if one fails, the elements before it stay
            // added.
            foreach( Object thisType in values ) { AddBytes( thisType ); }
        }

        public void AddBytes(ICollection collection)
        {
            foreach( Object thisType in collection ) { AddBytes( thisType ); }
        }

        public void TrimZerosFromEnd()
        {
            // This cuts from the first zero byte onward, not only trailing zeros: 41 00 42 becomes
            // 41. With no zero byte the buffer is unchanged.
            Int32 index = IndexOf( 0 );

            if( index >= 0 ) { RemoveRange( index, (Count - index) ); }
        }

        //public byte[] retrieval members
        public byte[] ToArray(Boolean reverseEndian = false)
        {
            // The IEnumerable<byte> cast reaches the extension method, because a plain ToArray() call
            // here would bind back to this overload and recurse. Reversing flips the whole buffer,
            // so 01 02 03 becomes 03 02 01.
            return reverseEndian ? this.Reverse<byte>( ).ToArray( ) : ((IEnumerable<byte>)this).ToArray( );
        }

        //start index
        public byte[] ToArray(Int32 startIndex, Boolean reverseEndian = false)
        {
            // A startIndex equal to Count gives an empty array, and one beyond it throws.
            return reverseEndian ? GetRange( startIndex, (Count - startIndex) ).Reverse<byte>( ).ToArray( ) : GetRange( startIndex, (Count - startIndex) ).ToArray( );
        }

        //start & count
        public byte[] ToArray(Int32 startIndex, Int32 count, Boolean reverseEndian = false)
        {
            Byte[] workArray = GetRange( startIndex, count ).ToArray( );

            return reverseEndian ? workArray.Reverse( ).ToArray( ) : workArray;
        }

        //Byte to String retrieval members
        public String StringFromAsciiBytes()
        {
            // Trimming works on a copy so this buffer keeps its bytes. The text ends at the first
            // zero byte.
            ByteBuffer tempBuffer = new ByteBuffer( this );

            tempBuffer.TrimZerosFromEnd( );

            return Encoding.ASCII.GetString( tempBuffer.ToArray( ) );
        }

        public String StringFromUnicodeBytes()
        {
            ByteBuffer tempBuffer = new ByteBuffer( this );

            Int32 index = tempBuffer.IndexOf( 0 );

            if( index >= 0 ) { tempBuffer.RemoveRange( index + 1, (tempBuffer.Count - (index + 1)) ); }

            return Encoding.Unicode.GetString( tempBuffer.ToArray( ) );
        }

        //byte[] retrieval support
        static public Byte[] GetByteArray(ICollection<byte> collection, Int32 startIndex, Boolean reverseEndian = false)
        {
            return new ByteBuffer( collection, startIndex ).ToArray( reverseEndian );
        }

        static public Byte[] GetByteArray(ICollection<byte> collection, Int32 startIndex, Int32 count, Boolean reverseEndian = false)
        {
            return new ByteBuffer( collection, startIndex, count ).ToArray( reverseEndian );
        }

        //byte evaluation methods
        public Boolean Equals(IEnumerable<byte> other)
        {
            // A null or different-length sequence returns false before any byte is compared. This
            // method overloads Object.Equals rather than overriding it.
            if( ( other == null ) || ( ! Count.Equals( other.Count( ) ) ) ) { return false; }

            return this.SequenceEqual( other );
        }

        //static methods
        /// <summary>
        /// This static method converts a byte array to an equivalent string representation of that byte array, one byte to two hex characters.
        /// </summary>
        static public String ByteArrayToHexString(Byte[] buffer)
        {
            // Each byte becomes two uppercase characters with no separators, so 0x3C gives "3C".
            // Adding 0x37 turns 10 to 15 into 'A' to 'F', and adding 0x30 turns 0 to 9 into '0' to
            // '9'.
            Char[] hexChars = new Char[buffer.Length * 2];

            for( Int32 index = 0; index < buffer.Length; index++ )
            {
                Byte newByte = (Byte)( buffer[index] >> 4 );

                hexChars[index * 2] = (Char)( ( newByte > 9 ) ? newByte + 0x37 : newByte + 0x30 );

                newByte = (Byte)( buffer[index] & 0x0F );

                hexChars[(index * 2) + 1] = (Char)( ( newByte > 9 ) ? newByte + 0x37 : newByte + 0x30 );
            }

            return new String( hexChars );
        }

        /// <summary>
        /// This static method converts a hex string (2 characters per byte) into a byte array.
        /// </summary>
        static public Byte[] HexStringToByteArray(String hexString)
        {
            // An odd-length string drops its last character. Only '0' to '9' and 'A' to 'F' map to
            // nibble values 0 to 15. For example, "3C" gives 0x30 + 0x0C = 0x3C.
            Byte[] newBytes = new Byte[hexString.Length / 2];
            Int32  byteLo;
            Int32  byteHi;

            for( Int32 index = 0; index < newBytes.Length; index++ )
            {
                byteHi = hexString[index * 2];
                byteHi = ( ( byteHi > 0x39 ) ? ( byteHi - 0x37 ) : ( byteHi - 0x30 ) ) << 0x04;

                byteLo = hexString[(index * 2) + 1];
                byteLo = ( ( byteLo > 0x39 ) ? ( byteLo - 0x37 ) : ( byteLo - 0x30 ) ) & 0x0F;

                newBytes[index] = (Byte)( byteHi + byteLo );
            }

            return newBytes;
        }

        /// <summary>
        /// This method accepts a comma delimited series of hex bytes encoded as the upper and lower 4-bits of each byte, something like: FF,74,A3. This
        /// method will convert these values to a ByteBuffer.
        /// </summary>
        public static ByteBuffer ParseCsvByteString(String csvBytes)
        {
            ByteBuffer newBuffer = new ByteBuffer( );

            // Null or empty input returns an empty buffer.
            if( ! String.IsNullOrEmpty( csvBytes ) )
            {
                foreach( String thisByte in csvBytes.Split( ',' ) )
                {
                    // AllowHexSpecifier accepts no spaces and no "0x" prefix, so " 74" or an empty
                    // entry throws FormatException, which is logged and skipped. A value above FF
                    // throws OverflowException, which is not caught here.
                    try
                    {
                        newBuffer.Add( Byte.Parse( thisByte, NumberStyles.AllowHexSpecifier ) );
                    }
                    catch( FormatException exception )
                    {
                        Log.LogWarning( "Failed to parse '{0}'. ({1})", thisByte, exception );
                    }
                }
            }

            return newBuffer;
        }
    }
}
