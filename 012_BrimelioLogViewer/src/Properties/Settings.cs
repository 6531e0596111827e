using System;
using System.ComponentModel;
using System.Reflection;

namespace Brimelio.LogViewer.Properties {
    /// <summary>
    /// Mono's data binding follows "&lt;Name&gt;Changed" events rather than PropertyChanged: these
    /// carry changed preferences to the bound previews and the log view.
    /// </summary>
    internal sealed partial class Settings {
        public event EventHandler LogViewBackgroundColorChanged, NormalColorChanged, DebugColorChanged, WarningColorChanged, ErrorColorChanged, DisplayFontChanged, FilterToolStripLocationChanged;

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnPropertyChanged(sender, e);
            var handler = (EventHandler)typeof(Settings).GetField(e.PropertyName + "Changed", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this);
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
