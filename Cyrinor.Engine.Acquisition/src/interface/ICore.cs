using System;
using Cyrinor.HDplus.Manager.Device;
using System.ComponentModel;

namespace Cyrinor.Engine.Acquisition.@interface {

    /// <summary>
    /// ICorePlug is nested here, so code outside this class must name it as ICore.ICorePlug.
    /// </summary>
    internal class ICore {
        public ICore() {
        }

        /// <summary>
        /// Plugin to abstract the core used for acquisition.
        /// </summary>
        public interface ICorePlug {
            // returns plugin name
            string Name { get; }
            // returns plugin description
            string Description { get; }
            // returns plugin version
            string Version { get; }
            // returns Type  for IHeartMain.Fields
            Type FieldsType { get; }
        }
    }
}
