namespace Cyrinor.plugin
{
    using System;

    /// <summary>
    /// Thrown by a plug-in's Get or Send; the host localizes "touchplugmanager." + the inner
    /// exception's message, or + ErrorCode when there is none.
    /// </summary>
    public class PluginException : Exception
    {
        public PluginExceptionCode ErrorCode { get; set; }

        public PluginException(String message) : base(message)
        {
        }

        public PluginException(String message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
