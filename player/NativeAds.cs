// Links the stand-in of the native iOS ad library (stubs/ios, built as libvelnedor.so beside the
// start) as the iOS app links the real one into its binary: the game assembly's "__Internal"
// imports resolve to it. Also reaches the stand-in's own exports: a new run (fill, and its lines
// printed to Console.Out, which tests capture) and the once-a-frame pump.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Player
{
    public static class NativeAds
    {
        private const string LibraryName = "libvelnedor.so";

        private delegate void LogFunction([MarshalAs(UnmanagedType.LPUTF8Str)] string line);
        private delegate void StartFunction(int fill, LogFunction log);
        private delegate void PumpFunction();

        private static IntPtr sLibrary;
        private static StartFunction sStart;
        private static PumpFunction sPump;
        // Kept here, as the library holds on to it.
        private static readonly LogFunction sLog = line => Console.WriteLine(line);

        /// <summary>
        /// Loads the library and sets the resolver once per process (an assembly takes only one
        /// resolver); every call starts the library afresh (no queued answers, no TXADInit yet), as
        /// a new launch of the app would, with whether loads fill.
        /// </summary>
        public static void Register(bool fill)
        {
            if (sLibrary == IntPtr.Zero)
            {
                sLibrary = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, LibraryName));
                NativeLibrary.SetDllImportResolver(typeof(GM).Assembly, Resolve);
                sStart = Marshal.GetDelegateForFunctionPointer<StartFunction>(
                    NativeLibrary.GetExport(sLibrary, "TXADStandInStart"));
                sPump = Marshal.GetDelegateForFunctionPointer<PumpFunction>(
                    NativeLibrary.GetExport(sLibrary, "TXADStandInPump"));
            }

            sStart(fill ? 1 : 0, sLog);
        }

        /// <summary>
        /// Delivers the ad events queued since the last pump; the start calls it once a frame.
        /// </summary>
        public static void Pump()
        {
            sPump?.Invoke();
        }

        private static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
        {
            return libraryName == "__Internal" ? sLibrary : IntPtr.Zero;
        }
    }
}
