/*
 * Wraps an audio stream in a file type built on the AudioFileLibSndFile base, always passing it a
 * new MultichannelBehaviour. It reports that it can append and seek. Every metadata hook is empty,
 * and the generic metadata getter returns null, so this type neither reads nor writes tags.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using cylerel.Io.Metadata;
using System.IO;

namespace cylerel.Io
{
    internal sealed class AudioFileAu : AudioFileLibSndFile
    {
        protected AudioFileAu()
        {
        }

        /// <summary>
        /// Each public constructor hands the base a fresh MultichannelBehaviour. This one also
        /// forwards the AudioFileInfo that describes the file.
        /// </summary>
        public AudioFileAu(Stream stream, FileAccess fileAccess, AudioFileInfo newFileInfo) :
            base(stream,fileAccess,newFileInfo,new MultichannelBehaviour())
        {
        }

        public AudioFileAu(Stream stream, FileAccess fileAccess) :
            base(stream,fileAccess,new MultichannelBehaviour())
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public sealed override bool ValidateAudioFileInfo()
        {
            // A null FileInfo yields false instead of throwing. Otherwise the result depends only
            // on Format.
            return FileInfo != null && FileInfo.Format == AudioFormat.Wave;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsStreamOfAudioFileType(Stream stream)
        {
            return false;
        }

        public sealed override AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
        {
            return null;
        }

        public sealed override void SetMetadataUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
        {
        }

        public override bool CanAppend
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return true;
            }
        }

        public override bool CanSeek
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return true;
            }
        }

        protected sealed override void LoadMetadata()
        {
        }

        protected sealed override void SaveMetadataFileStart()
        {
        }

        protected sealed override void SaveMetadataFileEnd()
        {
        }

        /// <summary>
        /// Both branches pass the disposing flag through to the base. The finally makes the base
        /// run even if managed cleanup placed in the try were to throw.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            if (disposing) {
                try {
                }
                finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    };
}
