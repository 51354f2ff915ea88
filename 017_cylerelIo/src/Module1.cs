/*
 * Collects the native entry points this audio I/O layer calls: libFLAC, libsndfile, LAME, mpg123,
 * libogg and libvorbis, plus C++ runtime, allocation and exception hooks. Small static helpers
 * play the part of C++ standard-library members (allocators, char moves, exception destructors). A
 * family of "root" helpers lets a native struct keep a managed object alive: the struct's first 8
 * bytes hold a GCHandle, written by a Create method, read by Get/To, retargeted by Assign and
 * released by Free, in that order. The libsndfile virtual I/O callbacks use the same handle idea:
 * they reach an AudioFileLibSndFile through the context pointer and forward to its BaseStream. The
 * rest drives module start-up and shutdown through the static fields below: per-stage load-error
 * messages, a reference-counted lock, encoded at-exit tables and the DllMain reason checks.
 */
using System;
using System.Collections.Generic;
using b;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;

internal partial class Module1 {
    /// <summary>
    /// Every static here is marked FixedAddressValueType, so its storage stays at one address for
    /// the life of the app domain and native code may keep a pointer to it. initStateFirst is one
    /// of four progress states, and its Reset method writes (Progress.State)0 into it.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State initStateFirst;
    /// <summary>
    /// Cleared to false by ResetDomainFlag.
    /// </summary>
    [FixedAddressValueType]
    internal static bool domainFlag;
    /// <summary>
    /// Second of the four progress states, zeroed by ResetInitStateSecond.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State initStateSecond;
    /// <summary>
    /// Third progress state, zeroed by ResetInitStateThird.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State initStateThird;
    /// <summary>
    /// Gate for DomainUnload. Interlocked.Exchange sets it to 1 and returns the old value, so only
    /// the first caller that finds 0 runs the exit path. ResetUninitialized puts it back to 0 so a
    /// later unload can run again.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitialized;
    /// <summary>
    /// DomainUnload returns at once while this is 0, so no exit callback runs for a module that
    /// never got this far. ResetInitialized writes 0 here.
    /// </summary>
    [FixedAddressValueType]
    internal static int initialized;
    /// <summary>
    /// Fourth progress state, zeroed by ResetInitStateFourth.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State initStateFourth;
    /// <summary>
    /// Capacity of the app-domain exit table in entries. _initatexit_app_domain sets it to 32,
    /// which is the 256-byte block divided into 8-byte function-pointer slots.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// Start of the app-domain exit table. It holds the EncodePointer form of the address, so
    /// DecodePointer must be applied before it is dereferenced.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    /// <summary>
    /// End marker for the same table. It starts as a copy of the encoded begin pointer, so the span
    /// between the two starts at zero.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Number of outstanding lock references. AddLockReference raises it and ReleaseLockReference
    /// lowers it; when it reaches 0, akl is called.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockCount;
    /// <summary>
    /// Raw GCHandle value for the lock object, or null. GetLockHandle turns a non-null value back
    /// into a GCHandle, and SetLockObject nulls it before handing the new object to akj.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;

    /// <summary>
    /// Windows API that reverses EncodePointer. A pointer stored in encoded form is not a usable
    /// address until it passes through here. The ReliabilityContract says the call neither corrupts
    /// state nor fails, which allows it inside constrained execution regions.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint="DecodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* DecodePointer(void* Ptr);

    /// <summary>
    /// Windows API that encodes a pointer in a per-process way. _initatexit_m and
    /// _initatexit_app_domain store only the encoded address of their exit table.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint="EncodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* EncodePointer(void* Ptr);

    /// <summary>
    /// From here most imports use cdecl with SetLastError, so the marshaler saves the OS last-error
    /// value after each call. Pointer parameters go across as raw addresses, and the caller must
    /// keep the pointed-to memory valid for the whole call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.locale.id* akx(std.locale.id* p0, ulong p1);

    /// <summary>
    /// Native allocation of p0 bytes. Allocate, AllocateOther and AllocateChars call it, and when
    /// it returns null they call alg and return null themselves.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong p0);

    /// <summary>
    /// The next five imports are the C++ runtime's exception-handling entry points for sizing,
    /// detecting rethrow, throwing, registering and unregistering exception objects.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    /// <summary>
    /// Throws a native C++ exception: p0 is the exception object and p1 is its throw-information
    /// record.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);

    /// <summary>
    /// Exception filter used by the C++ runtime when a native exception crosses a managed frame.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void aky(void* p0);

    /// <summary>
    /// Registration counterpart to __CxxUnregisterExceptionObject; the two are expected to be
    /// paired around handling of one exception object.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* akz(ulong p0);

    /// <summary>
    /// Standard memmove: copies p2 bytes and is correct even when source and destination overlap.
    /// It returns the destination, which MoveChars passes back to its caller.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    /// <summary>
    /// Copies one exception_ptr into another; AssignExceptionPtr is a thin wrapper over it.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ala(sbyte* p0);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std._Lockit* alb(std._Lockit* p0, int p1);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void alc(std._Lockit* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ald(sbyte* p0);

    /// <summary>
    /// alf is the routine that DestroyRuntimeError, DestroySystemError and DestroyIosFailure call,
    /// each after casting its object to std.exception*.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.exception* ale(std.exception* p0, std.exception* p1);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void alf(std.exception* p0);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void alg();

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* alh(int p0);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* ali(int p0);

    /// <summary>
    /// Unlike most neighbouring imports, these declarations carry PreserveSig and no DllImport
    /// attribute; each signature is taken exactly as written.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe FLAC.Decoder.Stream* alj(FLAC.Decoder.Stream* p0);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void alk(FLAC.Decoder.Stream* p0);

    /// <summary>
    /// libFLAC metadata setters return a FLAC boolean as int, nonzero on success. The trailing int
    /// on the setters is libFLAC's copy flag: nonzero makes the library duplicate the buffer, zero
    /// hands the buffer over to the metadata object.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FLAC__metadata_object_picture_set_description(FLAC__StreamMetadata* p0, byte* p1, int p2);

    /// <summary>
    /// p1 points at p2 bytes of picture data.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe int FLAC__metadata_object_picture_set_data(FLAC__StreamMetadata* p0, byte* p1, uint p2, int p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe int FLAC__metadata_object_application_set_data(FLAC__StreamMetadata* p0, byte* p1, uint p2, int p3);

    /// <summary>
    /// The vorbis comment entry is passed by value. The struct holds a length and a pointer, so the
    /// bytes it points to must stay valid for the call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe int FLAC__metadata_object_vorbiscomment_set_vendor_string(FLAC__StreamMetadata* p0, FLAC__StreamMetadata_VorbisComment_Entry p1, int p2);

    /// <summary>
    /// Grows or shrinks the seek table to p1 points; the call fails (returns 0) if the memory
    /// cannot be obtained.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FLAC__metadata_object_seektable_resize_points(FLAC__StreamMetadata* p0, uint p1);

    /// <summary>
    /// Allocates a fresh metadata block of the given type, or returns null if allocation fails.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe FLAC__StreamMetadata* FLAC__metadata_object_new(FLAC__MetadataType p0);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FLAC__metadata_object_picture_set_mime_type(FLAC__StreamMetadata* p0, sbyte* p1, int p2);

    /// <summary>
    /// Sets comment slot p1. That slot must already exist, so
    /// FLAC__metadata_object_vorbiscomment_resize_comments has to be called first.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe int FLAC__metadata_object_vorbiscomment_set_comment(FLAC__StreamMetadata* p0, uint p1, FLAC__StreamMetadata_VorbisComment_Entry p2, int p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe int FLAC__metadata_object_vorbiscomment_resize_comments(FLAC__StreamMetadata* p0, uint p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe FLAC.Encoder.Stream* all(FLAC.Encoder.Stream* p0);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void alm(FLAC.Encoder.Stream* p0);

    /// <summary>
    /// Checks a cue sheet against the FLAC format rules. p1 selects the CD-DA rule set, and on
    /// failure *p2 receives a static message naming the violation.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FLAC__format_cuesheet_is_legal(FLAC__StreamMetadata_CueSheet* p0, int p1, sbyte** p2);

    /// <summary>
    /// Resizes the index list of track p1 to p2 entries. The track itself must exist, which
    /// FLAC__metadata_object_cuesheet_resize_tracks ensures.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FLAC__metadata_object_cuesheet_track_resize_indices(FLAC__StreamMetadata* p0, uint p1, uint p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe int FLAC__metadata_object_cuesheet_resize_tracks(FLAC__StreamMetadata* p0, uint p1);

    /// <summary>
    /// libsndfile imports. sf_close releases the handle that sf_open_virtual returned and must be
    /// the last call made on it.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int sf_close(SNDFILE_tag* p0);

    /// <summary>
    /// Counts are in frames, not samples: a frame holds one float per channel, so writing 1024
    /// stereo frames reads 2048 floats from p1. The return value is the number of frames actually
    /// written.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe long sf_writef_float(SNDFILE_tag* p0, float* p1, long p2);

    /// <summary>
    /// Same frame convention as sf_writef_float. A return value smaller than p2 means the end of
    /// the data was reached.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe long sf_readf_float(SNDFILE_tag* p0, float* p1, long p2);

    /// <summary>
    /// p2 follows C whence numbering (0 start, 1 current, 2 end), the same numbering VirtualSeek
    /// maps onto SeekOrigin.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long sf_seek(SNDFILE_tag* p0, long p1, int p2);

    /// <summary>
    /// Opens audio through a callback table instead of a file. The Virtual* methods below read p3
    /// as a GCHandle to an AudioFileLibSndFile, so that is what p3 must carry. On success p2 gives
    /// the open mode and p3's handle must stay allocated until sf_close.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe SNDFILE_tag* sf_open_virtual(SF_VIRTUAL_IO* p0, int p1, SF_INFO* p2, void* p3);

    /// <summary>
    /// LAME takes the left and right channels as separate float arrays, with p3 samples per
    /// channel. It writes MP3 bytes into p4 (capacity p5) and returns the byte count, or a negative
    /// value on error.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int lame_encode_buffer_ieee_float(lame_global_struct* p0, float* p1, float* p2, int p3, byte* p4, int p5);

    /// <summary>
    /// Total length in samples as mpg123 currently knows it; with a feed-based handle this may be
    /// unknown until enough data has passed through.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int mpg123_length(mpg123_handle_struct* p0);

    /// <summary>
    /// Drains MP3 frames still buffered inside the encoder into p1. It belongs after the last
    /// lame_encode_buffer_ieee_float call and before lame_get_lametag_frame and lame_close.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int lame_encode_flush(lame_global_struct* p0, byte* p1, int p2);

    /// <summary>
    /// Releases the encoder created by lame_init; the pointer is unusable afterwards.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int lame_close(lame_global_struct* p0);

    /// <summary>
    /// Feeds p2 input bytes from p1 and decodes up to p4 bytes of PCM into p3; *p5 receives the
    /// number of bytes produced. The return code reports conditions such as needing more input or a
    /// new output format.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int mpg123_decode(mpg123_handle_struct* p0, byte* p1, ulong p2, byte* p3, ulong p4, ulong* p5);

    /// <summary>
    /// Fixes the encoder settings. The lame_set_* calls must come before it and encoding only after
    /// it.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int lame_init_params(lame_global_struct* p0);

    /// <summary>
    /// Reports rate, channel count and sample encoding through the three out pointers. It is
    /// meaningful once the decoder has seen enough input to know the format.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int mpg123_getformat(mpg123_handle_struct* p0, int* p1, int* p2, int* p3);

    /// <summary>
    /// Creates an encoder with defaults, or returns null. The setters below then adjust it before
    /// lame_init_params.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe lame_global_struct* lame_init();

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int lame_set_num_channels(lame_global_struct* p0, int p1);

    /// <summary>
    /// Passing 0 stops LAME from writing ID3 tags on its own.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe void lame_set_write_id3tag_automatic(lame_global_struct* p0, int p1);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int mpg123_close(mpg123_handle_struct* p0);

    /// <summary>
    /// Library-wide mpg123 setup. It is called once before mpg123_new and paired with mpg123_exit.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int mpg123_init();

    /// <summary>
    /// Sets one decoder parameter, with the integer and floating value both supplied; which one is
    /// read depends on p1.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int mpg123_param(mpg123_handle_struct* p0, mpg123_parms p1, int p2, double p3);

    /// <summary>
    /// p0 selects a decoder by name, and null takes the default. *p1 receives the error code when
    /// creation fails and null is returned.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe mpg123_handle_struct* mpg123_new(sbyte* p0, int* p1);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int mpg123_info(mpg123_handle_struct* p0, mpg123_frameinfo* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int lame_set_VBR(lame_global_struct* p0, vbr_mode_e p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int lame_set_brate(lame_global_struct* p0, int p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int lame_set_quality(lame_global_struct* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int lame_set_mode(lame_global_struct* p0, MPEG_mode_e p1);

    /// <summary>
    /// Copies the LAME info frame into p1 after encoding has been flushed. The return value is the
    /// frame size; if p2 is too small, nothing is copied and the needed size is returned.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe ulong lame_get_lametag_frame(lame_global_struct* p0, byte* p1, ulong p2);

    /// <summary>
    /// Puts the handle into feed mode, where input arrives through mpg123_decode rather than from a
    /// file.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int mpg123_open_feed(mpg123_handle_struct* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int lame_set_in_samplerate(lame_global_struct* p0, int p1);

    /// <summary>
    /// Pairs with mpg123_init and follows the closing and deletion of every handle.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void mpg123_exit();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int lame_set_VBR_mean_bitrate_kbps(lame_global_struct* p0, int p1);

    /// <summary>
    /// Ogg/Vorbis imports. ogg_stream_pageout returns nonzero only when enough packet data has
    /// built up for a full page, so callers loop on it after each packetin.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int ogg_stream_pageout(ogg_stream_state* p0, ogg_page* p1);

    /// <summary>
    /// Nonzero when the page is the last one of its logical stream.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ogg_page_eos(ogg_page* p0);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int vorbis_bitrate_addblock(vorbis_block* p0);

    /// <summary>
    /// Pulls the next finished packet out of the bitrate manager; it is called in a loop after
    /// vorbis_bitrate_addblock until it returns 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int vorbis_bitrate_flushpacket(vorbis_dsp_state* p0, ogg_packet* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void vorbis_comment_init(vorbis_comment* p0);

    /// <summary>
    /// Produces the three Vorbis header packets (identification, comment, codebooks), which must
    /// enter the Ogg stream before any audio packet.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int vorbis_analysis_headerout(vorbis_dsp_state* p0, vorbis_comment* p1, ogg_packet* p2, ogg_packet* p3, ogg_packet* p4);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int vorbis_synthesis(vorbis_block* p0, ogg_packet* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int vorbis_block_clear(vorbis_block* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe void vorbis_dsp_clear(vorbis_dsp_state* p0);

    /// <summary>
    /// Same argument order as vorbis_encode_init (channels, rate, then max, nominal and min
    /// bitrate, with -1 for unset). It only plans the setup, and vorbis_encode_setup_init must
    /// follow after any vorbis_encode_ctl adjustments.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int vorbis_encode_setup_managed(vorbis_info* p0, int p1, int p2, int p3, int p4, int p5);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int vorbis_encode_ctl(vorbis_info* p0, int p1, void* p2);

    /// <summary>
    /// Returns 1 while another block is ready for analysis, so encoders loop on it after each
    /// vorbis_analysis_wrote.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int vorbis_analysis_blockout(vorbis_dsp_state* p0, vorbis_block* p1);

    /// <summary>
    /// Returns one float array per channel with room for p1 samples. The caller fills them and then
    /// reports the real count through vorbis_analysis_wrote; a count of 0 marks the end of input.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe float** vorbis_analysis_buffer(vorbis_dsp_state* p0, int p1);

    /// <summary>
    /// Forces out any pending data as a page even if it is not full, for example so that audio
    /// starts on a fresh page after the headers.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int ogg_stream_flush(ogg_stream_state* p0, ogg_page* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int vorbis_analysis(vorbis_block* p0, ogg_packet* p1);

    /// <summary>
    /// Returns a writable buffer of at least p1 bytes inside the sync state; the bytes copied into
    /// it must then be reported with ogg_sync_wrote.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* ogg_sync_buffer(ogg_sync_state* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int ogg_sync_clear(ogg_sync_state* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int ogg_stream_clear(ogg_stream_state* p0);

    /// <summary>
    /// Looks for a page boundary. A negative return is the number of bytes skipped to regain sync,
    /// a positive one is the length of a page found.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ogg_sync_pageseek(ogg_sync_state* p0, ogg_page* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void vorbis_info_clear(vorbis_info* p0);

    /// <summary>
    /// Hands a page read from the sync layer to the logical stream whose serial number matches.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ogg_stream_pagein(ogg_stream_state* p0, ogg_page* p1);

    /// <summary>
    /// Prepares decoding state from a vorbis_info that has already taken all three header packets.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int vorbis_synthesis_init(vorbis_dsp_state* p0, vorbis_info* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ogg_page_serialno(ogg_page* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void vorbis_comment_clear(vorbis_comment* p0);

    /// <summary>
    /// Tells the decoder that p1 samples per channel from the last pcmout were consumed, so they
    /// are not returned again.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int vorbis_synthesis_read(vorbis_dsp_state* p0, int p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ogg_sync_reset(ogg_sync_state* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int ogg_sync_init(ogg_sync_state* p0);

    /// <summary>
    /// Arguments are channels, sample rate, max, nominal and min bitrate, with -1 meaning no limit.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int vorbis_encode_init(vorbis_info* p0, int p1, int p2, int p3, int p4, int p5);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int vorbis_synthesis_blockin(vorbis_dsp_state* p0, vorbis_block* p1);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ogg_sync_wrote(ogg_sync_state* p0, int p1);

    /// <summary>
    /// Sets *p1 to per-channel float arrays and returns how many samples per channel are ready; 0
    /// means the next packet must be decoded first.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int vorbis_synthesis_pcmout(vorbis_dsp_state* p0, float*** p1);

    /// <summary>
    /// Returns 1 for a complete packet, 0 when the stream needs another page, and -1 when data was
    /// lost between pages.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int ogg_stream_packetout(ogg_stream_state* p0, ogg_packet* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void vorbis_comment_add_tag(vorbis_comment* p0, sbyte* p1, sbyte* p2);

    /// <summary>
    /// Position in samples at the end of the last packet completed on the page, or -1 if no packet
    /// ends there.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe long ogg_page_granulepos(ogg_page* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int vorbis_encode_setup_init(vorbis_info* p0);

    /// <summary>
    /// p1 is the serial number that stamps every page of the new logical stream.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int ogg_stream_init(ogg_stream_state* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int vorbis_analysis_wrote(vorbis_dsp_state* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int vorbis_block_init(vorbis_dsp_state* p0, vorbis_block* p1);

    /// <summary>
    /// Must receive the three header packets in order before vorbis_synthesis_init; a nonzero
    /// return means the packet is not a valid Vorbis header.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int vorbis_synthesis_headerin(vorbis_info* p0, vorbis_comment* p1, ogg_packet* p2);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ogg_stream_packetin(ogg_stream_state* p0, ogg_packet* p1);

    /// <summary>
    /// Returns 1 when a whole page was extracted, 0 when more bytes are needed, and -1 when bytes
    /// were skipped to resync.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ogg_sync_pageout(ogg_sync_state* p0, ogg_page* p1);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void vorbis_info_init(vorbis_info* p0);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int vorbis_analysis_init(vorbis_dsp_state* p0, vorbis_info* p1);

    /// <summary>
    /// Like the imports above, these last entries are declared with PreserveSig or as cdecl imports
    /// and give the start-up and exit code access to runtime hooks.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern void Sleep(uint p0);

    /// <summary>
    /// C runtime shutdown without ending the process; NativeExitCallback calls it only when ym is
    /// set.
    /// </summary>
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _cexit();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    
    /// <summary>
    /// Delegates the copy to __ExceptionPtrCopy and returns the left side, so assignments can be
    /// chained as in C++.
    /// </summary>
    [SpecialName]
    internal static unsafe std.exception_ptr* AssignExceptionPtr(std.exception_ptr* @this, std.exception_ptr* _Rhs)
    {
        {
            Module1.__ExceptionPtrCopy((void*)@this, (void*)_Rhs);
            return @this;
        }
    }
    
    /// <summary>
    /// Placement form of new: no memory is taken, the size is ignored, and the object is built at
    /// _Where.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* _Where)
    {
        {
            return _Where;
        }
    }
    
    /// <summary>
    /// Placement delete matching the placement new above; it frees nothing because placement new
    /// allocated nothing.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* place)
    {
    }
    
    /// <summary>
    /// A zero count returns _First1 without calling memmove. Otherwise the result is memmove's
    /// return value, which is the destination, so both paths give back _First1.
    /// </summary>
    internal static unsafe sbyte* MoveChars(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        return _Count != 0uL ? ((sbyte*)Module1.memmove(_First1, _First2, _Count)) : _First1;
    }
    
    /// <summary>
    /// Copies one char through the two pointers; both must be valid.
    /// </summary>
    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }
    
    internal static unsafe void DestroyIteratorBase(std._Iterator_base12* @this)
    {
    }
    
    /// <summary>
    /// Returns the left side unchanged; no fields are copied.
    /// </summary>
    [SpecialName]
    internal static unsafe std.bf* AssignBase(std.bf* @this, std.bf* other)
    {
        return @this;
    }
    
    /// <summary>
    /// The runtime_error is treated as its std.exception base and destroyed through alf.
    /// </summary>
    internal static unsafe void DestroyRuntimeError(std.runtime_error* @this)
    {
        alf((std.exception*)@this);
    }
    
    /// <summary>
    /// Two categories count as equal only when they are the same object, because only addresses are
    /// compared. Two distinct instances with identical contents are not equal.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CategoryEquals(std.error_category* @this, std.error_category* _Right)
    {
        return @this == _Right;
    }
    
    /// <summary>
    /// Reads the first 4 bytes of the error_code as its integer value.
    /// </summary>
    internal static unsafe int ErrorCodeValue(std.error_code* @this)
    {
        return *(int*)@this;
    }
    
    /// <summary>
    /// Same layout rule as ErrorCodeValue: the int at offset 0 is the value.
    /// </summary>
    internal static unsafe int ErrorConditionValue(std.error_condition* @this)
    {
        return *(int*)@this;
    }
    
    internal static unsafe void DestroySystemError(std.system_error* @this)
    {
        alf((std.exception*)@this);
    }

    internal static unsafe void DestroyIosFailure(std.ios_base.failure* @this)
    {
        alf((std.exception*)@this);
    }
    
    /// <summary>
    /// Delegates to ael with the flag set to true and a zero count.
    /// </summary>
    internal static unsafe void DestroyContainer(std.bg* @this)
    {
        ael(@this, true, 0uL);
    }
    
    /// <summary>
    /// Reads the GCHandle stored in the first 8 bytes of root and casts its target. A target of any
    /// other type raises InvalidCastException, and a slot that Free has zeroed cannot be turned
    /// back into a handle.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe List<float> GetFloatList(cu* root)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)root);
            return (List<float>)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// Same first-8-bytes handle lookup, yielding the FLAC metadata object the native struct refers
    /// to.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe cylerel.Io.Metadata.AudioFileMetadataFormatFlac GetFlacMetadata(cv* root)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)root);
            return (cylerel.Io.Metadata.AudioFileMetadataFormatFlac)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// Same handle lookup for the Vorbis metadata object.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe cylerel.Io.Metadata.AudioFileMetadataFormatVorbis GetVorbisMetadata(cw* root)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)root);
            return (cylerel.Io.Metadata.AudioFileMetadataFormatVorbis)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// Stateless allocator: construction keeps nothing and returns the same pointer.
    /// </summary>
    internal static unsafe std.cx* ConstructAllocator(std.cx* @this)
    {
        return @this;
    }
    
    /// <summary>
    /// Converting between the two allocator kinds keeps no state, so _Right is returned as it is.
    /// </summary>
    internal static unsafe std.cz* ConvertAllocator(std.cy* @this, std.cz* _Right)
    {
        return _Right;
    }
    
    internal static unsafe std.cz* ConstructOtherAllocator(std.cz* @this)
    {
        return @this;
    }
    
    /// <summary>
    /// The count is unused; delete only needs the pointer returned by AllocateOther.
    /// </summary>
    internal static unsafe void DeallocateOther(std.cz* @this, sbyte* _Ptr, ulong _Count)
    {
        Module1.delete((void*)_Ptr);
    }
    
    [SpecialName]
    internal static unsafe std.cx* AssignAllocator(std.cx* @this, std.cx* other)
    {
        return @this;
    }
    
    /// <summary>
    /// Pairs with Allocate and likewise ignores the count.
    /// </summary>
    internal static unsafe void Deallocate(std.cx* @this, sbyte* _Ptr, ulong count)
    {
        Module1.delete((void*)_Ptr);
    }
    
    [SpecialName]
    internal static unsafe std.df* AssignHelper(std.df* @this, std.df* other)
    {
        return @this;
    }
    
    /// <summary>
    /// Returns ulong.MaxValue minus one, one below the limit the allocator size methods report.
    /// </summary>
    internal static unsafe ulong ContainerMaxSize(std.bg* @this)
    {
        return 18446744073709551614uL;
    }
    
    internal static unsafe sbyte* AllocateOther(std.cz* @this, ulong _Count)
    {
        void* pbyte = null;
        {
            if (_Count != 0uL)
            {
                if (ulong.MaxValue >= _Count)
                {
                    pbyte = Module1.@new(_Count);
                }
                if (pbyte == (void*)null)
                {
                    Module1.alg();
                    return null;
                }
            }
            return (sbyte*)pbyte;
        }
    }
    
    internal static unsafe ulong OtherMaxSize(std.cz* @this)
    {
        return ulong.MaxValue;
    }
    
    internal static unsafe sbyte* Allocate(std.cx* @this, ulong _Count)
    {
        void* pbyte = null;
        {
            if (_Count != 0uL)
            {
                if (ulong.MaxValue >= _Count)
                {
                    pbyte = Module1.@new(_Count);
                }
                if (pbyte == (void*)null)
                {
                    Module1.alg();
                    return null;
                }
            }
            return (sbyte*)pbyte;
        }
    }
    
    internal static unsafe ulong AllocatorMaxSize(std.cx* _Al)
    {
        return ulong.MaxValue;
    }
    
    internal static unsafe ulong MaxSize(std.cx* @this)
    {
        return ulong.MaxValue;
    }
    
    /// <summary>
    /// Stores the pointer held in *_V0 into the slot *_Ptr, skipping a null slot. The flag becomes
    /// true only after the store, so the finally block runs the matching placement delete only if
    /// the store was interrupted; that delete frees nothing.
    /// </summary>
    internal static unsafe void ConstructOther(std.cz* @this, sbyte** _Ptr, sbyte** _V0)
    {
        bool constructed = false;
        sbyte** ptr1 = _Ptr;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
                Module1.delete((void*)ptr1, (void*)_Ptr);
        }
    }
    
    /// <summary>
    /// Destroying a stored char pointer needs no work.
    /// </summary>
    internal static unsafe void DestroyOther(std.cz* @this, sbyte** _Ptr)
    {
    }
    
    /// <summary>
    /// Identity forward of a char pointer, returned as given.
    /// </summary>
    internal static unsafe sbyte* ForwardChars(sbyte* _Val)
    {
        return _Val;
    }
    
    /// <summary>
    /// Same allocation path as Allocate, with the hint ignored.
    /// </summary>
    internal static unsafe sbyte* AllocateChars(ulong _Count, sbyte* hint)
    {
        void* pbyte = null;
        {
            if (_Count != 0uL)
            {
                if (ulong.MaxValue >= _Count)
                {
                    pbyte = Module1.@new(_Count);
                }
                if (pbyte == (void*)null)
                {
                    Module1.alg();
                    return null;
                }
            }
            return (sbyte*)pbyte;
        }
    }
    
    /// <summary>
    /// Identity forward of a pointer-to-pointer, returned unchanged.
    /// </summary>
    internal static unsafe sbyte** ForwardPointer(sbyte** _Arg)
    {
        return _Arg;
    }
    
    /// <summary>
    /// Same guarded store as ConstructOther, used through the allocator-traits path.
    /// </summary>
    internal static unsafe void ConstructWithAllocator(std.cx* _Al, sbyte** _Ptr, sbyte** _V0)
    {
        bool constructed = false;
        sbyte** ptr1 = _Ptr;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
                Module1.delete((void*)ptr1, (void*)_Ptr);
        }
    }
    
    /// <summary>
    /// Counterpart to ConstructWithAllocator; a stored pointer needs no cleanup.
    /// </summary>
    internal static unsafe void DestroyWithAllocator(std.cx* _Al, sbyte** _Ptr)
    {
    }
    
    /// <summary>
    /// Same guarded copy as ConstructOther for the std.cx allocator.
    /// </summary>
    internal static unsafe void Construct(std.cx* @this, sbyte** _Ptr, sbyte** _V0)
    {
        bool constructed = false;
        sbyte** ptr1 = _Ptr;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
                Module1.delete((void*)ptr1, (void*)_Ptr);
        }
    }
    
    internal static unsafe void Destroy(std.cx* @this, sbyte** _Ptr)
    {
    }
    
    /// <summary>
    /// Receives libFLAC's decoder error status and does nothing with it, so no decoder object state
    /// changes here.
    /// </summary>
    internal static unsafe void FlacDecoderErrorCallback(cylerel.Io.AudioFileFlacDecoder* @this, FLAC__StreamDecoderErrorStatus status)
    {
    }
    
    /// <summary>
    /// GCHandle.Alloc with no type gives a normal handle, here targeting null, and its value goes
    /// into the first 8 bytes of pStreamData. The handle lives until FreeStreamRoot is called.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe gi* CreateStreamRoot(gi* pStreamData)
    {
        {
            IntPtr reference = (IntPtr)GCHandle.Alloc((object)null);
            *(long*)pStreamData = (long)((IntPtr)reference).ToPointer();
            return pStreamData;
        }
    }

    /// <summary>
    /// Same as the single-argument form, but the handle targets initialReference straight away, so
    /// the Stream stays reachable for as long as the handle is allocated.
    /// </summary>
    internal static unsafe gi* CreateStreamRoot(gi* pStreamData, System.IO.Stream initialReference)
    {
        {
            IntPtr reference = (IntPtr)GCHandle.Alloc((object)initialReference);
            *(long*)pStreamData = (long)((IntPtr)reference).ToPointer();
            return pStreamData;
        }
    }
    
    /// <summary>
    /// Frees the handle and zeroes the slot. The zero makes any later Get or Assign on this root
    /// fail when the value is turned back into a handle, instead of reaching a released handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeStreamRoot(gi* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            ((GCHandle)nativePointer).Free();
            *(long*)pStreamData = 0L;
        }
    }
    
    /// <summary>
    /// Points this root's handle at whatever Stream the from root holds. The two roots then share
    /// one Stream but keep separate handles, and each must still be freed on its own.
    /// </summary>
    internal static unsafe gi* AssignStreamRoot(gi* pStreamData, gi* from)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            GCHandle handle = (GCHandle)nativePointer;
            handle.Target = GetStream(from);
            return pStreamData;
        }
    }
    
    /// <summary>
    /// Casts the stored handle's target to Stream; the target may be null if only the parameterless
    /// Create was called.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe System.IO.Stream GetStream(gi* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            return (System.IO.Stream)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// Does exactly what GetStream does.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe System.IO.Stream ToStream(gi* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            return (System.IO.Stream)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// Float-list root: a null-target handle written into the first 8 bytes, filled in later by
    /// AssignFloatList.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe cu* CreateFloatListRoot(cu* pStreamData)
    {
        {
            IntPtr reference = (IntPtr)GCHandle.Alloc((object)null);
            *(long*)pStreamData = (long)((IntPtr)reference).ToPointer();
            return pStreamData;
        }
    }
    
    /// <summary>
    /// Same free-then-zero rule as FreeStreamRoot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeFloatListRoot(cu* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            ((GCHandle)nativePointer).Free();
            *(long*)pStreamData = 0L;
        }
    }
    
    /// <summary>
    /// Retargets the existing handle at the given list without allocating a new handle, so the list
    /// stays alive until FreeFloatListRoot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe cu* AssignFloatList(cu* pStreamData, List<float> from)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            GCHandle handle = (GCHandle)nativePointer;
            handle.Target = from;
            return pStreamData;
        }
    }
    
    /// <summary>
    /// Same lookup as GetFloatList.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe List<float> ToFloatList(cu* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            return (List<float>)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// FLAC metadata root, created with a null target and filled in by AssignFlacMetadata.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe cv* CreateFlacMetadataRoot(cv* pStreamData)
    {
        {
            IntPtr reference = (IntPtr)GCHandle.Alloc((object)null);
            *(long*)pStreamData = (long)((IntPtr)reference).ToPointer();
            return pStreamData;
        }
    }
    
    /// <summary>
    /// Releases the FLAC metadata handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeFlacMetadataRoot(cv* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            ((GCHandle)nativePointer).Free();
            *(long*)pStreamData = 0L;
        }
    }
    
    /// <summary>
    /// Retargets the FLAC metadata handle at from.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe cv* AssignFlacMetadata(cv* pStreamData, cylerel.Io.Metadata.AudioFileMetadataFormatFlac from)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            GCHandle handle = (GCHandle)nativePointer;
            handle.Target = from;
            return pStreamData;
        }
    }
    
    /// <summary>
    /// Same lookup as GetFlacMetadata.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe cylerel.Io.Metadata.AudioFileMetadataFormatFlac ToFlacMetadata(cv* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            return (cylerel.Io.Metadata.AudioFileMetadataFormatFlac)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// Vorbis metadata root, created with a null target.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe cw* CreateVorbisMetadataRoot(cw* pStreamData)
    {
        {
            IntPtr reference = (IntPtr)GCHandle.Alloc((object)null);
            *(long*)pStreamData = (long)((IntPtr)reference).ToPointer();
            return pStreamData;
        }
    }
    
    /// <summary>
    /// Releases the Vorbis metadata handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeVorbisMetadataRoot(cw* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            ((GCHandle)nativePointer).Free();
            *(long*)pStreamData = 0L;
        }
    }
    
    /// <summary>
    /// Retargets the Vorbis metadata handle at from.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe cw* AssignVorbisMetadata(cw* pStreamData, cylerel.Io.Metadata.AudioFileMetadataFormatVorbis from)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            GCHandle handle = (GCHandle)nativePointer;
            handle.Target = from;
            return pStreamData;
        }
    }
    
    /// <summary>
    /// Same lookup as GetVorbisMetadata.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe cylerel.Io.Metadata.AudioFileMetadataFormatVorbis ToVorbisMetadata(cw* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            return (cylerel.Io.Metadata.AudioFileMetadataFormatVorbis)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// Byte-array root that holds the array from creation onward. A normal handle keeps the array
    /// alive but does not pin it, so its address can still change.
    /// </summary>
    internal static unsafe gj* CreateByteArrayRoot(gj* pStreamData, byte[] from)
    {
        {
            IntPtr reference = (IntPtr)GCHandle.Alloc((object)from);
            *(long*)pStreamData = (long)((IntPtr)reference).ToPointer();
            return pStreamData;
        }
    }
    
    /// <summary>
    /// Releases the byte-array handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeByteArrayRoot(gj* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            ((GCHandle)nativePointer).Free();
            *(long*)pStreamData = 0L;
        }
    }
    
    /// <summary>
    /// Returns the array the root holds.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe byte[] ToByteArray(gj* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            return (byte[])((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// SeekPoint root, holding from from creation onward.
    /// </summary>
    internal static unsafe gk* CreateSeekPointRoot(gk* pStreamData, cylerel.Io.Metadata.SeekPoint from)
    {
        {
            IntPtr reference = (IntPtr)GCHandle.Alloc((object)from);
            *(long*)pStreamData = (long)((IntPtr)reference).ToPointer();
            return pStreamData;
        }
    }
    
    /// <summary>
    /// Releases the SeekPoint handle and zeroes the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeSeekPointRoot(gk* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            ((GCHandle)nativePointer).Free();
            *(long*)pStreamData = 0L;
        }
    }
    
    /// <summary>
    /// Returns the held SeekPoint.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe cylerel.Io.Metadata.SeekPoint GetSeekPoint(gk* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            return (cylerel.Io.Metadata.SeekPoint)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// Does the same lookup as GetSeekPoint.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe cylerel.Io.Metadata.SeekPoint ToSeekPoint(gk* pStreamData)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)pStreamData);
            return (cylerel.Io.Metadata.SeekPoint)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// libsndfile's length callback. A null context, a freed handle, a null target or a null
    /// BaseStream each give 0; otherwise the stream's Length is returned.
    /// </summary>
    internal static unsafe long VirtualGetLength(void* context)
    {
        long num1;
        long num2;
        if (context == null)
        {
            num1 = 0L;
            num2 = num1;
        }
        else
        {
            // The context must be a value produced from a GCHandle to an AudioFileLibSndFile, the
            // object sf_open_virtual was given.
            GCHandle gcHandle = GCHandle.FromIntPtr((IntPtr)context);
            if (!((GCHandle)gcHandle).IsAllocated)
            {
                num1 = 0L;
                num2 = num1;
            }
            else
            {
                cylerel.Io.AudioFileLibSndFile target = (cylerel.Io.AudioFileLibSndFile)gcHandle.Target;
                if (target == null)
                {
                    num1 = 0L;
                    num2 = num1;
                }
                else
                {
                    System.IO.Stream baseStream = target.BaseStream;
                    if (baseStream == null)
                    {
                        num1 = 0L;
                        num2 = num1;
                    }
                    else
                        num2 = baseStream.Length;
                }
            }
        }
        return num2;
    }
    
    /// <summary>
    /// libsndfile's seek callback. Whence 0, 1 and 2 map to SeekOrigin Begin, Current and End, and
    /// the new absolute position is returned. For example, offset -16 with whence 2 on a 1000-byte
    /// stream gives 984.
    /// </summary>
    internal static unsafe long VirtualSeek(long offset, int whence, void* context)
    {
        long num;
        long num1;
        if (context == null)
        {
            num = 0L;
            num1 = num;
        }
        else
        {
            GCHandle gcHandle = GCHandle.FromIntPtr((IntPtr)context);
            cylerel.Io.AudioFileLibSndFile audioFileLibSndFile;
            System.IO.Stream baseStream;
            if (!((GCHandle)gcHandle).IsAllocated)
            {
                num = 0L;
                num1 = num;
            }
            else
            {
                audioFileLibSndFile = (cylerel.Io.AudioFileLibSndFile)gcHandle.Target;
                if (audioFileLibSndFile == null)
                {
                    num = 0L;
                    num1 = num;
                }
                else
                {
                    baseStream = audioFileLibSndFile.BaseStream;
                    if (baseStream == null)
                    {
                        num = 0L;
                        num1 = num;
                    }
                    else
                    {
                        // A stream that cannot seek returns 0 instead of throwing, and so does an
                        // unknown whence value.
                        if (((System.IO.Stream)baseStream).CanSeek)
                        {
                            switch (whence)
                            {
                                case 0:
                                    num1 = baseStream.Seek(offset, System.IO.SeekOrigin.Begin);
                                    break;
                                case 1:
                                    num1 = baseStream.Seek(offset, System.IO.SeekOrigin.Current);
                                    break;
                                case 2:
                                    num1 = baseStream.Seek(offset, System.IO.SeekOrigin.End);
                                    break;
                                default:
                                    num1 = 0L;
                                    break;
                            }
                        }
                        else
                            num1 = 0L;
                    }
                }
            }
        }
        return num1;
    }
    
    /// <summary>
    /// libsndfile's read callback. It makes one Read call into a fresh managed buffer of count
    /// bytes and copies only what arrived into ptr. With count 4096 and 1000 bytes left, 1000 bytes
    /// are copied and 1000 is returned; at end of stream, 0.
    /// </summary>
    internal static unsafe long VirtualRead(void* ptr, long count, void* context)
    {
        long result;
        if (context == null)
            result = 0L;
        else
        {
            GCHandle gcHandle = GCHandle.FromIntPtr((IntPtr)context);
            if (!((GCHandle)gcHandle).IsAllocated)
                result = 0L;
            else
            {
                cylerel.Io.AudioFileLibSndFile target = (cylerel.Io.AudioFileLibSndFile)gcHandle.Target;
                if (target == null)
                    result = 0L;
                else
                {
                    System.IO.Stream baseStream = target.BaseStream;
                    if (baseStream == null)
                        result = 0L;
                    else if (!((System.IO.Stream)baseStream).CanRead)
                    {
                        result = 0L;
                    }
                    else
                    {
                        int num = (int)count;
                        byte[] buffer = new byte[num];
                        int bytesToRead = ((System.IO.Stream)baseStream).Read(buffer, 0, num);
                        // A zero or negative result skips the copy, so ptr is left untouched.
                        if (bytesToRead > 0)
                        {
                            IntPtr destination = (IntPtr)ptr;
                            Marshal.Copy(buffer, 0, destination, bytesToRead);
                        }
                        return (long)bytesToRead;
                    }
                }
            }
        }
        return result;
    }
    
    /// <summary>
    /// libsndfile's tell callback, returning the stream's current Position, or 0 whenever the
    /// context, handle, target or stream is missing.
    /// </summary>
    internal static unsafe long VirtualTell(void* context)
    {
        long num1;
        long num2;
        if (context == null)
        {
            num1 = 0L;
            num2 = num1;
        }
        else
        {
            GCHandle gcHandle = GCHandle.FromIntPtr((IntPtr)context);
            if (!((GCHandle)gcHandle).IsAllocated)
            {
                num1 = 0L;
                num2 = num1;
            }
            else
            {
                cylerel.Io.AudioFileLibSndFile target = (cylerel.Io.AudioFileLibSndFile)gcHandle.Target;
                if (target == null)
                {
                    num1 = 0L;
                    num2 = num1;
                }
                else
                {
                    System.IO.Stream baseStream = target.BaseStream;
                    if (baseStream == null)
                    {
                        num1 = 0L;
                        num2 = num1;
                    }
                    else
                        num2 = baseStream.Position;
                }
            }
        }
        return num2;
    }
    
    /// <summary>
    /// Keeps only characters with a code of 255 or less, after Unicode decomposition (NFD).
    /// Decomposition splits accented letters into base letter plus combining mark, and the marks
    /// are above 255 and are dropped, so "Café" becomes "Cafe". Characters with no decomposition
    /// under 256, such as "€", vanish. Null, empty or whitespace-only input comes back unchanged.
    /// </summary>
    internal static string StripToLatin1(string @string)
    {
        if (string.IsNullOrWhiteSpace(@string))
        {
            return @string;
        }
        string empty = "";
        char[] array = @string.Normalize(NormalizationForm.FormD).ToCharArray();
        int num2 = 0;
        while (num2 < array.Length)
        {
            char chr = array[num2];
            if (chr <= 255u)
            {
                empty += chr.ToString();
            }
            num2++;
        }
        return empty;
    }
    
    /// <summary>
    /// uint.MaxValue in __native_dllmain_reason means no DllMain reason has been recorded.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsDllMainReasonKnown()
    {
        int num;
        if (Module1.__native_dllmain_reason == uint.MaxValue)
            num = 0;
        else
            num = 1;
        return num != 0;
    }
    
    /// <summary>
    /// Reason 1 is the Windows process-attach code.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsProcessAttach()
    {
        return Module1.__native_dllmain_reason == 1u;
    }
    
    /// <summary>
    /// Reason 0 is the Windows process-detach code.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsProcessDetach()
    {
        return Module1.__native_dllmain_reason == 0u;
    }
    
    /// <summary>
    /// True when no reason is recorded or the reason is neither attach (1) nor detach (0). For
    /// example, a reason of 2 gives true, while 1 gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOutsideAttachDetach()
    {
        int num;
        if (Module1.__native_dllmain_reason == uint.MaxValue)
            num = 0;
        else
            num = 1;
        return num == 0 || (Module1.__native_dllmain_reason != 1u && Module1.__native_dllmain_reason != 0u);
    }
    
    /// <summary>
    /// Reports a failure that happened while handling the first load failure, and keeps both
    /// exceptions.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }
    
    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }
    
    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }
    
    /// <summary>
    /// Queues the handler with ModuleUninitializer, which RegisterUnloadEvents uses to have
    /// DomainUnload called.
    /// </summary>
    internal static void RegisterUnloadHandler(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
    
    /// <summary>
    /// Ignores the cookie and returns 0.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe int NoOpCallback(void* cookie)
    {
        GC.KeepAlive((object)0x7fffffff);
        return 0;
    }
    
    /// <summary>
    /// True when ajb() holds and ya is false, or when ajc() holds, yd is false and
    /// __native_startup_state is 0; &amp;&amp; binds before ||.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NeedsNativeInitialization()
    {
        int num;
        if ((Module1.ajb() && !Module1.ya || Module1.ajc() && !Module1.yd && (int)Module1.__native_startup_state == 0))
            num = 1;
        else
            num = 0;
        return num != 0;
    }
    
    /// <summary>
    /// Returns yc unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetStartupFlag()
    {
        return Module1.yc;
    }
    
    internal static void ResetInitialized()
    {
        Module1.initialized = 0;
    }
    
    internal static void ResetUninitialized()
    {
        Module1.uninitialized = 0;
    }
    
    internal static void ResetDomainFlag()
    {
        Module1.domainFlag = false;
    }
    
    internal static void ResetInitStateFirst()
    {
        Module1.initStateFirst = (Progress.State)0;
    }
    
    internal static void ResetInitStateThird()
    {
        Module1.initStateThird = (Progress.State)0;
    }

    internal static void ResetInitStateFourth()
    {
        Module1.initStateFourth = (Progress.State)0;
    }
    
    internal static void ResetInitStateSecond()
    {
        Module1.initStateSecond = (Progress.State)0;
    }
    
    /// <summary>
    /// The message is set before ajf runs, so if ajf throws, Initialize reports this step's text
    /// rather than an earlier one.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* @this)
    {
        Module1.SetLoadError((gw*)@this, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        Module1.ajf();
    }
    
    /// <summary>
    /// Same message-first pattern. DomainUnload is the handler that ModuleUninitializer will call.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void RegisterUnloadEvents(LanguageSupport* @this)
    {
        Module1.SetLoadError((gw*)@this, "The C++ module failed to load during registration for the unload events.\n");
        Module1.RegisterUnloadHandler(new EventHandler(Module1.DomainUnload));
    }
    
    [SecurityCritical]
    internal static void InvokeAppExitCallback()
    {
        Module1._app_exit_callback();
    }
    
    /// <summary>
    /// Runs _exit_callback, clears ya and yd, and returns 0. Only when ym is set does it also call
    /// _cexit, reset __native_startup_state to 0 and clear ym.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int NativeExitCallback(void* cookie)
    {
        Module1._exit_callback();
        Module1.ya = false;
        if (Module1.ym)
        {
            Module1._cexit();
            Module1.__native_startup_state = 0;
            Module1.ym = false;
        }
        Module1.yd = false;
        return 0;
    }
    
    /// <summary>
    /// Runs at most once per initialization: it needs initialized nonzero, and the Exchange on
    /// uninitialized lets only the first caller through. ye is decremented before the app exit
    /// callback, but ajw runs only when that decrement reached zero.
    /// </summary>
    [SecurityCritical]
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void DomainUnload(object source, EventArgs arguments)
    {
        if (Module1.initialized == 0 || Interlocked.Exchange(ref Module1.uninitialized, 1) != 0)
            return;
        bool flag = Interlocked.Decrement(ref Module1.ye) == 0L;
        Module1.InvokeAppExitCallback();
        if (!flag)
            return;
        Module1.ajw();
    }
    
    /// <summary>
    /// Undoes the ye increment made by Initialize, with the same callback and ajw steps as
    /// DomainUnload. Any failure during cleanup is rethrown as a nested load exception that carries
    /// the original failure as well.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void Cleanup(LanguageSupport* @this, Exception innerException)
    {
        try
        {
            bool flag = Interlocked.Decrement(ref Module1.ye) == 0L;
            Module1.InvokeAppExitCallback();
            if (!flag)
                return;
            Module1.ajw();
        }
        catch (Exception ex)
        {
            Module1.ThrowNestedModuleLoadException(innerException, ex);
        }
        catch
        {
            Module1.ThrowNestedModuleLoadException(innerException, (Exception)null);
        }
    }
    
    /// <summary>
    /// The LanguageSupport's first 8 bytes serve as its load-error root, so construction allocates
    /// that handle and destruction must free it.
    /// </summary>
    [SecurityCritical]
    internal static unsafe LanguageSupport* ConstructLanguageSupport(LanguageSupport* @this)
    {
        Module1.CreateLoadErrorRoot((gw*)@this);
        return @this;
    }
    
    [SecurityCritical]
    internal static unsafe void DestroyLanguageSupport(LanguageSupport* @this)
    {
        Module1.FreeLoadErrorRoot((gw*)@this);
    }
    
    /// <summary>
    /// Sets a generic message and then counts this module in ye. The increment and flag sit in a
    /// finally inside a constrained region so they run together without interruption. The flag
    /// tells the catch blocks whether Cleanup has an increment to undo before the load exception is
    /// thrown with the latest stage message.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void Initialize(LanguageSupport* @this)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            Module1.SetLoadError((gw*)@this, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref Module1.ye);
                flag = true;
            }
            // ajt runs only after ye has been counted, so any failure from here on reaches
            // Cleanup.
            Module1.ajt(@this);
            return;
        }
        catch (Exception ex)
        {
            if (flag)
                Module1.Cleanup(@this, ex);
            // ThrowModuleLoadException always throws, so control never returns from here.
            Module1.ThrowModuleLoadException(Module1.GetLoadError((gw*)@this), ex);
            return;
        }
        catch
        {
            if (flag)
                Module1.Cleanup(@this, (Exception)null);
        }
        // Reached only from the catch for non-Exception objects, which falls through without an
        // inner exception to report.
        Module1.ThrowModuleLoadException(Module1.GetLoadError((gw*)@this), (Exception)null);
    }
    
    /// <summary>
    /// The load error is a string held through a handle in the first 8 bytes of loadError; it
    /// starts with a null target.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe gw* CreateLoadErrorRoot(gw* loadError)
    {
        {
            IntPtr reference = (IntPtr)GCHandle.Alloc((object)null);
            *(long*)loadError = (long)((IntPtr)reference).ToPointer();
            return loadError;
        }
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeLoadErrorRoot(gw* loadError)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)loadError);
            ((GCHandle)nativePointer).Free();
            *(long*)loadError = 0L;
        }
    }
    
    /// <summary>
    /// Each start-up stage calls this before doing its work, so the stored message always names the
    /// stage that was running last.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe gw* SetLoadError(gw* loadError, string reason)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)loadError);
            GCHandle handle = (GCHandle)nativePointer;
            handle.Target = reason;
            return loadError;
        }
    }
    
    /// <summary>
    /// Returns the current stage message, or null if none was set.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe string GetLoadError(gw* loadError)
    {
        {
            IntPtr nativePointer = new IntPtr(*(long*)loadError);
            return (string)((GCHandle)nativePointer).Target;
        }
    }
    
    /// <summary>
    /// Returns the stored handle boxed as a ValueType, or null when lockHandle is null.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ValueType GetLockHandle()
    {
        if (Module1.lockHandle != null)
        {
            long nativePointer = (long)Module1.lockHandle;
            return (ValueType)GCHandle.FromIntPtr((IntPtr)nativePointer);
        }
        return (ValueType)null;
    }
    
    /// <summary>
    /// lockHandle is cleared before akj receives the new object.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void SetLockObject(object value)
    {
        Module1.lockHandle = null;
        Module1.akj(value);
    }
    
    /// <summary>
    /// The lock counts as initialized whenever akk() returns a non-null object.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLockInitialized()
    {
        int num;
        if (Module1.akk() == null)
            num = 0;
        else
            num = 1;
        return num != 0;
    }
    
    /// <summary>
    /// On first use a fresh object becomes the lock and the count is reset to 0; every call then
    /// adds one. Two calls in a row therefore leave lockCount at 2 and create the object only once.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void AddLockReference()
    {
        if (!Module1.IsLockInitialized())
        {
            Module1.SetLockObject((object)new object());
            Module1.lockCount = 0;
        }
        int num1 = Module1.lockCount + 1;
        Module1.lockCount = num1;
    }
    
    /// <summary>
    /// Lowers the count; only the call that brings it to exactly 0 calls akl. After two
    /// AddLockReference calls, the second release triggers it.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void ReleaseLockReference()
    {
        Module1.lockCount += -1;
        if (Module1.lockCount != 0)
            return;
        Module1.akl();
    }
    
    /// <summary>
    /// Monitor.Enter on the object from akk(); the same thread must call ExitLock, because
    /// Monitor.Exit from any other thread throws.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void EnterLock()
    {
        Monitor.Enter(Module1.akk());
    }
    
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void ExitLock()
    {
        Monitor.Exit(Module1.akk());
    }
    
    /// <summary>
    /// Returns whether the lock was taken, so the caller knows whether a matching exit is owed.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EnterLockIfInitialized()
    {
        bool flag = false;
        if (Module1.IsLockInitialized())
        {
            Module1.EnterLock();
            flag = true;
        }
        return flag;
    }
    
    /// <summary>
    /// Returns true only if Monitor.Exit was actually called.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ExitLockIfInitialized()
    {
        bool flag = false;
        if (Module1.IsLockInitialized())
        {
            Module1.ExitLock();
            flag = true;
        }
        return flag;
    }
    
    /// <summary>
    /// Adds a reference and reports whether a lock object now exists.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool InitializeLock()
    {
        Module1.AddLockReference();
        return Module1.IsLockInitialized();
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void UninitializeLock()
    {
        Module1.ReleaseLockReference();
    }
    
    /// <summary>
    /// Allocates 256 bytes from the native heap, which is 32 slots of 8 bytes, and stores only the
    /// encoded address. Returns 1 when the lock is initialized and 0 otherwise, in which case
    /// nothing is allocated.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        bool flag = true;
        int num = 0;
        if (Module1.InitializeLock() == flag)
        {
            IntPtr num1 = Marshal.AllocHGlobal(256);
            Module1.aal = (delegate*<void>*)EncodePointer(num1.ToPointer());
            Module1.aam = Module1.aal;
            Module1.aak = 32uL;
            num = 1;
        }
        return num;
    }
    
    /// <summary>
    /// Same table setup for the app-domain exit list. Unlike _initatexit_m it returns 1 even when
    /// the lock could not be initialized.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        bool flag = true;
        if (Module1.InitializeLock() == flag)
        {
            IntPtr num = Marshal.AllocHGlobal(256);
            Module1.__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(num.ToPointer());
            Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
            Module1.__exit_list_size_app_domain = 32uL;
        }
        return 1;
    }
    
    /// <summary>
    /// Handle of the module that defines ThisModule, which is the module whose tokens
    /// ResolveFunctionPointer resolves.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(ThisModule).Module.ModuleHandle;
    }
    
    /// <summary>
    /// Takes the value of methodToken, cuts it to int and uses it as a method token in this module,
    /// then returns the native entry address of the resolved method.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        ModuleHandle moduleHandle = Module1.GetThisModuleHandle();
        RuntimeMethodHandle functionPointer = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
        IntPtr intPtr = functionPointer.GetFunctionPointer();
        return (delegate*<void*>)intPtr.ToPointer();
    }
}
