/*
 * Declares the managed COM interop view of a native audio recording component and a metadata
 * component, so C# code can call them through the runtime's COM layer. IAudioRecord exposes device
 * and line selection, recording control, level and silence queries, PCM and encoded data
 * retrieval, and file upload. IMetaData works on embedded images. Callers reach these through the
 * coclass interfaces CAudioRecord and CMetaData. PCM data notifications come back through the
 * _IAudioRecordEvents source interface, which is surfaced as the C# event OnPCMWaveData.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace AudioCtl
{
    /// <summary>
    /// The GUID must equal the interface ID the native component registers, or the cast from the
    /// COM object fails. Each member carries a DispId so late-bound callers can reach it through
    /// IDispatch by number as well as by name.
    /// </summary>
    [Guid("2E75CA94-2F09-4998-B668-48A83F6E9D92")]
    [TypeLibType((short)0x1040)]
    [ComImport]
    public interface IAudioRecord
    {
        /// <summary>
        /// InternalCall with ComImport means there is no managed body; the runtime forwards each
        /// call to the native object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        int GetDeviceCount();
        /// <summary>
        /// The native BSTR result is converted by the marshaller into a .NET string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDeviceName([In] int nID);
        /// <summary>
        /// One DispId covers both accessors, because COM property get and put share a single
        /// dispatch ID and differ only in invoke kind.
        /// </summary>
        [DispId(3)]
        int DeviceIndex { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void SetOutputFileName([In][MarshalAs(UnmanagedType.BStr)] string strOutFile);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void StartRecord([In] int nChannel, [In] int nSampleRate);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void StopRecord();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        int GetDeviceLineCount();
        [DispId(8)]
        int DeviceLineIndex { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDeviceLineName([In] int nID);
        /// <summary>
        /// The property shares its name with its enum type, which C# allows, so FILEFORMAT inside
        /// this interface can mean either the type or the property depending on context.
        /// </summary>
        [DispId(10)]
        FILEFORMAT FILEFORMAT { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(11)]
        int WaveFormatCount { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(12)]
        int WaveFormatIdx { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// The property is read-only, so the MarshalAs for the BSTR is placed on the getter's
        /// return.
        /// </summary>
        [DispId(13)]
        string WaveFormatName { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        double GetRecordTime();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        int GetLeftInputLevel();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        int GetRightInputLevel();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        int LevelToDB([In] int nIn);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        int DBToLevel([In] int nIn);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        void SetSilenceLevel([In] int nVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        void SetDetectSilence([In] bool bVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        double GetSilenceTime();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(27)]
        bool IsRecording();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        void SetCode([In][MarshalAs(UnmanagedType.BStr)] string strCode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(29)]
        void SetOutputFileNameL([In][MarshalAs(UnmanagedType.BStr)] string strOutFile);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(30)]
        void SetOutputFileNameR([In][MarshalAs(UnmanagedType.BStr)] string strOutFile);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        void SkipCurrentSilenceBlock();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(34)]
        void StartSoftMixer();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(35)]
        void StopSoftMixer();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(36)]
        void SetMixerOutputFile([In][MarshalAs(UnmanagedType.BStr)] string strFileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(39)]
        double GetTotalSilenceTime();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        void PauseRecord();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        void ResumeRecord();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(43)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDefaultDeviceName();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(44)]
        void SetSilenceLevelL([In] int nVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(45)]
        void SetSilenceLevelR([In] int nVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(46)]
        double GetSilenceTimeL();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(47)]
        double GetSilenceTimeR();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(48)]
        double GetRecordTimeL();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(49)]
        double GetRecordTimeR();
        /// <summary>
        /// UnmanagedType.Struct marshals the result as a VARIANT, so the caller receives an object
        /// and must cast it to whatever the VARIANT holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(50)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetPCMWaveData();
        /// <summary>
        /// The three strings are each passed as a BSTR in the order shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(51)]
        void UploadFile([In][MarshalAs(UnmanagedType.BStr)] string strUrl, [In][MarshalAs(UnmanagedType.BStr)] string strFile, [In][MarshalAs(UnmanagedType.BStr)] string strPostData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(52)]
        int IsUploadDone();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(53)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetUploadResult();
        /// <summary>
        /// This is also returned as a VARIANT-backed object, just like GetPCMWaveData.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(54)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetEncodedData();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(55)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetUserTempIEFilesFolder();
    }
    /// <summary>
    /// This GUID must match the native metadata interface, and CMetaData reuses it further down.
    /// </summary>
    [Guid("1FCD2358-FC83-4BAF-8B81-26D46AD4348A")]
    [TypeLibType((short)0x1040)]
    [ComImport]
    public interface IMetaData
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void Update();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void EmbedImage([In][MarshalAs(UnmanagedType.BStr)] string strPicFile);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void RemoveImage();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void ExtractImage([In][MarshalAs(UnmanagedType.BStr)] string strPicFile);
    }
    /// <summary>
    /// The explicit values keep the members aligned with the integers the native side uses.
    /// </summary>
    public enum MP3STEREOTYPE
    {
        MP3_MODE_STEREO = 0,
        MP3_MODE_JSTEREO = 1
    }
    /// <summary>
    /// This is the source interface the component calls back on. InterfaceType 2 declares it
    /// dispatch-only, so the callback arrives through IDispatch Invoke with DispId 1.
    /// </summary>
    [Guid("57983C84-ECB2-4E96-BD1D-8360551E6A23")]
    [TypeLibType((short)0x1000)]
    [ComImport]
    [InterfaceType((short)2)]
    public interface _IAudioRecordEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnPCMWaveData();
    }
    /// <summary>
    /// ComVisible(false) keeps this managed-only shape out of COM. It restates the callback as a C#
    /// event, so handlers are attached with += on a CAudioRecord reference.
    /// </summary>
    [ComVisible(false)]
    public interface _IAudioRecordEvents_Event
    {
        event _IAudioRecordEvents_OnPCMWaveDataEventHandler OnPCMWaveData;
    }
    /// <summary>
    /// Coclass interfaces: what `new CAudioPlayClass()` and the other classes are used through.
    /// </summary>
    [Guid("CB832D8F-4E2E-4692-8C85-25190760B89E")]
    [CoClass(typeof(CAudioPlayClass))]
    [ComImport]
    public interface CAudioPlay : IAudioPlay
    {
    }
    /// <summary>
    /// The GUID matches IAudioRecord's, so a CAudioRecord reference resolves to the same native
    /// interface. Inheriting _IAudioRecordEvents_Event adds the OnPCMWaveData event to the calls.
    /// </summary>
    [Guid("2E75CA94-2F09-4998-B668-48A83F6E9D92")]
    [CoClass(typeof(CAudioRecordClass))]
    [ComImport]
    public interface CAudioRecord : IAudioRecord, _IAudioRecordEvents_Event
    {
    }
    /// <summary>
    /// The GUID is reused from IMetaData, so creating CMetaData yields an object used entirely
    /// through IMetaData.
    /// </summary>
    [Guid("1FCD2358-FC83-4BAF-8B81-26D46AD4348A")]
    [CoClass(typeof(CMetaDataClass))]
    [ComImport]
    public interface CMetaData : IMetaData
    {
    }
    /// <summary>
    /// The delegate takes no arguments and returns void to match the dispatch signature of
    /// OnPCMWaveData, so a handler receives no data through its parameters.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IAudioRecordEvents_OnPCMWaveDataEventHandler();
}
