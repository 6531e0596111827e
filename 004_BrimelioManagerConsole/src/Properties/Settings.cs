using System.Collections;
using System.Configuration;
using System.Drawing;

namespace Brimelio.Manager.Console.Properties
{
    /// <summary>
    /// The console's per-user settings (last user, list layouts, search history, dialog sizes).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastUsername { get { return (string)this[nameof(LastUsername)]; } set { this[nameof(LastUsername)] = value; } }

        [UserScopedSetting]
        public ArrayList SearchHistory { get { return (ArrayList)this[nameof(SearchHistory)]; } set { this[nameof(SearchHistory)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string JobsShown { get { return (string)this[nameof(JobsShown)]; } set { this[nameof(JobsShown)] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SelectedTcGroup { get { return (int)this[nameof(SelectedTcGroup)]; } set { this[nameof(SelectedTcGroup)] = value; } }

        [UserScopedSetting]
        public ArrayList TcOlvState { get { return (ArrayList)this[nameof(TcOlvState)]; } set { this[nameof(TcOlvState)] = value; } }

        [UserScopedSetting]
        public ArrayList RcvOlvState { get { return (ArrayList)this[nameof(RcvOlvState)]; } set { this[nameof(RcvOlvState)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TcOlvAlwaysGroupByColumn { get { return (string)this[nameof(TcOlvAlwaysGroupByColumn)]; } set { this[nameof(TcOlvAlwaysGroupByColumn)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TcGroupByColumn { get { return (string)this[nameof(TcGroupByColumn)]; } set { this[nameof(TcGroupByColumn)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string RcvGroupByColumn { get { return (string)this[nameof(RcvGroupByColumn)]; } set { this[nameof(RcvGroupByColumn)] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowReregisterPrompt { get { return (bool)this[nameof(ShowReregisterPrompt)]; } set { this[nameof(ShowReregisterPrompt)] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowTemplateInfoMessage { get { return (bool)this[nameof(ShowTemplateInfoMessage)]; } set { this[nameof(ShowTemplateInfoMessage)] = value; } }

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Size TemplatesFormSize { get { return (Size)this[nameof(TemplatesFormSize)]; } set { this[nameof(TemplatesFormSize)] = value; } }
    }
}
