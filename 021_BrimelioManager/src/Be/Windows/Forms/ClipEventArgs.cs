/*
 * Declares the text-or-hex search choice, the upper-or-lower hex casing choice, a byte-to-char
 * conversion contract, and a byte store contract. The store reads, writes, inserts and deletes by
 * long index, reports its length and raises change events, and says which edits it supports.
 */
using System;

namespace Be.Windows.Forms
{
    public enum FindType
    {
        Text,
        Hex,
    }

    public enum HexCasing
    {
        Upper,
        Lower,
    }

    public interface IByteCharConverter
    {
        char ToChar(byte b);

        byte ToByte(char c);
    }

    public interface IByteProvider
    {

        byte ReadByte(long index);

        void WriteByte(long index, byte value);

        void InsertBytes(long index, byte[] bs);

        void DeleteBytes(long index, long length);

        long Length { get; }

        event EventHandler LengthChanged;

        bool HasChanges();

        void ApplyChanges();

        event EventHandler Changed;

        bool SupportsWriteByte();				

        bool SupportsInsertBytes();				

        bool SupportsDeleteBytes();				

    }

}
