// Stand-in for the MMC 3.0 snap-in SDK (Microsoft.ManagementConsole and .Advanced): only the
// members the console (part 004) calls. The host program's part (creating the snap-in, expanding
// its root node, creating the form view's control) is done by a host such as stubs/MMC/Host.
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("MmcHost")]

namespace Microsoft.ManagementConsole
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string guid) { Guid = new Guid(guid); }
        public Guid Guid { get; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    /// <summary>Installer base of a snap-in; registration with a host is not done here.</summary>
    public class SnapInInstaller : System.Configuration.Install.Installer { }

    public abstract class SnapIn
    {
        private ScopeNode rootNode;

        public ScopeNode RootNode
        {
            get { return rootNode; }
            set { rootNode = value; if (value != null) value.SnapIn = this; }
        }

        public Advanced.Console Console { get; internal set; }
    }

    /// <summary>Progress of an asynchronous host call; the host reads the last report.</summary>
    public class AsyncStatus
    {
        public event EventHandler Changed;
        public string Text { get; private set; }
        public int Progress { get; private set; }
        public int Total { get; private set; }
        public bool IsComplete { get; private set; }
        public bool Succeeded { get; private set; }

        public void ReportProgress(int workProcessed, int totalWork, string statusText)
        {
            Progress = workProcessed; Total = totalWork; Text = statusText;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Complete(string statusText, bool succeeded)
        {
            Text = statusText; Succeeded = succeeded; IsComplete = true;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public abstract class ViewDescription
    {
        public string DisplayName { get; set; }
        public Type ViewType { get; set; }
    }

    public class FormViewDescription : ViewDescription
    {
        public Type ControlType { get; set; }
    }

    public class ViewDescriptionCollection : Collection<ViewDescription>
    {
        public int DefaultIndex { get; set; }
    }

    public class ScopeNode
    {
        public string DisplayName { get; set; }
        public int ImageIndex { get; set; }
        public ViewDescriptionCollection ViewDescriptions { get; } = new ViewDescriptionCollection();
        public SnapIn SnapIn { get; internal set; }

        protected virtual void OnExpand(AsyncStatus status) { }

        internal void Expand(AsyncStatus status) { OnExpand(status); }
    }

    public abstract class View
    {
        public ScopeNode ScopeNode { get; internal set; }
        public SnapIn SnapIn { get { return ScopeNode?.SnapIn; } }
        public ViewDescription ViewDescription { get; internal set; }

        protected virtual void OnInitialize(AsyncStatus status) { }

        internal void Initialize(AsyncStatus status) { OnInitialize(status); }
    }

    /// <summary>A view whose result pane is a Windows Forms control of the description's ControlType.</summary>
    public class FormView : View
    {
        public Control Control { get; internal set; }

        /// <summary>Creates the view of the description's ViewType and its control, as MMC does
        /// when the node is selected, and hands the view to the control.</summary>
        internal static FormView Create(ScopeNode node, FormViewDescription description)
        {
            FormView view = (FormView)Activator.CreateInstance(description.ViewType ?? typeof(FormView));
            view.ScopeNode = node;
            view.ViewDescription = description;
            view.Control = (Control)Activator.CreateInstance(description.ControlType);
            (view.Control as IFormViewControl)?.Initialize(view);
            view.Initialize(new AsyncStatus());
            return view;
        }
    }

    public interface IFormViewControl
    {
        void Initialize(FormView view);
    }

    /// <summary>Shows the wait cursor until the host's next idle moment.</summary>
    public sealed class WaitCursor
    {
        public WaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.Idle += Reset;
        }

        private static void Reset(object sender, EventArgs e)
        {
            Application.Idle -= Reset;
            Cursor.Current = Cursors.Default;
        }
    }
}

namespace Microsoft.ManagementConsole.Advanced
{
    /// <summary>The host's window services: dialogs are owned by the host's main window.</summary>
    public class Console
    {
        private readonly IWin32Window owner;

        internal Console(IWin32Window owner) { this.owner = owner; }

        public DialogResult ShowDialog(Form form) { return form.ShowDialog(owner); }

        public void Show(Form form) { form.Show(owner); }
    }
}
