/*
 * Declares the native entry points of the LAME MP3 encoder and the two enums passed to it by
 * value. A caller gets a state pointer from lame_init, sets channels, sample rate, mode, quality
 * and bit rate, then calls lame_init_params. It then feeds float buffers to
 * lame_encode_buffer_ieee_float, drains the rest with lame_encode_flush, may fetch the LAME tag
 * frame, and frees the state with lame_close.
 */
using System.Runtime.InteropServices;

namespace cylerel.Io
{
    /// <summary>LAME's encoder state; only handled through pointers.</summary>
    internal struct lame_global_struct
    {
    }

    /// <summary>
    /// The values cross to native code as plain C enum integers, so their order and the explicit
    /// zero must match LAME's own declaration.
    /// </summary>
    internal enum MPEG_mode_e
    {
        STEREO = 0,
        JOINT_STEREO,
        DUAL_CHANNEL,
        MONO,
        NOT_SET
    }

    internal enum vbr_mode_e
    {
        vbr_off = 0,
        vbr_mt,
        vbr_rh,
        vbr_abr,
        vbr_mtrh,
        /// <summary>
        /// vbr_default is an alias with the same value as vbr_mtrh, not a separate mode.
        /// </summary>
        vbr_default = vbr_mtrh
    }

    /// <summary>
    /// The LAME MP3 encoder (libmp3lame).
    /// </summary>
    internal static unsafe class LameMachineCode
    {
        /// <summary>
        /// This is the shared-object name the runtime loader looks up, and every import below binds
        /// to it.
        /// </summary>
        private const string Lame = "libmp3lame.so.0";

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern lame_global_struct* lame_init();

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_set_num_channels(lame_global_struct* gf, int channels);

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_set_in_samplerate(lame_global_struct* gf, int sampleRate);

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_set_mode(lame_global_struct* gf, MPEG_mode_e mode);

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_set_quality(lame_global_struct* gf, int quality);

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_set_brate(lame_global_struct* gf, int kbps);

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_set_VBR(lame_global_struct* gf, vbr_mode_e mode);

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_set_VBR_mean_bitrate_kbps(lame_global_struct* gf, int kbps);

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void lame_set_write_id3tag_automatic(lame_global_struct* gf, int automatic);

        /// <summary>
        /// This call fixes the settings made by the setters above, so it comes after them and
        /// before the first encode call.
        /// </summary>
        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_init_params(lame_global_struct* gf);

        /// <summary>
        /// Returns the count of MP3 bytes written into mp3Buffer, or a negative error code;
        /// numSamples counts samples per channel.
        /// </summary>
        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_encode_buffer_ieee_float(lame_global_struct* gf, float* left, float* right, int numSamples, byte* mp3Buffer, int mp3BufferSize);

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_encode_flush(lame_global_struct* gf, byte* mp3Buffer, int mp3BufferSize);

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ulong lame_get_lametag_frame(lame_global_struct* gf, byte* buffer, ulong size);

        [DllImport(Lame, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int lame_close(lame_global_struct* gf);
    }
}
