/*
 * Declares audio file operations: the file name and format text, plus reads and a bit-depth write
 * that return a Result.
 */
using System;

namespace cylerel.Files
{
    /// <summary>
    /// General audio file
    /// </summary>
    public interface ISoundFile
    {
        string GetFileName();
        string GetFormatDescription();

        Result ReadAll();
        Result ReadHeader();
        Result ReadData();

        Result Write(string fileName, UInt16 bitDepth);
    }
}
