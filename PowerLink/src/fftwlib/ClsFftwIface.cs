/*
 * Declares enums that mirror FFTW's planner constants: transform direction, planner flags that
 * combine as bits (Measure is zero, so no bit set), and real-to-real kinds numbered 0 to 10 in
 * order.
 */
using System;
using System.Security;

// main source: http://www.fftw.org/fftw3doc/

namespace fftwlib
{
    public enum fftw_direction { 
        Forward=-1,
        Backward=1
    };
    [FlagsAttribute()] 
    public enum fftw_flags : uint { 
        Measure=0,
        DestroyInput=1,
        Unaligned=2,
        ConserveMemory=4,
        Exhaustive=8,
        PreserveInput=16,
        Patient=32,
        Estimate=64
    };
    public enum fftw_kind : uint { 
        R2HC=0,
	    HC2R,
        DHT,
	    REDFT00,
        REDFT01,
        REDFT10,
	    REDFT11,
        RODFT00,
	    RODFT01,
        RODFT10,
        RODFT11
    };
}
