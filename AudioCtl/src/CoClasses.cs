#pragma warning disable CS0108, CS0162, CS1591

namespace AudioCtl
{
    /// <summary>
    /// Creating an instance with new asks COM to create the object registered under this GUID, so
    /// construction throws a COMException if the component is not registered.
    /// ClassInterfaceType.None means .NET publishes no class interface of its own, and the class
    /// holds no fields, so every value read through it comes from the component.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)2)]
    [global::System.Runtime.InteropServices.GuidAttribute("5E1B4449-B019-447E-80E0-AFBF24290BF6")]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComImport()]
    public class CAudioPlayClass : IAudioPlay, CAudioPlay
    {
        /// <summary>
        /// Pairs with GetDeviceName, which takes an int ID; the range of valid IDs is decided
        /// inside the component and nothing on the .NET side checks it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetDeviceCount();
        /// <summary>
        /// The returned BSTR is converted to a .NET string by the marshaller, which also frees it.
        /// An ID the component rejects surfaces either as whatever string it returns or as a
        /// COMException from a failing HRESULT.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetDeviceName([global::System.Runtime.InteropServices.InAttribute()]int nID);
        /// <summary>
        /// DispIds jump from 2 to 7 here; each must equal the component's own number, so closing
        /// the gaps by renumbering would send late-bound calls to the wrong member.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetDeviceLineCount();
        /// <summary>
        /// Takes a caller-supplied ID like GetDeviceName; the matching count comes from
        /// GetDeviceLineCount, and no bound check happens before the call.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetDeviceLineName([global::System.Runtime.InteropServices.InAttribute()]int nID);
        /// <summary>
        /// One DispId covers both accessors. Reading calls the component's getter and assigning
        /// calls its setter, each a separate round trip; the int's scale is set by the component.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        public virtual extern int MasterVolume { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// A null strFile is marshalled as a null BSTR, not an empty one; how the component treats
        /// either is not decided here.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(28)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void PlayFile([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strFile);
        /// <summary>
        /// The class keeps no playback state of its own, so any rule about the order of PlayFile,
        /// PausePlay, ResumePlay and StopPlay is enforced, if at all, by the component.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(29)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StopPlay();
        /// <summary>
        /// Returns a double while SeekPlay takes an int; casting a double to int in C# truncates,
        /// so 12.9 would become 12.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(30)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double GetPlayTime();
        /// <summary>
        /// Takes no file argument, unlike GetTotalTime2, which names its file explicitly.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(31)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double GetTotalTime();
        /// <summary>
        /// Has no timeout parameter; control does not return to .NET until the component's method
        /// returns.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(32)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void WaitPlay();
        /// <summary>
        /// nTime is an int, so a fractional value read from GetPlayTime or GetTotalTime cannot be
        /// passed as it stands.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(33)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SeekPlay([global::System.Runtime.InteropServices.InAttribute()]int nTime);
        /// <summary>
        /// Void like ResumePlay below; both report failure only through an exception raised from a
        /// failing HRESULT.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(34)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void PausePlay();
        /// <summary>
        /// Paired with PausePlay; the wrapper does not track whether playback is paused, so calling
        /// it out of order is passed straight to the component.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(35)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ResumePlay();
        /// <summary>
        /// strFile goes across as a BSTR, so this can be asked about any path, not only the one
        /// last given to PlayFile.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(36)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double GetTotalTime2([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strFile);
        /// <summary>
        /// Left and right levels come from two separate calls, so the two values are read at
        /// different moments and may not describe the same instant.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(37)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetLeftOutputLevel();
        /// <summary>
        /// Must keep DispId 38 while the left channel keeps 37; a swap would still compile, because
        /// both return int.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(38)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetRightOutputLevel();
        /// <summary>
        /// Parameter order is sample rate, then channel count, the reverse of
        /// CAudioRecordClass.StartRecord: a stereo 44100 setup is SetRawAudio(44100, 2) here but
        /// StartRecord(2, 44100) there, and swapping either compiles because all are int.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(39)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetRawAudio([global::System.Runtime.InteropServices.InAttribute()]int nSampleRate, [global::System.Runtime.InteropServices.InAttribute()]int nChannel);
    }

    /// <summary>
    /// Runtime-callable wrapper for the recording coclass. ComSourceInterfaces names
    /// _IAudioRecordEvents as the outgoing event interface, so .NET events raised by the component
    /// come through _IAudioRecordEvents_Event, and the sink helper below is the object that
    /// receives those callbacks.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)2)]
    [global::System.Runtime.InteropServices.GuidAttribute("3387A365-D5A3-4BEE-8095-C5CFD9ABE517")]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComSourceInterfacesAttribute("AudioCtl._IAudioRecordEvents\0\0")]
    [global::System.Runtime.InteropServices.ComImport()]
    public class CAudioRecordClass : IAudioRecord, CAudioRecord, _IAudioRecordEvents_Event
    {
        /// <summary>
        /// Same DispId as the playback class's device count, but it is called on the recorder's own
        /// COM object through its own interfaces.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetDeviceCount();
        /// <summary>
        /// The BSTR result becomes a .NET string; nID is sent unchecked, as in the playback class.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetDeviceName([global::System.Runtime.InteropServices.InAttribute()]int nID);
        /// <summary>
        /// Reading and writing each cross into the component; the wrapper keeps no copy, so every
        /// read is a fresh COM call.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern int DeviceIndex { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Takes a single path; SetOutputFileNameL and SetOutputFileNameR further down are separate
        /// members with their own DispIds, 29 and 30.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputFileName([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strOutFile);
        /// <summary>
        /// Channel count comes first, then sample rate; both are int, so the compiler will not
        /// catch them passed in the wrong order.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StartRecord([global::System.Runtime.InteropServices.InAttribute()]int nChannel, [global::System.Runtime.InteropServices.InAttribute()]int nSampleRate);
        /// <summary>
        /// The wrapper tracks no recording state; IsRecording at DispId 27 is the way to ask the
        /// component from .NET.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StopRecord();
        /// <summary>
        /// Enumeration of lines here is separate from device enumeration; the line index is
        /// selected through DeviceLineIndex, not DeviceIndex.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetDeviceLineCount();
        /// <summary>
        /// Distinct from DeviceIndex at DispId 3; both are stored in the component, and setting one
        /// does nothing to the other on the .NET side.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern int DeviceLineIndex { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// ID passed by value and unchecked; the BSTR result is freed by the marshaller after
        /// conversion.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetDeviceLineName([global::System.Runtime.InteropServices.InAttribute()]int nID);
        /// <summary>
        /// The property shares its name with the enum type, which C# allows and resolves by
        /// context. The enum crosses COM as its underlying int, so FF_MP3 reaches the component as
        /// 1.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        public virtual extern FILEFORMAT FILEFORMAT { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Getter only, so the count can be read but not assigned.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(11)]
        public virtual extern int WaveFormatCount { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// No check against WaveFormatCount is made in .NET before the value is sent; an
        /// out-of-range index is left to the component.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(12)]
        public virtual extern int WaveFormatIdx { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// The MarshalAs on the getter's return converts the component's BSTR into a string.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(13)]
        public virtual extern string WaveFormatName { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        /// <summary>
        /// Carries no DispId or InternalCall; the handler is invoked with no arguments, as the sink
        /// helper's OnPCMWaveData shows, so it conveys only that the callback fired.
        /// </summary>
        public virtual extern event _IAudioRecordEvents_OnPCMWaveDataEventHandler OnPCMWaveData;
        /// <summary>
        /// Returns a double; the unit is the component's and is not stated here.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(18)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double GetRecordTime();
        /// <summary>
        /// Left and right input levels are separate calls, like the playback output levels, so they
        /// are sampled at different moments.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(19)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetLeftInputLevel();
        /// <summary>
        /// Same int signature as GetLeftInputLevel; DispIds 19 and 20 decide which channel is read.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(20)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetRightInputLevel();
        /// <summary>
        /// The mapping from level to decibels is done inside the component. DBToLevel is the
        /// conversion the other way; no range is given for nIn.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int LevelToDB([global::System.Runtime.InteropServices.InAttribute()]int nIn);
        /// <summary>
        /// Has the same signature as LevelToDB, so swapping their DispIds, 21 and 22, would compile
        /// and silently reverse the conversion.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(22)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int DBToLevel([global::System.Runtime.InteropServices.InAttribute()]int nIn);
        /// <summary>
        /// Only a setter exists and there is no matching getter, so callers who need the current
        /// value must keep their own copy.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(23)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetSilenceLevel([global::System.Runtime.InteropServices.InAttribute()]int nVal);
        /// <summary>
        /// bool crosses COM as VARIANT_BOOL by default, true becoming -1 and false 0.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(24)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetDetectSilence([global::System.Runtime.InteropServices.InAttribute()]bool bVal);
        /// <summary>
        /// Separate from GetTotalSilenceTime at DispId 39; both return double and are read
        /// independently.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(25)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double GetSilenceTime();
        /// <summary>
        /// The VARIANT_BOOL result is converted back to a .NET bool by the marshaller.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(27)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool IsRecording();
        /// <summary>
        /// The string is passed through as a BSTR; the wrapper neither validates nor stores it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(28)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetCode([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strCode);
        /// <summary>
        /// One of a pair with SetOutputFileNameR; each takes its own path and its own DispId.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(29)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputFileNameL([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strOutFile);
        /// <summary>
        /// Same signature as SetOutputFileNameL, so the compiler cannot tell a call to the wrong
        /// one.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(30)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputFileNameR([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strOutFile);
        /// <summary>
        /// Void and argument-free; its effect lives entirely in the component.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(33)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SkipCurrentSilenceBlock();
        /// <summary>
        /// Paired with StopSoftMixer; the wrapper records nothing about whether the mixer is
        /// running.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(34)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StartSoftMixer();
        /// <summary>
        /// Calling this without a prior StartSoftMixer is passed straight to the component; nothing
        /// here prevents it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(35)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StopSoftMixer();
        /// <summary>
        /// Takes a BSTR path, like the other output-file setters, with its own DispId.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(36)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetMixerOutputFile([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strFileName);
        /// <summary>
        /// Both this and GetSilenceTime return double, each fetched by its own call.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(39)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double GetTotalSilenceTime();
        /// <summary>
        /// Paired with ResumeRecord; failure shows up only as an exception from a failing HRESULT.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(40)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void PauseRecord();
        /// <summary>
        /// As with PauseRecord, the pause state is held by the component, not here.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(41)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ResumeRecord();
        /// <summary>
        /// Returns a name, not an index, so relating it to DeviceIndex means comparing it with
        /// GetDeviceName results.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(43)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetDefaultDeviceName();
        /// <summary>
        /// One of a pair with SetSilenceLevelR; like SetSilenceLevel, neither has a getter.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(44)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetSilenceLevelL([global::System.Runtime.InteropServices.InAttribute()]int nVal);
        /// <summary>
        /// Same int signature as SetSilenceLevelL; DispIds 44 and 45 decide which is set.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(45)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetSilenceLevelR([global::System.Runtime.InteropServices.InAttribute()]int nVal);
        /// <summary>
        /// Paired with GetSilenceTimeR; both return double read by separate calls.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(46)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double GetSilenceTimeL();
        /// <summary>
        /// DispId 47 pairs with GetSilenceTimeL at 46.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(47)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double GetSilenceTimeR();
        /// <summary>
        /// Paired with GetRecordTimeR; these sit beside the single GetRecordTime at DispId 18.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(48)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double GetRecordTimeL();
        /// <summary>
        /// Read separately from GetRecordTimeL, so the two values come from different moments.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(49)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double GetRecordTimeR();
        /// <summary>
        /// UnmanagedType.Struct marks the result as a VARIANT, which the marshaller converts to an
        /// object; a VARIANT holding a SAFEARRAY becomes a .NET array, so check the runtime type
        /// before casting.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(50)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
        public virtual extern object GetPCMWaveData();
        /// <summary>
        /// Arguments go in the order URL, file, post data as three BSTRs; all are strings, so
        /// passing two of them swapped compiles without warning.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(51)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void UploadFile([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strUrl, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strFile, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strPostData);
        /// <summary>
        /// Returns int rather than bool, unlike IsRecording, so compare against the component's
        /// values instead of assuming 0 and 1.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(52)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int IsUploadDone();
        /// <summary>
        /// BSTR result converted and freed by the marshaller.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(53)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetUploadResult();
        /// <summary>
        /// Returned as a VARIANT like GetPCMWaveData; the same type check applies before casting
        /// the object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(54)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
        public virtual extern object GetEncodedData();
        /// <summary>
        /// Takes no argument and returns a BSTR path string converted by the marshaller.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(55)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetUserTempIEFilesFolder();
    }

    /// <summary>
    /// Like the other coclasses, it holds no .NET state; every call goes to the COM object created
    /// for this GUID, and its DispIds here start at 3.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)2)]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.GuidAttribute("F8328AE6-2FA8-487A-83F5-33E2CACEC9E4")]
    [global::System.Runtime.InteropServices.ComImport()]
    public class CMetaDataClass : IMetaData, CMetaData
    {
        /// <summary>
        /// Argument-free and void; its effect depends on state set inside the component.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Update();
        /// <summary>
        /// Takes a file path as a BSTR; the wrapper does not check that the file exists.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void EmbedImage([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strPicFile);
        /// <summary>
        /// Void and argument-free; whether there is an image to remove is judged by the component.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(11)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RemoveImage();
        /// <summary>
        /// The path is passed as input, like EmbedImage's, with no result returned to .NET.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(12)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ExtractImage([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strPicFile);
    }

    /// <summary>
    /// Implements the recorder's event interface in managed code so the component can call back
    /// into it; its whole state is one delegate and one int, both public fields.
    /// </summary>
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IAudioRecordEvents_SinkHelper : _IAudioRecordEvents
    {
        /// <summary>
        /// Null means no handler; a multicast delegate stored here fires every combined handler in
        /// turn.
        /// </summary>
        public _IAudioRecordEvents_OnPCMWaveDataEventHandler m_OnPCMWaveDataDelegate;
        /// <summary>
        /// Set to 0 by the constructor, and nothing in this class assigns it otherwise, so any
        /// nonzero value comes from code outside it.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// The component's callback lands here and is forwarded, with no arguments, to the stored
        /// delegate on whatever thread COM delivers the call.
        /// </summary>
        public void OnPCMWaveData()
        {
            // Without this check a callback arriving before any handler was stored would throw a
            // NullReferenceException back into the component's call.
            if (m_OnPCMWaveDataDelegate != null)
            {
                // An exception thrown by a handler propagates out of this method and back across
                // COM, where it becomes a failing HRESULT for the component.
                m_OnPCMWaveDataDelegate();
            }
        }
        /// <summary>
        /// Internal, so only code in this assembly can create sink helpers.
        /// </summary>
        internal _IAudioRecordEvents_SinkHelper()
        {
            // Matches the field's default, making the starting state explicit: no cookie yet.
            this.m_dwCookie = 0;
            // No handler at creation, so OnPCMWaveData does nothing until a delegate is stored.
            this.m_OnPCMWaveDataDelegate = null;
        }
    }

    /// <summary>
    /// For a ComImport interface the runtime assigns vtable slots in declaration order, so
    /// reordering, inserting or removing a member here shifts every later slot and sends
    /// early-bound calls to the wrong component method, even though the DispIds still match.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((short)4160)]
    [global::System.Runtime.InteropServices.GuidAttribute("CB832D8F-4E2E-4692-8C85-25190760B89E")]
    [global::System.Runtime.InteropServices.ComImport()]
    public interface IAudioPlay
    {
        /// <summary>
        /// First slot of the interface; its DispId equals the one on CAudioPlayClass.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetDeviceCount();
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetDeviceName([global::System.Runtime.InteropServices.InAttribute()]int nID);
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetDeviceLineCount();
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetDeviceLineName([global::System.Runtime.InteropServices.InAttribute()]int nID);
        /// <summary>
        /// A property occupies two slots, getter then setter, so dropping the setter would shift
        /// every member after it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        int MasterVolume { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        [global::System.Runtime.InteropServices.DispIdAttribute(28)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void PlayFile([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strFile);
        [global::System.Runtime.InteropServices.DispIdAttribute(29)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void StopPlay();
        [global::System.Runtime.InteropServices.DispIdAttribute(30)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        double GetPlayTime();
        [global::System.Runtime.InteropServices.DispIdAttribute(31)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        double GetTotalTime();
        [global::System.Runtime.InteropServices.DispIdAttribute(32)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void WaitPlay();
        [global::System.Runtime.InteropServices.DispIdAttribute(33)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SeekPlay([global::System.Runtime.InteropServices.InAttribute()]int nTime);
        [global::System.Runtime.InteropServices.DispIdAttribute(34)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void PausePlay();
        [global::System.Runtime.InteropServices.DispIdAttribute(35)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ResumePlay();
        /// <summary>
        /// Keeps the BStr marshalling on strFile that the class member has; the two declarations
        /// must agree.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(36)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        double GetTotalTime2([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]string strFile);
        [global::System.Runtime.InteropServices.DispIdAttribute(37)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetLeftOutputLevel();
        [global::System.Runtime.InteropServices.DispIdAttribute(38)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetRightOutputLevel();
        /// <summary>
        /// Last slot; any new member belongs after this one, so existing slots keep their
        /// positions.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(39)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetRawAudio([global::System.Runtime.InteropServices.InAttribute()]int nSampleRate, [global::System.Runtime.InteropServices.InAttribute()]int nChannel);
    }

    /// <summary>
    /// Not used by any member in this file; values are implicit, UNKNOWN 0 through WAVEOUT 3, and
    /// must keep matching the component's numbering.
    /// </summary>
    public enum DEVICELINETYPE
    {
        /// <summary>
        /// 0 is also what default(DEVICELINETYPE) yields, so an uninitialised variable reads as
        /// UNKNOWN.
        /// </summary>
        UNKNOWN,
        LINEIN,
        MICROPHONE,
        WAVEOUT
    }
    /// <summary>
    /// Implicit numbering from 0, FF_WAVE 0 to FF_FLAC 8. Inserting a member shifts everything
    /// after it: one added before FF_MP3 would make a .NET FF_MP3 arrive as 2.
    /// </summary>
    public enum FILEFORMAT
    {
        /// <summary>
        /// default(FILEFORMAT) is FF_WAVE, so an unset value of this type reads as FF_WAVE, not as
        /// the absence of a format.
        /// </summary>
        FF_WAVE,
        FF_MP3,
        FF_WMA,
        FF_OGG,
        FF_VOX,
        FF_AU,
        FF_AIFF,
        FF_MP4,
        /// <summary>
        /// Casting an int outside 0 to 8 to FILEFORMAT compiles and yields an unnamed value, which
        /// the property setter sends to the component without a .NET-side check.
        /// </summary>
        FF_FLAC
    }
}
#pragma warning restore CS0108, CS0162, CS1591
