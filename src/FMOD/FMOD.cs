/*
 * Declares managed mirrors of FMOD's native audio API types: structs passed to and from native
 * code, delegates for native callbacks, and enums and constant groups whose numeric values must
 * match the library. Structs use the default sequential layout, so field order and types define
 * the memory layout the native side reads. Warning 1591 is disabled because these public members
 * carry no XML docs.
 */
using System;
#pragma warning disable 1591

namespace FMOD
{
    /// <summary>
    /// Used for asynchronous file reads: handle, offset, size and priority describe the request,
    /// and buffer, bytesread and done carry the result back.
    /// </summary>
    public struct ASYNCREADINFO
    {
        public IntPtr        handle;
        public uint          offset;
        
        public uint          sizebytes;
        public int           priority;
        
        public IntPtr        userdata;
        public IntPtr        buffer;        
        public uint          bytesread;
        
        /// <summary>
        /// Delegate field called to report that the read finished; it marshals as a function
        /// pointer, so its position in the struct must stay.
        /// </summary>
        public FILE_ASYNCDONE_FUNC done;
    }


    // ----------------------------------------------------------------------
    public struct ATTRIBUTES_3D
    {
        /// <summary>
        /// Four vectors for 3D placement; the order position, velocity, forward, up must match the
        /// native struct.
        /// </summary>
        public VECTOR     position;
        public VECTOR     velocity;
        public VECTOR     forward;
        public VECTOR     up;
    }


    // ----------------------------------------------------------------------

    public delegate float           CB_3D_ROLLOFF_CALLBACK(IntPtr channelcontrol, float distance);

    // ----------------------------------------------------------------------

    public enum CHANNELCONTROL_CALLBACK_TYPE
    {
        END = 0,
        VIRTUALVOICE,
        SYNCPOINT,
        OCCLUSION,

        /// <summary>
        /// MAX counts the members before it, 4 here, and is not itself a callback type.
        /// </summary>
        MAX
    }
    

    public delegate RESULT          CHANNELCONTROL_CALLBACK(IntPtr channelcontrol, CHANNELCONTROL_TYPE controltype, CHANNELCONTROL_CALLBACK_TYPE callbacktype, IntPtr commanddata1, IntPtr commanddata2);
    
    
    public enum CHANNELCONTROL_TYPE
    {
        CHANNEL = 0,
        CHANNELGROUP,

        MAX
    }


    /// <summary>
    /// Negative constants name the head, fader and tail positions of a channel's DSP chain, so they
    /// never collide with ordinary indices, which start at 0.
    /// </summary>
    public struct CHANNELCONTROL_DSP_INDEX
    {
        
        public const int HEAD = -1;
        
        public const int FADER = -2;
           
        public const int   TAIL = -3;
    }


    public enum CHANNELORDER
    {
        DEFAULT = 0,
        WAVEFORMAT,
        PROTOOLS,
        ALLMONO,
        ALLSTEREO,
        ALSA,

        /// <summary>
        /// MAX follows ALSA, so it equals 6.
        /// </summary>
        MAX,
    }

    // ----------------------------------------------------------------------
    public struct COMPLEX
    {
        public float real;
        public float imag;
    }

    // ----------------------------------------------------------------------

    // ----------------------------------------------------------------------
    public struct CPU_USAGE
    {
        /// <summary>
        /// Per-subsystem CPU usage figures filled in by the library, read as floats in this field
        /// order.
        /// </summary>
        public float          dsp;
        public float          stream;
        public float          geometry;
        public float          update;
        public float          convolution1;
        public float          convolution2;
    }
    // ----------------------------------------------------------------------
    public delegate RESULT          DEBUG_CALLBACK(DEBUG_FLAGS flags, IntPtr file, int line, IntPtr func, IntPtr message);
    public enum DEBUG_MODE
    {
        TTY = 0,
        FILE,
        CALLBACK,
    }
    /// <summary>
    /// Flag values occupy separate bits, so a driver may report CONNECTED and DEFAULT together as
    /// 3.
    /// </summary>
    [Flags]
    public enum DRIVER_STATE : uint
    {
        CONNECTED = 0x00000001,

        DEFAULT   = 0x00000002,
    }

    // ----------------------------------------------------------------------
    public enum DSPCONNECTION_TYPE
    {
        STANDARD,
        SIDECHAIN,
        SEND,
        SEND_SIDECHAIN,
        
        MAX
    }

    // ----------------------------------------------------------------------
    public delegate IntPtr          DSP_ALLOC_FUNC(uint size, MEMORY_TYPE type, IntPtr sourcestr);

    // ----------------------------------------------------------------------
    public delegate RESULT          DSP_CALLBACK(IntPtr dsp, DSP_CALLBACK_TYPE type, IntPtr data);
    public enum DSP_CALLBACK_TYPE
    {
        /// <summary>
        /// Only one callback type exists, so MAX is 1.
        /// </summary>
        DATAPARAMETERRELEASE,

        MAX
    }

    // ----------------------------------------------------------------------
    public enum DSP_CHANNELMIX_OUTPUT
    {
        /// <summary>
        /// Values start at 0 with DEFAULT, so ALL7POINT1POINT4 is 7; the numbers go to native code,
        /// so order matters.
        /// </summary>
        DEFAULT,
        ALLMONO,      // Mix all input channels to a single mono stream.
        ALLSTEREO,    // Mix all input channels to a single stereo (2.0) stream.
        ALLQUAD,      // Mix all input channels to a quad (4.0) stream.
        ALL5POINT1,   // Mix all input channels to a 5.1 stream.
        ALL7POINT1,   // Mix all input channels to a 7.1 stream.
        ALLLFE,       // Mix all input channels to a single LFE channel.
        ALL7POINT1POINT4, // Mix all input channels to a 7.1.4 stream.
    }

    // ----------------------------------------------------------------------
    public enum DSP_CHORUS
    {
        /// <summary>
        /// Parameter index enums: each member's value is the DSP parameter index, so MIX is 0, RATE
        /// 1 and DEPTH 2.
        /// </summary>
        MIX = 0,
        RATE,
        DEPTH,
    }

    // ----------------------------------------------------------------------
    public enum DSP_COMPRESSOR
    {
        THRESHOLD = 0,
        RATIO,
        ATTACK,
        RELEASE,
        GAINMAKEUP,
        USESIDECHAIN,
        LINKED,
    }

    // ----------------------------------------------------------------------
    public enum DSP_CONVOLUTION_REVERB
    {
        /// <summary>
        /// IR is parameter 0; reordering these members would change which native parameter is
        /// addressed.
        /// </summary>
        IR = 0,
        WET,
        DRY,
        LINKED,
    }

    // ----------------------------------------------------------------------
    public delegate RESULT          DSP_CREATE_CALLBACK(ref DSP_STATE dsp_state);

    // ----------------------------------------------------------------------
    public struct DSP_DATA_PARAMETER_INFO
    {
        /// <summary>
        /// Describes a data parameter: a pointer to its bytes, its length, and the parameter index.
        /// </summary>
        public IntPtr data;
        public uint length;
        public int  index;
    }    

    // ----------------------------------------------------------------------
    public delegate RESULT          DSP_DFT_FFTREAL_FUNC(ref DSP_STATE dsp_state, int size, IntPtr signal, IntPtr dft, IntPtr window, int signalhop);
    /// <summary>
    /// Inverse of the delegate above: converts dft back into signal with the same size, window and
    /// hop arguments.
    /// </summary>
    public delegate RESULT          DSP_DFT_IFFTREAL_FUNC(ref DSP_STATE dsp_state, int size, IntPtr dft, IntPtr signal, IntPtr window, int signalhop);

    // ----------------------------------------------------------------------
    public enum DSP_DISTORTION
    {
        /// <summary>
        /// Single parameter, index 0.
        /// </summary>
        LEVEL = 0
    }

    // ----------------------------------------------------------------------
    public enum DSP_ECHO
    {
        DELAY = 0,
        FEEDBACK,
        DRYLEVEL,
        WETLEVEL,
    }

    // ----------------------------------------------------------------------
    public enum DSP_ENVELOPEFOLLOWER
    {
        ATTACK = 0,
        RELEASE,
        ENVELOPE,
        USESIDECHAIN,
    }

    // ----------------------------------------------------------------------
    public enum DSP_FADER
    {
        /// <summary>
        /// GAIN is 0 and OVERALL_GAIN 1.
        /// </summary>
        GAIN = 0,
        OVERALL_GAIN
    }
    
    // ----------------------------------------------------------------------
    public enum DSP_FFT
    {
        /// <summary>
        /// WINDOWSIZE through DOMINANT_FREQ map to parameter indices 0 to 3.
        /// </summary>
        WINDOWSIZE = 0,
        WINDOWTYPE,
        SPECTRUMDATA,
        DOMINANT_FREQ,
    }
}
