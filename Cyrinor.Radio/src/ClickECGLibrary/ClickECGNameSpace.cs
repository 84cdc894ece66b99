/*
 * Declares four enums used by the ECG library: letter-named command codes, request kinds, a state
 * set whose members carry spaced numeric values with NONE at zero, and two sample rates whose
 * values equal their hertz.
 */
namespace Cyrinor.ClickECGLibrary
{
    public enum COMMAND
    {
        V,
        J,
        j,
        A,
        a,
        O,
        o,
        M,
        m,
        P,
        p,
        S,
        Z,
        z,
        N,
        n,
        Q,
        K,
        UNO,
        ZERO
    }

    public enum TYPE
    {
        GET,
        SET,
        RT,
        RT_DATA
    }

    public enum CLICKBT_STATE
    {
        NOT_INITIALIZED = 100,
        NOT_CONNECTED = 200,
        COMMAND = 300,
        REALTIME = 400,
        NONE = 0
    }

    public enum SAMPLE_RESOLUTION
    {
        HZ500 = 500,
        HZ1000 = 1000
    }

    
}
