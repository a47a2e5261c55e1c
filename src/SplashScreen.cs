/*
 * Shows a borderless, centred native popup window whose background is a PNG image stored as a
 * Win32 resource of type "PNG" and id 101 in this assembly's module. Open copies the resource
 * bytes into a movable global block wrapped as a COM stream. CreateBitmapBits decodes the first
 * frame with WIC into a packed bottom-up 32-bit DIB, which becomes a pattern brush. A window class
 * is registered with that brush as background and the default window procedure, and a window sized
 * to the image is created. Close destroys the window and unregisters the class, and
 * _splashScreenHwnd is the only state carried between the two.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace RocketSketch
{
    class SplashScreen
    {
        const int BitmapResourceId = 101;
        /// <summary>
        /// With a movable allocation the block must be locked with GlobalLock to get a usable
        /// pointer, and both allocations in this class do so before writing.
        /// </summary>
        private const uint GMEM_MOVEABLE = 0x0002;

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr LoadBitmap(IntPtr hInstance, IntPtr lpBitmapName);

        [DllImport("Gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("Gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreatePatternBrush
            (IntPtr hbmp);

        [DllImport("gdi32")]
        public static extern IntPtr CreateDIBPatternBrush
            (IntPtr hPackedDIB, int wUsage);

        public const int BI_RGB = 0; // no compression - straight BGR data

        [DllImport("Gdi32.dll", EntryPoint = "GetObjectW", CharSet = CharSet.Unicode)]
        private static extern int GetBitmapInformation
            (IntPtr hgdiobj,
            int cbBuffer,
            ref BITMAP lpvObject);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct BITMAP
        {
            public int bmType;
            public int bmWidth;
            public int bmHeight;
            public int bmWidthBytes;
            public Int16 bmPlanes;
            public Int16 bmBitsPixel;
            public IntPtr bmBits;
        }

        /// <summary>
        /// Laid out sequentially so Marshal.StructureToPtr writes the 40-byte header that starts a
        /// packed DIB: three 4-byte fields, two 2-byte fields, then six more 4-byte fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct BITMAPINFOHEADER
        {
            // Size of the BITMAPINFOHEADER
            internal UInt32 biSize;

            // Bitmap width in pixels
            internal Int32 biWidth;

            // Bitmap usHeight in pixels
            internal Int32 biHeight;

            // Number of Planes for the target device, this value must be set to 1
            internal UInt16 biPlanes;

            // Number of Bits Per Pixel
            internal UInt16 biBitCount;

            // Type of Compression (0 implies no compression)
            internal UInt32 biCompression;

            // Size of the Image in bytes (can be set to 0 when there is no compression)
            internal UInt32 biSizeImage;

            // Pixels per meter on the horizontal plane
            internal Int32 biXPelsPerMeter;

            // Pixels per meter on the vertical plane
            internal Int32 biYPelsPerMeter;

            // Number of colors used, if 0 when biBitCount <= 8
            // then 2 ^ biBitCount colors are used
            internal UInt32 biClrUsed;

            // Number of important colors
            internal UInt32 biClrImportant;
        }

        public enum DibColorTableType
        {
            DIB_RGB_COLORS,     // contents of the color table are values representing literal colors
            DIB_PAL_COLORS,     // contents of the color table are 16-bit indexes into the current logical palette
        }

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowEx(
        uint dwExStyle,
        string lpClassName,
        string lpWindowName,
        uint dwStyle,
        int x,
        int y,
        int nWidth,
        int nHeight,
        IntPtr hWndParent,
        IntPtr hMenu,
        IntPtr hInstance,
        IntPtr lpParam);

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern bool DestroyWindow
          (IntPtr hWnd);

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern short RegisterClassEx
          (WNDCLASSEX lpWndClass);

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern bool UnregisterClass
          (string lpClassName, IntPtr hInstance);

        /// <summary>
        /// Signature of the window procedure handed to native code; _splashWndProc holds the
        /// instance that is registered.
        /// </summary>
        private delegate IntPtr WindowProc
          (IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr DefWindowProc
          (IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr LoadCursor
          (IntPtr hInstance,
           IntPtr lpCursorName);

        [DllImport("User32.dll")]
        static extern int GetSystemMetrics(int nIndex);

        [DllImport("Kernel32.dll")]
        static extern void Sleep(int nIndex);

        enum Bool
        {
            False = 0,
            True
        };

        private const uint WS_EX_PALETTEWINDOW = (0x00000100 | 0x00000080); 
        private const uint WS_POPUP = 0x80000000;
        private const uint WS_VISIBLE = 0x10000000;

        private const int SM_CXSCREEN = 0;
        private const int SM_CYSCREEN = 1;
        private static readonly IntPtr IDC_ARROW = new IntPtr(32512);
        private const int CS_HREDRAW = 0x0001;
        private const int CS_VREDRAW = 0x0002;

        /// <summary>
        /// Declared as a class rather than a struct so RegisterClassEx receives it by reference,
        /// and cbSize is filled from its marshalled size as that call requires.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class WNDCLASSEX
        {
            [MarshalAs(UnmanagedType.U4)]
            public int cbSize = Marshal.SizeOf(typeof(WNDCLASSEX));
            [MarshalAs(UnmanagedType.U4)]
            public int style;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public WindowProc lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
            public IntPtr hSmIcon;
        }

        const int SplashScreenResourceId = 101;
        const string SplashScreenResourceType = "PNG";

        /// <summary>
        /// Decodes the first image frame in resourceStream and returns, through hGlobal, a movable
        /// global block holding a BITMAPINFOHEADER followed directly by bottom-up 32-bit BGRA rows,
        /// with cx and cy set to the image size. The caller owns that block and must free it. On a
        /// failure the block, if allocated, is freed and the exception is rethrown. Whichever step
        /// failed, the finally block releases the WIC interfaces obtained.
        /// </summary>
        private void CreateBitmapBits(System.Runtime.InteropServices.ComTypes.IStream resourceStream, out IntPtr hGlobal, out int cx, out int cy)
        {
            hGlobal = IntPtr.Zero;
            cx = cy = 0;
            int hr = 0;
            UInt32 cFrames;
            IntPtr pIWICImagingFactory = IntPtr.Zero;
            IntPtr pIDecoder = IntPtr.Zero;
            IntPtr pIFrame = IntPtr.Zero;
            IntPtr pIConvertedSourceBitmap = IntPtr.Zero;
            IntPtr pIFlippedSourceBitmap = IntPtr.Zero;

            try
            {
                hr = Microsoft.SplashScreenSample.Wic.ComTypes.WICCodec.CreateImagingFactory(Microsoft.SplashScreenSample.Wic.ComTypes.WICCodecVersionNumber.WICVersion, out pIWICImagingFactory);
                // Each WIC call reports failure as a negative HRESULT, and that is turned into an
                // exception that leaves through the catch and finally blocks below.
                if (hr < 0)
                    throw new Exception("CreateImagingFactory failed");
                Guid guidVendorMicrosoft = Guid.Empty; // Any vendor
                hr = Microsoft.SplashScreenSample.Wic.ComTypes.WICImagingFactory.CreateDecoderFromStream(pIWICImagingFactory, resourceStream, ref guidVendorMicrosoft, Microsoft.SplashScreenSample.Wic.ComTypes.WICDecodeOptions.WICDecodeMetadataCacheOnDemand, out pIDecoder);
                if (hr < 0)
                    throw new Exception("CreateDecoderFromStream failed");
                hr = Microsoft.SplashScreenSample.Wic.ComTypes.WICBitmapDecoder.GetFrameCount(pIDecoder, out cFrames);
                if (hr < 0)
                    throw new Exception("GetFrameCount failed");
                // Only frame 0 is decoded, so a multi-frame image shows just its first frame.
                for (UInt32 uiFrame = 0; uiFrame < 1; uiFrame++) // only 1st frame
                {
                    hr = Microsoft.SplashScreenSample.Wic.ComTypes.WICBitmapDecoder.GetFrame(pIDecoder, uiFrame, out pIFrame);
                    if (hr < 0)
                        throw new Exception("GetFrame failed");
                    UInt32 cbStride = 0;
                    {
                        hr = Microsoft.SplashScreenSample.Wic.ComTypes.WICImagingFactory.CreateFormatConverter(pIWICImagingFactory, out pIConvertedSourceBitmap);
                        if (hr < 0)
                            throw new Exception("CreateFormatConverter failed");
                        // Converting to 32bpp BGRA fixes every pixel at four bytes, which the
                        // stride calculation below relies on.
                        Guid guidPixelFormatBGRA32 = Microsoft.SplashScreenSample.Wic.ComTypes.WICPixelFormatGUIDs.WICPixelFormat32bppBGRA;
                        hr = Microsoft.SplashScreenSample.Wic.ComTypes.WICFormatConverter.Initialize(pIConvertedSourceBitmap, pIFrame, ref guidPixelFormatBGRA32, Microsoft.SplashScreenSample.Wic.ComTypes.DitherType.DitherTypeNone, IntPtr.Zero, 0.0,
                            Microsoft.SplashScreenSample.Wic.ComTypes.WICPaletteType.WICPaletteTypeCustom);
                        if (hr < 0)
                            throw new Exception("Initialize failed");

                        // WIC yields rows top to bottom, but a DIB with positive biHeight stores
                        // them bottom to top, so the image is flipped vertically before copying.
                        hr = Microsoft.SplashScreenSample.Wic.ComTypes.WICImagingFactory.CreateBitmapFlipRotator(pIWICImagingFactory, out pIFlippedSourceBitmap);
                        if (hr < 0)
                            throw new Exception("CreateBitmapFlipRotator failed");
                        Microsoft.SplashScreenSample.Wic.ComTypes.WICBitmapFlipRotator.Initialize(pIFlippedSourceBitmap, pIConvertedSourceBitmap, Microsoft.SplashScreenSample.Wic.ComTypes.WICBitmapTransformOptions.WICBitmapTransformFlipVertical);

                        UInt32 width, height;
                        hr = Microsoft.SplashScreenSample.Wic.ComTypes.WICBitmapSource.GetSize(pIFlippedSourceBitmap, out width, out height);
                        if (hr < 0)
                            throw new Exception("GetSize failed");
                        // Rows are rounded up to a multiple of 4 bytes. With 4-byte pixels they
                        // already are, so a 300-pixel row gives 1200 and (1200 + 3) / 4 × 4 =
                        // 1200.
                        cbStride = width * 4;
                        int cb2WordBuffer = Marshal.SizeOf(typeof(int));
                        cbStride = (cbStride + (UInt32)cb2WordBuffer - 1) / (UInt32)cb2WordBuffer * (UInt32)cb2WordBuffer;
                        // Header plus all pixel rows: a 300 × 200 image needs 40 + 1200 × 200 =
                        // 240040 bytes.
                        int totalBitmapSize = Marshal.SizeOf(typeof(BITMAPINFOHEADER)) + ((int)cbStride) * (int)height;
                        hGlobal = GlobalAlloc(GMEM_MOVEABLE, (UInt32)totalBitmapSize);
                        if (hGlobal == IntPtr.Zero)
                            throw new Exception("GlobalAlloc failed");
                        IntPtr pbGlobal = GlobalLock(hGlobal);
                        if (pbGlobal == IntPtr.Zero)
                            throw new Exception("GlobalLock failed");
                        // Copy BITMAPINFOHEADER structure at the start of bitmap data
                        IntPtr pPixels = pbGlobal + Marshal.SizeOf(typeof(BITMAPINFOHEADER));
                        ZeroMemory(pbGlobal,
                            Marshal.SizeOf(typeof(BITMAPINFOHEADER)));
                        // Fields left out of the initializer are 0, so no resolution or colour
                        // table is declared. BI_RGB marks the pixels as uncompressed, and
                        // biSizeImage is stride times height.
                        Marshal.StructureToPtr(
                            new BITMAPINFOHEADER
                                {
                                    biSize = (UInt32)Marshal.SizeOf(typeof(BITMAPINFOHEADER)),
                                    biWidth = (int)width,
                                    biHeight = (int)height,
                                    biPlanes = 1,
                                    biBitCount = 32,
                                    biCompression = BI_RGB,
                                    biSizeImage = cbStride * height,
                                }, pbGlobal, false);
                        // The copy rectangle covers the whole image, and the same width and height
                        // are handed back through cx and cy to size the window.
                        Microsoft.SplashScreenSample.Wic.ComTypes.Int32Rect rc = new Microsoft.SplashScreenSample.Wic.ComTypes.Int32Rect();
                        rc.x = 0;
                        rc.y = 0;
                        rc.width = cx = (int)width;
                        rc.height = cy = (int)height;
                        // Pixels go right after the header, and the buffer size passed is exactly
                        // stride × height, matching the space allocated past the header.
                        hr = Microsoft.SplashScreenSample.Wic.ComTypes.WICBitmapSource.CopyPixels(pIFlippedSourceBitmap,
                            ref rc, cbStride, cbStride * height, pPixels);
                        // The block is unlocked before the result is checked, so a failed copy
                        // still leaves it unlocked for GlobalFree in the catch block.
                        GlobalUnlock(hGlobal);
                        if (hr != 0)
                            throw new Exception("CopyPixels failed");
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the global block that would have gone to the caller is freed here; WIC
                // interfaces are released in finally on both success and failure.
                if (hGlobal != IntPtr.Zero)
                    GlobalFree(hGlobal);
                throw ex;
            }
            finally
            {
                // Interfaces are released in reverse order of creation, on success and failure
                // alike.
                Microsoft.SplashScreenSample.Wic.ComTypes.Helper.ReleaseInterface(ref pIFlippedSourceBitmap);
                Microsoft.SplashScreenSample.Wic.ComTypes.Helper.ReleaseInterface(ref pIConvertedSourceBitmap);
                Microsoft.SplashScreenSample.Wic.ComTypes.Helper.ReleaseInterface(ref pIFrame);
                Microsoft.SplashScreenSample.Wic.ComTypes.Helper.ReleaseInterface(ref pIDecoder);
                Microsoft.SplashScreenSample.Wic.ComTypes.Helper.ReleaseInterface(ref pIWICImagingFactory);
            }
        }

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", CharSet = CharSet.Unicode)]
        static extern IntPtr CopyMemory(IntPtr destination, IntPtr source, UInt32 length);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr FindResource(IntPtr hModule, int lpName, int lpType);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr FindResource(IntPtr hModule, int lpName, string lpType);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr GlobalAlloc(uint uFlags, UInt32 dwBytes);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr GlobalFree(IntPtr hMem);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr GlobalLock(IntPtr hMem);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32", EntryPoint = "RtlZeroMemory", CharSet = CharSet.Unicode)]
        public static extern void ZeroMemory(IntPtr pointer, int size);

        [DllImportAttribute("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);
        [DllImportAttribute("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr LockResource(IntPtr hResData);
        [DllImportAttribute("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern UInt32 SizeofResource(IntPtr hModule, IntPtr hResInfo);

        [DllImportAttribute("ole32.dll", CharSet = CharSet.Unicode)]
        static extern int CreateStreamOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease, out System.Runtime.InteropServices.ComTypes.IStream ppstm);

        /// <summary>
        /// Copies the raw bytes of the resource with the given type and id into a new movable
        /// global block and wraps that block in a COM stream, so WIC can read the image like a
        /// file. Returns null when the block cannot be allocated.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IStream GetStreamFromResource(IntPtr hInstance, string resourceType, int resourceId)
        {
            System.Runtime.InteropServices.ComTypes.IStream pIStream = null;
            IntPtr hRsrc = FindResource(hInstance, resourceId, resourceType);
            UInt32 size = SizeofResource(hInstance, hRsrc);
            IntPtr pFileInResource = LoadResource(hInstance, hRsrc);
            // LockResource yields a pointer into the loaded module image. The bytes are copied out
            // because CreateStreamOnHGlobal needs a global memory handle of its own.
            pFileInResource = LockResource(pFileInResource);
            IntPtr hGlobal = GlobalAlloc(GMEM_MOVEABLE, size);
            if (hGlobal != IntPtr.Zero)
            {
                IntPtr pGlobal = GlobalLock(hGlobal);
                CopyMemory(pGlobal, pFileInResource, size);
                GlobalUnlock(hGlobal);
                // With fDeleteOnRelease true, releasing the stream also frees hGlobal.
                CreateStreamOnHGlobal(hGlobal, true, out pIStream);
            }
            return pIStream;
        }

        /// <summary>
        /// Returns as soon as the window is created, and the window stays up until Close is called.
        /// </summary>
        public void Open()
        {
            // The same module handle locates the embedded resource, registers the class and
            // creates the window, and Close unregisters the class with it again.
            IntPtr hInstance = Marshal.GetHINSTANCE(
                typeof(SplashScreen).Module);
            
            System.Runtime.InteropServices.ComTypes.IStream resourceStream = GetStreamFromResource(hInstance, SplashScreenResourceType, SplashScreenResourceId);
            IntPtr hDibSplash;
            int cx;
            int cy;
            CreateBitmapBits(resourceStream, out hDibSplash, out cx, out cy);
            // Released as soon as decoding finishes, since the DIB block built from it no longer
            // depends on the stream.
            Marshal.ReleaseComObject(resourceStream);
            // The brush keeps its own copy of the DIB, so the block is freed at once.
            IntPtr hbrushSplash = CreateDIBPatternBrush(hDibSplash, (int)DibColorTableType.DIB_PAL_COLORS);
            GlobalFree(hDibSplash);
            // Register a window class for the splash window
            WNDCLASSEX wcx = new WNDCLASSEX();
            // Redraws on horizontal and vertical size changes so the whole pattern-brush
            // background is repainted.
            wcx.style = CS_HREDRAW | CS_VREDRAW;
            wcx.lpfnWndProc = _splashWndProc;
            wcx.cbClsExtra = 0;
            wcx.cbWndExtra = 0;
            wcx.hInstance = hInstance;
            wcx.hCursor = LoadCursor(IntPtr.Zero, IDC_ARROW);
            // The image appears only as the class background brush. With DefWindowProc as the
            // procedure, background erasing paints it and nothing else is drawn.
            wcx.hbrBackground = hbrushSplash;
            wcx.lpszClassName = SplashScreenClassName;
            wcx.lpszMenuName = string.Empty;
            short atom = RegisterClassEx(wcx);
            // Registration reports failure with atom 0. In that case no window is created and
            // _splashScreenHwnd keeps its previous value.
            if (atom != 0)
            {
                int nScreenWidth = GetSystemMetrics(SM_CXSCREEN);
                int nScreenHeight = GetSystemMetrics(SM_CYSCREEN);
                // Centres the window on the primary screen. A 600 × 400 image on a 1920 × 1080
                // screen lands at (660, 340), and an image larger than the screen gives negative
                // coordinates.
                int nX = (nScreenWidth - cx) / 2;
                int nY = (nScreenHeight - cy) / 2;
                // WS_POPUP gives a window without frame or caption, and WS_VISIBLE shows it at
                // once, with no parent, menu or creation data.
                _splashScreenHwnd = CreateWindowEx(
                    WS_EX_PALETTEWINDOW,
                    SplashScreenClassName,
                    string.Empty,
                    WS_POPUP | WS_VISIBLE,
                    nX,
                    nY,
                    cx,
                    cy,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    hInstance,
                    IntPtr.Zero);
            }
        }

        /// <summary>
        /// Destroys the splash window, clears the handle and unregisters the window class, which
        /// also deletes its background brush, so a later Open can register it again.
        /// </summary>
        public void Close()
        {
            DestroyWindow(_splashScreenHwnd);
            _splashScreenHwnd = IntPtr.Zero;
            UnregisterClass(SplashScreenClassName, Marshal.GetHINSTANCE(typeof(SplashScreen).Module));
        }

        /// <summary>
        /// Shared by RegisterClassEx, CreateWindowEx and UnregisterClass, so all three refer to the
        /// same class.
        /// </summary>
        private const string SplashScreenClassName = "WpfSplashScreen";
        private IntPtr _splashScreenHwnd;
        /// <summary>
        /// Held in a static field so the delegate behind the native function pointer stays alive
        /// for the life of the process, since the registered class may call it at any time.
        /// </summary>
        private static readonly WindowProc _splashWndProc = DefWindowProc;
    }
}
