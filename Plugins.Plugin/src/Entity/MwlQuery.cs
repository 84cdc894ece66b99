namespace Plugins.Entity
{
    /// <summary>
    /// Filter of a worklist request: the department, the acquiring device (cart) and the modality.
    /// </summary>
    public class MwlQuery
    {
        public string Department { get; set; }
        public string AcquiringDeviceID { get; set; }
        public string Modality { get; set; }
    }
}
