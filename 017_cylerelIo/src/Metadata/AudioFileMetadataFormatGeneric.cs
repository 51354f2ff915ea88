/*
 * Defines string constants that name generic metadata classes and properties, plus two user-data
 * item classes: a named text and a named byte array. Two static routines pack those items into one
 * binary block and unpack it again. UserDataToBinary reads the UserDataText and UserDataBinary
 * lists from a metadata object by reflection. It writes a version word, then one chunk per item:
 * an id, a size patched in after the contents, and contents padded to even length.
 * BinaryToUserData walks the same layout, creates items through the list element type's
 * parameterless constructor, appends them to the target's lists and skips chunks with other ids by
 * their size.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

namespace cylerel.Io.Metadata
{
    public class AudioFileMetadataFormatGeneric
    {
        /// <summary>
        /// Each value is the bare class name. For the two user-data classes declared here it equals
        /// the name given in their AudioFileMetadataClass attribute.
        /// </summary>
        public class ClassNames
        {
            public const string GenericMetadataFormatAiff             = "AudioFileMetadataFormatGenericAiff";
            public const string GenericMetadataFormatFlac             = "AudioFileMetadataFormatGenericFlac";
            public const string GenericMetadataFormatMp3              = "AudioFileMetadataFormatGenericMp3";
            public const string GenericMetadataFormatOggVorbis        = "AudioFileMetadataFormatGenericOggVorbis";
            public const string GenericMetadataFormatWav              = "AudioFileMetadataFormatGenericWav";    
            public const string AudioFileLoopAiff                     = "AudioFileLoopAiff";
            public const string AudioFileLoopMp3                      = "AudioFileLoopMp3";                     
            public const string AudioFileLoopOggVorbis                = "AudioFileLoopOggVorbis";
            public const string AudioFileLoopWav                      = "AudioFileLoopWav";                     
            public const string AudioFileRegionMp3                    = "AudioFileRegionMp3";                   
            public const string AudioFileRegionOggVorbis              = "AudioFileRegionOggVorbis";
            public const string AudioFileRegionWav                    = "AudioFileRegionWav";                   
            public const string AudioFileMarkerAiff                   = "AudioFileMarkerAiff";
            public const string AudioFileMarkerFlac                   = "AudioFileMarkerFlac";                  
            public const string AudioFileMarkerMp3                    = "AudioFileMarkerMp3";
            public const string AudioFileMarkerOggVorbis              = "AudioFileMarkerOggVorbis";
            public const string AudioFileMarkerWav                    = "AudioFileMarkerWav";                   
            public const string AudioFileCommentMp3                   = "AudioFileCommentMp3";
            public const string AudioFileMetadataFormatUserDataText   = "AudioFileMetadataFormatUserDataText";
            public const string AudioFileMetadataFormatUserDataBinary = "AudioFileMetadataFormatUserDataBinary";
        };

        /// <summary>
        /// Loop, region, marker and comment each get one label shared by all formats, while
        /// ClassNames has one entry per format.
        /// </summary>
        public class ClassDescriptions
        {
            public const string GenericMetadataFormatAiff      = "Audio File Metadata Format Generic Aiff";
            public const string GenericMetadataFormatFlac      = "Audio File Metadata Format Generic Flac";
            public const string GenericMetadataFormatMp3       = "Audio File Metadata Format Generic Mp3";
            public const string GenericMetadataFormatOggVorbis = "Audio File Metadata Format Generic OggVorbis";
            public const string GenericMetadataFormatWave      = "Audio File Metadata Format Generic Wave";
            public const string AudioFileLoop                  = "Audio File Loop";
            public const string AudioFileRegion                = "Audio File Region";
            public const string AudioFileMarker                = "Audio File Marker";
            public const string AudioFileComment               = "Audio File Comment";
        };

        /// <summary>
        /// Several values repeat: loop and region offsets both use StartOffset and EndOffset, so a
        /// lookup keyed by this string alone cannot tell them apart. UserDataText and
        /// UserDataBinary must stay equal to the property names UserDataToBinary fetches by
        /// reflection.
        /// </summary>
        public class PropertyNames
        {
            public const string Artist                       = "Artist";                      
            public const string Title                        = "Title";     
            public const string Album                        = "Album";                       
            public const string Date                         = "Date";                        
            public const string Comment                      = "Comment"; 
            public const string Comments                     = "Comments";   
            public const string Track                        = "Track";                       
            public const string Markers                      = "Markers";                    
            public const string Regions                      = "Regions";  
            public const string Loops                        = "Loops";                      
            public const string RootNote                     = "RootNote";   
            public const string MarkerName                   = "Name";                        
            public const string MarkerOffset                 = "Offset";                      
            public const string RegionStartOffset            = "StartOffset";                 
            public const string RegionEndOffset              = "EndOffset";                   
            public const string RegionText                   = "Text";                       
            public const string LoopStartOffset              = "StartOffset";                 
            public const string LoopEndOffset                = "EndOffset";     
            public const string LoopMode                     = "Mode";                        
            public const string LoopCount                    = "Count";    
            public const string LoopType                     = "LoopType";                   
            public const string CommentDescription           = "CommentDescription";
            public const string CommentText                  = "CommentText";     
            public const string UserDataText                 = "UserDataText";   
            public const string UserDataBinary               = "UserDataBinary";   
        };
     
        /// <summary>
        /// Display counterparts of PropertyNames with the same members, using spaced wording where
        /// the name is compound.
        /// </summary>
        public class PropertyDescriptions
        {
            public const string Artist                       = "Artist";                      
            public const string Title                        = "Title";     
            public const string Album                        = "Album";                       
            public const string Date                         = "Date";                        
            public const string Comment                      = "Comment"; 
            public const string Comments                     = "Comments";   
            public const string Track                        = "Track";                       
            public const string Markers                      = "Markers";                    
            public const string Regions                      = "Regions";  
            public const string Loops                        = "Loops";                      
            public const string RootNote                     = "RootNote";   
            public const string MarkerName                   = "Name";                        
            public const string MarkerOffset                 = "Offset";                      
            public const string RegionStartOffset            = "Start Offset";                 
            public const string RegionEndOffset              = "End Offset";                   
            public const string RegionText                   = "Text";                       
            public const string LoopStartOffset              = "Start Offset";                 
            public const string LoopEndOffset                = "End Offset";     
            public const string LoopMode                     = "Mode";                        
            public const string LoopCount                    = "Count";    
            public const string LoopType                     = "Loop Type";                   
            public const string CommentDescription           = "Comment Description";
            public const string CommentText                  = "Comment Text";     
            public const string UserDataText                 = "User Data Text";   
            public const string UserDataBinary               = "User Data Binary";   
        };

        /// <summary>
        /// BinaryToUserData fills Name and Text through reflection by these exact property names,
        /// so renaming either property stops them from being read.
        /// </summary>
        [AudioFileMetadataClass("AudioFileMetadataFormatUserDataText",typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataText))]
        public class AudioFileMetadataFormatUserDataText
        {
            /// <summary>
            /// Equal to the text chunk id literal that UserDataToBinary writes and BinaryToUserData
            /// matches. Those methods use the literal, not this constant, so the two must be kept
            /// equal by hand.
            /// </summary>
            public const int Id = 0x54585455;

            private string name;
            private string text;

            /// <summary>
            /// The fields start null, so the this != rhs guard in op_Assign passes and both strings
            /// are taken from other.
            /// </summary>
            public AudioFileMetadataFormatUserDataText(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataText other)
            {
                op_Assign(other);
            }

            /// <summary>
            /// A default item has non-null Name and Text.
            /// </summary>
            public AudioFileMetadataFormatUserDataText()
            {
                string empty = "";
                name = empty;
                text = empty;
            }

            /// <summary>
            /// Returns this so calls can chain. Strings are immutable, so sharing the references
            /// already gives an independent copy.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataText op_Assign(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataText rhs)
            {
                if (this != rhs) {
                    name = rhs.name;
                    text = rhs.text;
                }

                return this;
            }

            [AudioFileMetadataString("Name","",StringEncoding.Utf8,"","")]
            public string Name
            {
                get {
                    return name;
                }
                set {
                    name = value;
                }
            }

            [AudioFileMetadataString("Text","",StringEncoding.Utf8,"","")]
            public string Text
            {
                get {
                    return text;
                }
                set {
                    text = value;
                }
            }

            public class PropertyNames
            {
                public const string Name = "Name";
                public const string Text = "Text";
            };

            public class PropertyDescs
            {
                public const string Name = "Name";
                public const string Text = "Text";
            };
        };

        /// <summary>
        /// BinaryToUserData sets Name and Data on this type by reflection using these property
        /// names.
        /// </summary>
        [AudioFileMetadataClass("AudioFileMetadataFormatUserDataBinary",typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataBinary))]
        public class AudioFileMetadataFormatUserDataBinary
        {
            /// <summary>
            /// Equal to the binary chunk id literal used by UserDataToBinary and BinaryToUserData,
            /// which do not read this constant.
            /// </summary>
            public const int Id = 0x4E494255;

            private string name;
            private byte[] data;

            public AudioFileMetadataFormatUserDataBinary(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataBinary other)
            {
                op_Assign(other);
            }

            /// <summary>
            /// UserDataToBinary reads Data.Length, so Data must be set before an item is packed.
            /// </summary>
            public AudioFileMetadataFormatUserDataBinary()
            {
                name = "";

                data = null;
            }

            /// <summary>
            /// Makes a deep copy: a non-null source array is duplicated so later edits to either
            /// item's bytes do not reach the other, and null stays null. For example, a 3-byte
            /// source gives a new 3-byte array with the same contents.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataBinary op_Assign(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataBinary rhs)
            {
                if (this != rhs) {
                    name = rhs.name;

                    if (rhs.data != null) {
                        data = new byte[rhs.data.Length];
                        rhs.data.CopyTo(data,0);
                    }
                    else {
                        data = null;
                    }
                }

                return this;
            }

            [AudioFileMetadataString("Name","",StringEncoding.Utf8,"","")]
            public string Name
            {
                get {
                    return name;
                }
                set {
                    name = value;
                }
            }

            /// <summary>
            /// The getter and setter hand out and store the array reference itself, so unlike
            /// op_Assign, callers share the buffer.
            /// </summary>
            [AudioFileMetadataArray("Data",typeof(byte),0,0,0x7FFFFFFF)]
            public byte[] Data
            {
                get {
                    return data;
                }
                set {
                    data = value;
                }
            }
        
            public class PropertyNames
            {
                public const string Name = "Name";
                public const string Data = "Data";
            };

            public class PropertyDescs
            {
                public const string Name = "Name";
                public const string Data = "Data";
            };
        };

        public const int CylerelBinaryBlockVersion = 1;

        /// <summary>
        /// Returns null when both lists are empty, so callers get no block rather than a
        /// header-only one. The casts need the object's UserDataText and UserDataBinary properties
        /// to hold exactly a List of the matching nested type.
        /// </summary>
        public static byte[] UserDataToBinary(AudioFileMetadataFormat metadataFormat)
        {
            List<AudioFileMetadataFormatUserDataText> textList = (List<AudioFileMetadataFormatUserDataText>)metadataFormat.GetType().GetProperty("UserDataText").GetValue(metadataFormat,null);
            List<AudioFileMetadataFormatUserDataBinary> binaryList = (List<AudioFileMetadataFormatUserDataBinary>)metadataFormat.GetType().GetProperty("UserDataBinary").GetValue(metadataFormat,null);
            if (textList.Count == 0 && binaryList.Count == 0) {
                return null;
            }

            MemoryStream memoryStream = new MemoryStream();
            EndianWriter endianWriter = new EndianWriter(memoryStream,false);
            // Block version word, equal to CylerelBinaryBlockVersion; BinaryToUserData accepts any
            // value up to 1.
            endianWriter.WriteInt32(1);
            // A text chunk is laid out as id, 32-bit size, name string, optional pad byte, text
            // string, optional pad byte. The size counts only bytes after the size field.
            int textIndex=0;
            if (0 < textList.Count) {
                do {
                    endianWriter.WriteInt32(0x54585455);
                    // Records where the size belongs and writes a zero placeholder, because the
                    // real size is only known once the contents are written.
                    long sizePosition = memoryStream.Position;
                    endianWriter.WriteInt32(0);
                    int chunkSize = endianWriter.WriteNullTerminatedString(TextEncoding.Utf8EncodedString,textList[textIndex].Name,int.MaxValue);
                    // Pads to an even running length so the next field starts on an even offset in
                    // the chunk. For example, if the name write returns 5, one zero byte makes it
                    // 6.
                    if ((chunkSize & 1) > 0) {
                        chunkSize+= endianWriter.WriteByte(0);
                    }
                    chunkSize+= endianWriter.WriteNullTerminatedString(TextEncoding.Utf8EncodedString,textList[textIndex].Text,int.MaxValue);
                    if ((chunkSize & 1) > 0) {
                        chunkSize+= endianWriter.WriteByte(0);
                    }

                    // Patches the size in, then seeks back to the end so the next chunk is
                    // appended after this one rather than overwriting it.
                    long endPosition = memoryStream.Position;
                    memoryStream.Seek(sizePosition, SeekOrigin.Begin);
                    endianWriter.WriteInt32(chunkSize);
                    memoryStream.Seek(endPosition, SeekOrigin.Begin);

                    ++textIndex;
                }
                while (textIndex < textList.Count);
            }

            int binaryIndex = 0;
            if (0 < binaryList.Count) {
                do {
                    AudioFileMetadataFormatUserDataBinary userDataBinary = binaryList[binaryIndex];
                    // A binary chunk is laid out as id, size, name with pad, a 32-bit data length,
                    // the raw bytes and one final pad. For example, a name returning 5 pads to 6,
                    // a 4-byte length word makes 10, three data bytes give 13, and the pad brings
                    // the stored size to 14.
                    endianWriter.WriteInt32(0x4E494255);
                    long sizePosition = memoryStream.Position;
                    endianWriter.WriteInt32(0);
                    int chunkSize = endianWriter.WriteNullTerminatedString(TextEncoding.Utf8EncodedString,userDataBinary.Name,int.MaxValue);
                    if ((chunkSize & 1) > 0) {
                        chunkSize+= endianWriter.WriteByte(0);
                    }
                    // Only one pad is written, after both the length word and the bytes, so an odd
                    // data length is padded here.
                    chunkSize+= endianWriter.WriteInt32(userDataBinary.Data.Length);
                    chunkSize+= endianWriter.WriteBytes(userDataBinary.Data);
                    if ((chunkSize & 1) > 0) {
                        chunkSize+= endianWriter.WriteByte(0);
                    }

                    long endPosition = memoryStream.Position;
                    memoryStream.Seek(sizePosition, SeekOrigin.Begin);
                    endianWriter.WriteInt32(chunkSize);
                    memoryStream.Seek(endPosition, SeekOrigin.Begin);

                    ++binaryIndex;
                } while (binaryIndex < binaryList.Count);
            }

            memoryStream.Seek(0L, SeekOrigin.Begin);

            return memoryStream.ToArray();
        }

        /// <summary>
        /// Parsed items are appended to the target's existing lists without clearing them first, so
        /// reading the same block twice duplicates items. offset holds the bytes still unread: it
        /// starts at the buffer length, is lowered by each read through ref offset, and the loop
        /// stops when it reaches zero.
        /// </summary>
        public static void BinaryToUserData(byte[] buffer, AudioFileMetadataFormat metadataFormat)
        {
            MemoryStream memoryStream = new MemoryStream(buffer);
            EndianReader endianReader = new EndianReader(memoryStream,false);
            PropertySetState propertySetState = PropertySetState.NotSet;
            int offset = (int)memoryStream.Length;
            // Parsing happens only when the version word is at most 1 and bytes remain after it. A
            // higher version, or a 4-byte buffer holding only the header, leaves the metadata
            // unchanged.
            if (endianReader.ReadInt32(ref offset) <= 1 && offset > 0) {
                do {
                    int chunkId = endianReader.ReadInt32(ref offset);
                    // Text and binary chunks read this size but parse their contents field by
                    // field; only unknown chunks are skipped by it.
                    int chunkSize = endianReader.ReadInt32(ref offset);
                    if (chunkId == 0x54585455) {
                        object textList = metadataFormat.GetPropertyValue("UserDataText", ref propertySetState);
                        object userDataText = null;
                        // The item type is taken from the list's first generic argument and built
                        // with the first constructor that takes no parameters.
                        ConstructorInfo[] constructors = textList.GetType().GetGenericArguments()[0].GetConstructors();
                        for (int j = 0; j < constructors.Length; ++j) {
                            if (constructors[j].GetParameters().Length == 0) {
                                userDataText = constructors[j].Invoke(Type.EmptyTypes);
                                break;
                            }
                        }
                        string name = endianReader.ReadNullTerminatedString(TextEncoding.Utf8EncodedString,0x7FFFFFFF,ref offset);
                        userDataText.GetType().GetProperty("Name").SetValue(userDataText,name,null);
                        // Pad skipping tests the parity of the remaining count, not of bytes read
                        // in this chunk. This matches the writer when the buffer length is even,
                        // since the 4-byte header, the 8-byte chunk headers and the padded
                        // contents are all even. For example, a 30-byte block leaves 26 after the
                        // header and 18 after a chunk header; a 5-byte name leaves 13, which is
                        // odd, so one pad byte is read to reach 12.
                        if ((offset & 1) > 0) {
                            endianReader.ReadByte(ref offset);
                        }
                        string text = endianReader.ReadNullTerminatedString(TextEncoding.Utf8EncodedString,0x7FFFFFFF,ref offset);
                        userDataText.GetType().GetProperty("Text").SetValue(userDataText,text,null);
                        if ((offset & 1) > 0) {
                            endianReader.ReadByte(ref offset);
                        }
                        ((System.Collections.IList)textList).Add(userDataText);
                    }
                    else if (chunkId == 0x4E494255) {
                        object binaryList = metadataFormat.GetPropertyValue("UserDataBinary", ref propertySetState);
                        object userDataBinary = null;
                        ConstructorInfo[] constructors = binaryList.GetType().GetGenericArguments()[0].GetConstructors();
                        for (int k = 0; k < constructors.Length; ++k) {
                            if (constructors[k].GetParameters().Length == 0) {
                                userDataBinary = constructors[k].Invoke(Type.EmptyTypes);
                                break;
                            }
                        }
                        string name = endianReader.ReadNullTerminatedString(TextEncoding.Utf8EncodedString,0x7FFFFFFF,ref offset);
                        userDataBinary.GetType().GetProperty("Name").SetValue(userDataBinary,name,null);
                        if ((offset & 1) > 0) {
                           endianReader.ReadByte(ref offset);
                        }
                        int dataLength = endianReader.ReadInt32(ref offset);
                        // Rejects a negative length, or one longer than the bytes left, before
                        // ReadBytes is asked to read it.
                        if (dataLength < 0 || dataLength > offset) {
                            throw new InvalidDataException("User data binary length exceeds the remaining block size.");
                        }
                        // The array read here is handed to the Data setter as it is, without a
                        // further copy.
                        byte[] data = endianReader.ReadBytes(dataLength, ref offset);
                        userDataBinary.GetType().GetProperty("Data").SetValue(userDataBinary, data, null);
                        if ((offset & 1) > 0) {
                            endianReader.ReadByte(ref offset);
                        }
                        ((System.Collections.IList)binaryList).Add(userDataBinary);
                    }
                    else {
                        // Chunks with any other id are skipped by their stored size after the same
                        // bounds check, so they do not stop the known chunks that follow from
                        // being read.
                        if (chunkSize < 0 || chunkSize > offset) {
                            throw new InvalidDataException("Chunk size exceeds the remaining block size.");
                        }
                        endianReader.ReadBytes(chunkSize, ref offset);
                    }
                } while (offset > 0);
            }
        }
    };
}
