/*
 * Declares the enumerations for this library: command codes, request types, a connection state
 * with values spaced by 100, and two sample rates whose values are the rates in hertz.
 */
namespace Cyrinor.ClickECGLibrary
{
    public enum COMMAND
    {
        V,
        J, j,
        A, a,
        O, o,
        M, m,
        P, p,
        S, Z, z, N, n,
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
        NONE = 0,
        NOT_INITIALIZED = 100,
        NOT_CONNECTED = 200,
        COMMAND = 300,
        REALTIME = 400
    }

    public enum SAMPLE_RESOLUTION
    {
        HZ500 = 500,
        HZ1000 = 1000
    }

}
