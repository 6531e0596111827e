/*
 * Shared zip types: compression method codes, update and Zip64 modes, the stages and strategy of
 * an archive test, and interfaces that supply entry data and scratch storage. Through the storage
 * interface an archive is written either to temporary output and then converted to final, or by
 * opening a stream for direct update, matching the Safe and Direct update modes.
 */
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
    public enum CompressionMethod
    {
        /// <summary>
        /// 0 and 8 are the zip format's codes for stored and deflated data.
        /// </summary>
        Stored = 0,
        Deflated = 8,
        Deflate64 = 9,
        BZip2 = 11,
        WinZipAES = 99
    }

    public enum FileUpdateMode
    {
        Safe = 0,
        Direct = 1
    }

    public interface IArchiveStorage
    {
        FileUpdateMode UpdateMode { get; }

        Stream GetTemporaryOutput();

        Stream ConvertTemporaryToFinal();

        Stream MakeTemporaryCopy(Stream stream);

        Stream OpenForDirectUpdate(Stream stream);

        void Dispose();
    }

    public interface IDynamicDataSource
    {
        Stream GetSource(ZipEntry entry, string name);
    }

    public interface IStaticDataSource
    {
        Stream GetSource();
    }

    internal interface ITaggedDataFactory
    {
        /// <summary>
        /// Builds tagged extra data from a short tag and the count bytes starting at offset in
        /// data.
        /// </summary>
        ITaggedData Create(short tag, byte[] data, int offset, int count);
    }

    public enum TestOperation
    {
        Initialising = 0,
        EntryHeader = 1,
        EntryData = 2,
        EntryComplete = 3,
        MiscellaneousTests = 4,
        Complete = 5
    }

    public enum TestStrategy
    {
        FindFirstError = 0,
        FindAllErrors = 1
    }

    public enum UseZip64
    {
        Off = 0,
        On = 1,
        Dynamic = 2
    }

    public delegate void ZipTestResultHandler(TestStatus status, string message);
}
