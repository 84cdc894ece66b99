namespace Cyrinor.ClickECGLibrary
{
    /// <summary>
    /// Member order sets the underlying values, GET = 0 to RT_DATA = 3, so reordering changes any
    /// stored or compared number.
    /// </summary>
    public enum TYPE
    {
        /// <summary>
        /// Utilizzato per i comandi di GET
        /// </summary>
        GET,
        /// <summary>
        /// Utilizzato per i comandi di SET
        /// </summary>
        SET,
        /// <summary>
        /// Utilizzato per i comandi di avvio RealTime
        /// </summary>
        RT,
        /// <summary>
        /// Utilizzato per i pacchetti di dati del RealTime
        /// </summary>
        RT_DATA
    }

    public enum COMMAND
    {
        /// <summary>
        /// Names are case-sensitive, so upper and lower case letters such as J and j are separate
        /// commands. Values follow declaration order, so inserting a member shifts every later
        /// value.
        /// </summary>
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

    /// <summary>
    /// Enumerativo  che definisce lo stato in cui si può trovare il clickECG
    /// </summary>
    public enum CLICKBT_STATE
    {
        /// <summary>
        /// Stato non inizializzato
        /// </summary>
        NOT_INITIALIZED = 100,

        /// <summary>
        /// Stato non connesso
        /// </summary>
        NOT_CONNECTED = 200,

        /// <summary>
        /// Stato in attesa di esecuzione o risposta comando seriale
        /// </summary>
        COMMAND = 300,

        /// <summary>
        /// Stato in esecuzione RT
        /// </summary>
        REALTIME = 400,

        /// <summary>
        /// Zero is the default of an unassigned field of this type, so a fresh state reads NONE
        /// rather than NOT_INITIALIZED.
        /// </summary>
        NONE = 0
    }
}
