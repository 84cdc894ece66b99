namespace Cyrinor.plugin
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Base of the plug-in views bound to their settings controls: raises PropertyChanged.
    /// </summary>
    public abstract class NotifyModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyChangedThis(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
