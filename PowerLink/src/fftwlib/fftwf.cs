using System;
using System.Reflection;
using System.Runtime.InteropServices;

// main source: http://www.fftw.org/fftw3doc/

namespace fftwlib
{
    /// <summary>
    /// P/Invoke binding of the single-precision FFTW 3 library (the fftwf_* functions), with only
    /// the calls that ClsHarmRes makes. The library is libfftw3f-3.dll on Windows and
    /// libfftw3f.so.3 on Linux (Debian's libfftw3-single3).
    /// </summary>
    public static class fftwf
    {
        private const string LibName = "fftw3f";

        static fftwf()
        {
            // The platform's own file names carry a version, which the default probing does not
            // try, so they are looked up here first.
            NativeLibrary.SetDllImportResolver(typeof(fftwf).Assembly, Resolve);
        }

        private static IntPtr Resolve(string name, Assembly assembly, DllImportSearchPath? path)
        {
            if (name != LibName) return IntPtr.Zero;
            foreach (string file in new[] { "libfftw3f-3", "libfftw3f.so.3", "libfftw3f" })
            {
                if (NativeLibrary.TryLoad(file, assembly, path, out IntPtr handle))
                    return handle;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Allocates memory aligned for FFTW's use.
        /// </summary>
        /// <param name="length">The number of bytes.</param>
        [DllImport(LibName, EntryPoint = "fftwf_malloc", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr malloc(int length);

        /// <summary>
        /// Frees memory allocated by malloc.
        /// </summary>
        [DllImport(LibName, EntryPoint = "fftwf_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void free(IntPtr mem);

        /// <summary>
        /// Plans a one-dimensional complex transform of n points.
        /// </summary>
        /// <param name="n">The number of complex points.</param>
        /// <param name="input">Input array of n interleaved real/imaginary pairs.</param>
        /// <param name="output">Output array of n interleaved real/imaginary pairs.</param>
        /// <param name="direction">Forward or Backward.</param>
        /// <param name="flags">Planner flags.</param>
        [DllImport(LibName, EntryPoint = "fftwf_plan_dft_1d", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr dft_1d(int n, IntPtr input, IntPtr output,
            fftw_direction direction, fftw_flags flags);

        /// <summary>
        /// Runs a plan on the arrays it was made for.
        /// </summary>
        [DllImport(LibName, EntryPoint = "fftwf_execute", CallingConvention = CallingConvention.Cdecl)]
        public static extern void execute(IntPtr plan);

        /// <summary>
        /// Frees a plan.
        /// </summary>
        [DllImport(LibName, EntryPoint = "fftwf_destroy_plan", CallingConvention = CallingConvention.Cdecl)]
        public static extern void destroy_plan(IntPtr plan);
    }
}
