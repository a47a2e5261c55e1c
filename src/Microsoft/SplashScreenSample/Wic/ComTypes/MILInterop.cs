/*
 * Declares the Windows Imaging Component entry points in WindowsCodecs.dll, plus the constants,
 * enum values and rectangle struct they take. Every call passes raw COM interface pointers as
 * IntPtr and returns an int HRESULT. The pointers are chained: the factory from
 * CreateImagingFactory is the THIS_PTR for creating a decoder, format converter or flip-rotator,
 * and a decoder hands out frames. A frame, converter or flip-rotator is then the source whose size
 * is read and whose pixels are copied. Every pointer obtained through an out parameter holds a
 * reference that Helper.ReleaseInterface gives back.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;


namespace Microsoft.SplashScreenSample.Wic.ComTypes
{
    internal class MilDllNames
    {
        internal const string WindowsCodecs = "WindowsCodecs.dll";
    }

    internal static class WICCodecVersionNumber
    {
        /// <summary>
        /// WINCODEC_SDK_VERSION of the first WIC release.
        /// </summary>
        internal const UInt32 WICVersion = 0x0236;
    }

    internal static class WICPixelFormatGUIDs
    {
        internal static readonly Guid WICPixelFormat32bppBGRA = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x0f);
    }

    /// <summary>
    /// Each of these enums carries only the one native value used here, with the same number as the
    /// native constant.
    /// </summary>
    internal enum WICDecodeOptions
    {
        WICDecodeMetadataCacheOnDemand = 0x00000000,
    }

    internal enum DitherType
    {
        DitherTypeNone = 0,
    }

    internal enum WICPaletteType
    {
        WICPaletteTypeCustom = 0,
    }

    internal enum WICBitmapTransformOptions
    {
        WICBitmapTransformFlipVertical = 0x00000010,
    }

    /// <summary>
    /// The rectangle WIC copies pixels from, laid out as the native WICRect.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Int32Rect
    {
        internal int x;
        internal int y;
        internal int width;
        internal int height;
    }

    internal static class WICCodec
    {
        /// <summary>
        /// The returned factory pointer is owned by the caller and must be released once the other
        /// objects are made from it.
        /// </summary>
        [DllImport( MilDllNames.WindowsCodecs, EntryPoint = "WICCreateImagingFactory_Proxy" )]
        internal static extern int CreateImagingFactory(
            [In]UInt32 SDKVersion,
            [Out]out IntPtr ppICodecFactory);
    }

    internal static class WICImagingFactory
    {
        /// <summary>
        /// guidVendor is passed by reference because the native function takes a pointer to a GUID.
        /// </summary>
        [DllImport( MilDllNames.WindowsCodecs, EntryPoint = "IWICImagingFactory_CreateDecoderFromStream_Proxy" )]
        internal static extern int CreateDecoderFromStream(
            [In]IntPtr THIS_PTR,
            [In, MarshalAs(UnmanagedType.Interface)]IStream pIStream,
            [In]ref Guid guidVendor,
            [In]WICDecodeOptions metadataFlags,
            [Out]out IntPtr ppIDecode);

        [DllImport( MilDllNames.WindowsCodecs, EntryPoint = "IWICImagingFactory_CreateFormatConverter_Proxy" )]
        internal static extern int CreateFormatConverter(
            [In]IntPtr THIS_PTR,
            [Out]out IntPtr ppFormatConverter);

        [DllImport( MilDllNames.WindowsCodecs, EntryPoint = "IWICImagingFactory_CreateBitmapFlipRotator_Proxy" )]
        internal static extern int CreateBitmapFlipRotator(
            [In]IntPtr THIS_PTR,
            [Out]out IntPtr ppBitmapFlipRotator);
    }

    internal static class WICBitmapDecoder
    {
        [DllImport( MilDllNames.WindowsCodecs, EntryPoint = "IWICBitmapDecoder_GetFrameCount_Proxy" )]
        internal static extern int GetFrameCount(
            [In]IntPtr THIS_PTR,
            [Out]out UInt32 pCount);

        [DllImport( MilDllNames.WindowsCodecs, EntryPoint = "IWICBitmapDecoder_GetFrame_Proxy" )]
        internal static extern int GetFrame(
            [In]IntPtr THIS_PTR,
            [In]UInt32 index,
            [Out]out IntPtr ppIFrameDecode);
    }

    internal static class WICFormatConverter
    {
        /// <summary>
        /// pIPalette may be IntPtr.Zero; alphaThresholdPercent only matters for palette formats.
        /// </summary>
        [DllImport( MilDllNames.WindowsCodecs, EntryPoint = "IWICFormatConverter_Initialize_Proxy" )]
        internal static extern int Initialize(
            [In]IntPtr THIS_PTR,
            [In]IntPtr pISource,
            [In]ref Guid dstFormat,
            [In]DitherType dither,
            [In]IntPtr pIPalette,
            [In]double alphaThresholdPercent,
            [In]WICPaletteType paletteTranslate);
    }

    internal static class WICBitmapFlipRotator
    {
        [DllImport( MilDllNames.WindowsCodecs, EntryPoint = "IWICBitmapFlipRotator_Initialize_Proxy" )]
        internal static extern int Initialize(
            [In]IntPtr THIS_PTR,
            [In]IntPtr pISource,
            [In]WICBitmapTransformOptions options);
    }

    internal class WICBitmapSource
    {
        [DllImport( MilDllNames.WindowsCodecs, EntryPoint="IWICBitmapSource_GetSize_Proxy" )]
        internal static extern int GetSize(
            [In]IntPtr THIS_PTR,
            [Out]out uint puiWidth,
            [Out]out uint puiHeight);

        /// <summary>
        /// cbStride is bytes per row and cbPixelsSize the size of the buffer at pvPixels. For a 100
        /// by 50 rectangle at 4 bytes per pixel that is a stride of 400 and a buffer of 20000
        /// bytes. The buffer must be allocated by the caller.
        /// </summary>
        [DllImport( MilDllNames.WindowsCodecs, EntryPoint = "IWICBitmapSource_CopyPixels_Proxy" )]
        internal static extern int CopyPixels(
            [In]IntPtr THIS_PTR,
            [In]ref Int32Rect prc,
            [In]uint cbStride,
            [In]uint cbPixelsSize,
            [In, Out]IntPtr pvPixels);

    }
     

    internal static class Helper
    {
        /// <summary>
        /// The pointer is passed by reference and set to IntPtr.Zero after release, so a second
        /// call on the same variable does nothing.
        /// </summary>
        [SecurityCritical]
        internal static void ReleaseInterface( ref IntPtr ptr )
        {
            if (ptr != IntPtr.Zero)
            {
                Marshal.Release( ptr );
                ptr = IntPtr.Zero;
            }
        }
    }

}
