/*
 * Declares the enumerations for commands, sample rates in hertz, request kinds and connection
 * states; the rates and the states carry explicit numeric values.
 */
using System.Collections.Concurrent;
using static Cyrinor.ClickECGLibrary.TYPE;

namespace Cyrinor.ClickECGLibrary
{
    public enum COMMAND {  V, J, j, A, a, O, o, M, m, P, p, S, Z, z, N, n, Q , K, UNO, ZERO }
    public enum SAMPLE_RESOLUTION { HZ500 = 500, HZ1000 = 1000 };
    public enum TYPE { GET, SET, RT, RT_DATA }
    public enum CLICKBT_STATE { NONE = 0, NOT_INITIALIZED = 100, NOT_CONNECTED = 200, COMMAND = 300, REALTIME = 400 }
}
