using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;


namespace Microsoft.SplashScreenSample.Wic.ComTypes
{
    /// <summary>
    /// The native library holding the WIC proxy exports.
    /// </summary>
    internal class MilDllNames
    {
        internal const string WindowsCodecs = "WindowsCodecs.dll";
    }

    internal class WICBitmapSource
    {
        /// <summary>
        /// Calls the exported proxy with a raw interface pointer as the first argument; the int
        /// result is an HRESULT.
        /// </summary>
        [DllImport( MilDllNames.WindowsCodecs, EntryPoint="IWICBitmapSource_GetSize_Proxy" )]
        internal static extern int GetSize(
            [In]IntPtr THIS_PTR,
            [Out]out uint puiWidth,
            [Out]out uint puiHeight);

        /// <summary>
        /// cbStride is the bytes per row and cbPixelsSize the buffer size; pvPixels must hold at
        /// least prc.Height times the stride.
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
        /// Releases one COM reference and zeroes the caller's pointer, so a second call does
        /// nothing.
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
