namespace Brimelio.Manager.Common
{
    using System;
    using System.Collections.Generic;
    using Brimelio.Manager.Toolkit;
    using System.Linq;

    /// <summary>
    /// A scheduled task object; when scheduled, it will cause a <see cref="ScheduledTask"/>
    /// to run at a given <see cref="StartDateTime"/>.
    /// </summary>
    [Serializable]
    public class ScheduledTask : IEquatable<ScheduledTask>, ICloneable
    {
        #region Fields
        /// <summary>
        /// Value name for finding the firmware file to use.
        /// </summary>
        private const string FIRMWARE_VALUENAME = "FirmwareFile";
        /// <summary>
        /// Value name for performing a factory reset.
        /// </summary>
        private const string DO_FACTORY_VALUENAME = "DoFactory";
        /// <summary>
        /// Value name for using peer-to-peer (LAN) update.
        /// </summary>
        private const string FW_UPDATE_USE_PEER_VALUENAME = "FwUpdateUsePeer";
        /// <summary>
        /// Value name for finding the host id on the FASTDATA network.
        /// </summary>
        private const string FW_UPDATE_HOST_ID_VALUENAME = "FwUpdateHostId";
        /// <summary>
        /// Value name for finding the WIM image name for Windows deployment.
        /// </summary>
        private const string IMAGE_VALUENAME = "ImageName";
        /// <summary>
        /// Value name for finding the package name for Windows updates.
        /// </summary>
        private const string UPDATE_VALUENAME = "UpdateName";
        /// <summary>
        /// Value name for finding the email user name to be used.
        /// </summary>
        private const string USERNAME_VALUENAME = "Username";
        /// <summary>
        /// Value name for finding the email password to be used.
        /// </summary>
        private const string PASSWORD_VALUENAME = "Password";
        /// <summary>
        /// Value name for finding out if deferring tasks is allowed.
        /// </summary>
        private const string CAN_DEFER_VALUENAME = "CanDefer";
        /// <summary>
        /// Value name for finding out how long deferrals are allowed.
        /// </summary>
        private const string ACCEPT_TIMEOUT_VALUENAME = "AcceptTimeout";
        /// <summary>
        /// Value name for finding out for how long to wait during an idle period.
        /// </summary>
        private const string IDLE_PERIOD_VALUENAME = "IdlePeriod";
        /// <summary>
        /// Value name for finding out should a task execute on reboot.
        /// </summary>
        private const string ON_REBOT_VALUENAME = "OnReboot";
        /// <summary>
        /// Value name for finding out the maximum allowed deferral time.
        /// </summary>
        private const string MAX_DEFERRAL_TIME_VALUENAME = "MaxDeferralTime";
        /// <summary>
        /// Value name for message window style.
        /// </summary>
        private const string MESSAGE_TYPE = "MessageType";
        /// <summary>
        /// Value name for message window title.
        /// </summary>
        private const string MESSAGE_TITLE = "MessageTitle";
        /// <summary>
        /// Value name for finding the message to be displayed to user post execution.
        /// </summary>
        private readonly string MESSAGE_CONTENT = "MessageContent";

        #endregion Fields

        #region Static fields
        /// <summary>
        /// Collection of date properties.
        /// </summary>
        private static List<string> DateProperties = new List<string> { "Day", "Month", "Year" };
        /// <summary>
        /// Use this to specify no days of week for a <see cref="ScheduledTask"/>.
        /// </summary>
        public static List<DayOfWeek> NoDays = new List<DayOfWeek>();
        /// <summary>
        /// Use this to reset the value of <see cref="DaysOfWeek"/> to every weekday
        /// with 0 as Sunday through 6 as Saturday.
        /// </summary>
        public static List<DayOfWeek> EveryDay = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().OrderBy(d => (int)d).ToList();
        #endregion

        #region Fields
        /// <summary>
        /// Name of the scheduled task.
        /// </summary>
        private string name = string.Empty;
        /// <summary>
        /// Scheduled task frequency.
        /// </summary>
        private TaskFrequency frequency;
        /// <summary>
        /// The client Id affected.
        /// </summary>
        private string clientId = string.Empty;
        /// <summary>
        /// The target name affected
        /// </summary>
        private string targetName = string.Empty;
        /// <summary>
        /// Days of the week to execute the task. 0 translates to Sunday.
        /// </summary>
        private List<DayOfWeek> daysOfWeek = new List<DayOfWeek>();
        /// <summary>
        /// At every this interval in minutes.
        /// </summary>
        private int interval = 1;
        /// <summary>
        /// The task to execute.
        /// </summary>
        private TaskAction action;
        /// <summary>
        /// The task options collection.
        /// </summary>
        private TaskOptions options = new TaskOptions();
        /// <summary>
        /// Status of a finished task.
        /// </summary>
        private TzTaskStatus status;
        /// <summary>
        /// Result message of a finished task.
        /// </summary>
        private string message = string.Empty;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Database Id for this task.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// The root UUID associated with this task.
        /// </summary>
        public Guid? RootUuid { get; set; }
        /// <summary>
        /// The principal sid of the user associated with this task.
        /// </summary>
        public string UserSidString { get; set; }
        /// <summary>
        /// The user name that created the task.
        /// </summary>
        public string CreatedByUser { get; set; }
        /// <summary>
        /// Name of this scheduled task.
        /// </summary>
        public string Name
        {
            // Returns whatever the setter stored, which is never the raw input when IsEmpty
            // accepts it.
            get => name;
            // Anything IsEmpty reports as empty is stored as string.Empty, so an unset name reads
            // back as an empty string.
            set => name = !value.IsEmpty() ? value : string.Empty;
        }
        /// <summary>
        /// Frequency of this scheduled task.
        /// </summary>
        public TaskFrequency Frequency
        {
            get => frequency;
            set => frequency = value;
        }
        /// <summary>
        /// Is this scheduled task for a group?
        /// </summary>
        public bool IsGroup { get; set; }
        /// <summary>
        /// The target for this scheduled task when it's a group (<see cref="IsGroup"/> is set to true.
        /// </summary>
        public int GroupId { get; set; }
        /// <summary>
        /// The client or model Id for this scheduled task.
        /// </summary>
        public string ClientId
        {
            get => clientId;
            // Same rule as Name: an empty client id is stored as string.Empty.
            set => clientId = !value.IsEmpty() ? value : string.Empty;
        }
        /// <summary>
        /// The target name for this scheduled task.
        /// </summary>
        public string TargetName
        {
            get => targetName;
            // Same rule as Name: an empty target name is stored as string.Empty.
            set => targetName = !value.IsEmpty() ? value : string.Empty;
        }
        /// <summary>
        /// The hour (0-23) of day for this task to run.
        /// </summary>
        public int Hour { get; set; }
        /// <summary>
        /// The string value of <see cref="Hour"/>, for binding.
        /// </summary>
        public string HourString
        {
            get => Hour.ToString();
            set
            {
                // Text that does not parse as an integer sets Hour to 0, so an empty binding field
                // means midnight. Parsed numbers are stored as given.
                if (int.TryParse(value, out int i))
                {
                    Hour = i;
                }
                else
                {
                    Hour = 0;
                }
            }
        }
        /// <summary>
        /// The minute of day for this task to run.
        /// </summary>
        public int Minute { get; set; }
        /// <summary>
        /// The string value of <see cref="Minute"/>, for binding.
        /// </summary>
        public string MinuteString
        {
            get => Minute.ToString();
            set
            {
                // Unparseable text sets Minute to 0, as for Hour.
                if (int.TryParse(value, out int i))
                {
                    Minute = i;
                }
                else
                {
                    Minute = 0;
                }
            }
        }
        /// <summary>
        /// The time of day for this task to run. Uses Hour and Miunte to build a <see cref="TimeSpan"/>.
        /// If Hour or Minute < 0, the <see cref="TimeSpan"/> will always be zero.
        /// </summary>
        public TimeSpan StartTime
        {
            // Either part negative gives TimeSpan.Zero rather than a shifted time. Hour 7 with
            // Minute -1 gives 00:00, not the 06:59 the TimeSpan constructor would build.
            get => Hour >= 0 && Minute >= 0 ? new TimeSpan(Hour, Minute, 0) : TimeSpan.Zero;
            set
            {
                // Only the Hours and Minutes components are kept. Days and seconds are dropped, so
                // 1.02:30:45 sets Hour 2 and Minute 30.
                Hour = value.Hours;
                Minute = value.Minutes;
            }
        }
        /// <summary>
        /// The day of month for this task to run, 1-31.
        /// </summary>
        public int Day { get; set; }
        /// <summary>
        /// The string value of <see cref="Day"/>, for binding.
        /// </summary>
        public string DayString
        {
            // Zero or negative shows as "*". Setting "*" back fails the parse and stores 0, so the
            // value round-trips.
            get => Day <= 0 ? "*" : Day.ToString();
            set
            {
                if (int.TryParse(value, out int i))
                {
                    Day = i;
                }
                else
                {
                    Day = 0;
                }
            }
        }
        /// <summary>
        /// The month of year for this task to run, 1-12.
        /// </summary>
        public int Month { get; set; }
        /// <summary>
        /// The string value of <see cref="Month"/>, for binding.
        /// </summary>
        public string MonthString
        {
            // Same "*" round-trip as DayString: 0 or less shows "*", and "*" stores 0.
            get => Month <= 0 ? "*" : Month.ToString();
            set
            {
                if (int.TryParse(value, out int i))
                {
                    Month = i;
                }
                else
                {
                    Month = 0;
                }
            }
        }
        /// <summary>
        /// The year for this task to run.
        /// </summary>
        public int Year { get; set; }
        /// <summary>
        /// The string value of <see cref="Year"/>, for binding.
        /// </summary>
        public string YearString
        {
            // Same "*" round-trip as DayString: 0 or less shows "*", and "*" stores 0.
            get => Year <= 0 ? "*" : Year.ToString();
            set
            {
                if (int.TryParse(value, out int i))
                {
                    Year = i;
                }
                else
                {
                    Year = 0;
                }
            }
        }
        /// <summary>
        /// Date and time used to start this task. If the <see cref="Frequency"/>
        /// is set to daily or weekly, this is only for starting point.
        /// </summary>
        public DateTime? StartDateTime
        {
            get
            {
                try
                {
                    // A date exists only when all three parts are positive. Any zero part means
                    // there is no start date.
                    if (Year > 0 && Month > 0 && Day > 0)
                    {
                        // Combinations the calendar rejects, such as Day 31 with Month 4, make the
                        // constructor throw, and the catch turns that into null. Seconds are
                        // always 0.
                        return new DateTime(Year, Month, Day, Hour, Minute, 0);
                    }
                }
                catch { }
                return null;
            }
            set
            {
                // Seconds and smaller units are discarded, so a start set to 10:15:42 reads back
                // as 10:15:00.
                if (value.HasValue)
                {
                    Year = value.Value.Year;
                    Month = value.Value.Month;
                    Day = value.Value.Day;
                    Hour = value.Value.Hour;
                    Minute = value.Value.Minute;
                }
                else
                {
                    // Clearing sets all five parts to 0, which makes the getter return null again.
                    Hour = Minute = Day = Month = Year = 0;
                }
            }
        }
        /// <summary>
        /// The day(s) of week when this task should run.
        /// If the <see cref="DayOfWeek"/> of the current <see cref="DateTime.Now"/> is not in the collection, the task will not run.
        /// </summary>
        public List<DayOfWeek> DaysOfWeek
        {
            get => daysOfWeek;
            set => daysOfWeek = value;
        }
        /// <summary>
        /// Get/set the comma delimited list of <see cref="DayOfWeek"/> values, that can be used for transport.
        /// Get: You get the actual integer values of the day(s) when the task will run.
        /// Set: You must pass in comma delimited integer values; for example "0,2,4,6" would be Sunday, Tuesday, Thursday, Saturday.
        /// </summary>
        public string DaysOfWeekIntString
        {
            // Days are sorted by numeric value before joining, so Saturday and Monday give "1,6".
            // An empty or null list gives string.Empty.
            get => daysOfWeek != null && daysOfWeek.Count > 0 ? daysOfWeek.OrderBy(d => (int)d).Select(d => ((int)d).ToString()).Aggregate((r, n) => r + "," + n) : string.Empty;
            set
            {
                if (value.IsEmpty())
                {
                    // Empty input selects a new empty list, not the shared NoDays list.
                    daysOfWeek = new List<DayOfWeek>();
                    return;
                }
                // Empty entries from doubled commas are skipped, so "0,2,,4" gives Sunday,
                // Tuesday, Thursday. Duplicates are kept, and a non-numeric entry makes int.Parse
                // throw.
                daysOfWeek = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => (DayOfWeek)int.Parse(s)).OrderBy(d => (int)d).ToList();
            }
        }
        /// <summary>
        /// Get/set the comma delimited list of <see cref="DayOfWeek"/> values, that can be used for transport and view.
        /// Get: You get the <see cref="DayOfWeek"/> values when the task will run.
        /// Set: You must pass in comma delimited string values; for example "Sunday,Tuesday,Thursday,Saturday".
        /// </summary>
        public string DaysOfWeekCsvString
        {
            // Same ordering as the integer form, but with enum names, for example
            // "Monday,Saturday".
            get => daysOfWeek != null && daysOfWeek.Count > 0 ? daysOfWeek.OrderBy(d => (int)d).Select(d => d.ToString()).Aggregate((r, n) => r + "," + n) : string.Empty;
            set
            {
                if (value.IsEmpty())
                {
                    daysOfWeek = new List<DayOfWeek>();
                    return;
                }
                // Entries are parsed by name and then sorted by numeric value, so "Friday,Monday"
                // is stored as Monday, Friday.
                daysOfWeek = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => EnumHelper.Parse<DayOfWeek>(s, false)).OrderBy(d => (int)d).ToList();
            }
        }
        /// <summary>
        /// At this interval in minutes. Only applies if task frequency is <see cref="TaskFrequency.OnInterval"/>.
        /// </summary>
        public int Interval
        {
            get => interval;
            set => interval = value;
        }
        /// <summary>
        /// Operation type for the client to perform.
        /// </summary>
        public TaskAction Action
        {
            get => action;
            set => action = value;
        }
        /// <summary>
        /// Given name of the firmware file to use for updates.
        /// Typically used with <see cref="TaskAction.UpdateFirmware"/>.
        /// </summary>
        public string Firmware
        {
            get
            {
                var value = string.Empty;
                // A missing key reads as string.Empty.
                if (options.TryGetValue(FIRMWARE_VALUENAME, out value))
                {
                    return value;
                }
                return string.Empty;

            }
            set
            {
                // An empty value removes the key rather than storing an empty entry. The
                // string-valued options below follow the same rule.
                if (value.IsEmpty())
                {
                    if (options.ContainsKey(FIRMWARE_VALUENAME))
                    {
                        _ = options.Remove(FIRMWARE_VALUENAME);
                    }
                }
                else
                {
                    options[FIRMWARE_VALUENAME] = value;
                }
            }
        }
        /// <summary>
        /// DoFactory reset flag, using an Option Manager. 
        /// Typically used with <see cref="TaskAction.UpdateFirmware"/> or <see cref="TaskAction.RunSilent"/>.
        /// </summary>
        public bool DoFactory
        {
            get
            {
                bool val = false;
                string value = string.Empty;
                // A missing key, or text bool.TryParse rejects, both read as false.
                if (options.TryGetValue(DO_FACTORY_VALUENAME, out value) && bool.TryParse(value, out val))
                {
                    return val;
                }
                return false;
            }
            set
            {
                // False removes the key, so this setter stores only true, written as "True" by
                // bool.ToString. bool.TryParse reads that back regardless of case.
                if (!value)
                {
                    if (options.ContainsKey(DO_FACTORY_VALUENAME))
                    {
                        _ = options.Remove(DO_FACTORY_VALUENAME);
                    }
                }
                else
                {
                    options[DO_FACTORY_VALUENAME] = value.ToString();
                }
            }
        }
        /// <summary>
        /// <c>true</c> to use peer-to-peer; <c>false</c> otherwise.
        /// Typically asks a peer to get the image from the device FASTDATA locale and LAN each to other.
        /// </summary>
        public bool FwUpdateUsePeer
        {
            get
            {
                bool val = false;
                string value = string.Empty;
                // A missing key or unparseable text reads as false.
                if (options.TryGetValue(FW_UPDATE_USE_PEER_VALUENAME, out value) && bool.TryParse(value, out val))
                {
                    return val;
                }
                return false;
            }
            set
            {
                // False removes the key, and only "True" is stored.
                if (!value)
                {
                    if (options.ContainsKey(FW_UPDATE_USE_PEER_VALUENAME))
                    {
                        _ = options.Remove(FW_UPDATE_USE_PEER_VALUENAME);
                    }
                }
                else
                {
                    options[FW_UPDATE_USE_PEER_VALUENAME] = value.ToString();
                }
            }
        }
        /// <summary>
        /// Host Id to be used for loading FASTDATA, if available; otherwise <see cref="string.Empty"/>.
        /// Used in conjunction with <see cref="FwUpdateUsePeer"/>.
        /// </summary>
        public string FwUpdateHostId
        {
            get
            {
                var value = string.Empty;
                if (options.TryGetValue(FW_UPDATE_HOST_ID_VALUENAME, out value))
                {
                    return value;
                }
                return string.Empty;

            }
            set
            {
                if (value.IsEmpty())
                {
                    if (options.ContainsKey(FW_UPDATE_HOST_ID_VALUENAME))
                    {
                        _ = options.Remove(FW_UPDATE_HOST_ID_VALUENAME);
                    }
                }
                else
                {
                    options[FW_UPDATE_HOST_ID_VALUENAME] = value;
                }
            }
        }
        /// <summary>
        /// Given name of the WIM image archive to use.
        /// Typically used with <see cref="TaskAction.Deploy"/>.
        /// </summary>
        public string ImageName
        {
            get
            {
                var value = string.Empty;
                if (options.TryGetValue(IMAGE_VALUENAME, out value))
                {
                    return value;
                }
                return string.Empty;

            }
            set
            {
                if (value.IsEmpty())
                {
                    if (options.ContainsKey(IMAGE_VALUENAME))
                    {
                        _ = options.Remove(IMAGE_VALUENAME);
                    }
                }
                else
                {
                    options[IMAGE_VALUENAME] = value;
                }
            }
        }
        /// <summary>
        /// Given name of the Windows Update package to use.
        /// Typically used with <see cref="TaskAction.CheckAndApplyUpdates"/> and other <see cref="TaskAction"/> types.
        /// </summary>
        public string UpdateName
        {
            get
            {
                var value = string.Empty;
                if (options.TryGetValue(UPDATE_VALUENAME, out value))
                {
                    return value;
                }
                return string.Empty;

            }
            set
            {
                if (value.IsEmpty())
                {
                    if (options.ContainsKey(UPDATE_VALUENAME))
                    {
                        _ = options.Remove(UPDATE_VALUENAME);
                    }
                }
                else
                {
                    options[UPDATE_VALUENAME] = value;
                }
            }
        }
        /// <summary>
        /// Username value for when <see cref="TaskAction"/> is <see cref="TaskAction.Notify"/>.
        /// </summary>
        public string Username
        {
            get
            {
                var value = string.Empty;
                if (options.TryGetValue(USERNAME_VALUENAME, out value))
                {
                    return value;
                }
                return string.Empty;

            }
            set
            {
                if (value.IsEmpty())
                {
                    if (options.ContainsKey(USERNAME_VALUENAME))
                    {
                        _ = options.Remove(USERNAME_VALUENAME);
                    }
                }
                else
                {
                    options[USERNAME_VALUENAME] = value;
                }
            }
        }
        /// <summary>
        /// Password value for when <see cref="TaskAction"/> is <see cref="TaskAction.Notify"/>.
        /// </summary>
        public string Password
        {
            get
            {
                var b64 = string.Empty;
                if (options.TryGetValue(PASSWORD_VALUENAME, out b64))
                {
                    // The option holds the ObderenStringBlur.Encode form, not the password as typed,
                    // so reads always go through Decode.
                    return ObderenStringBlur.Decode(b64);
                }
                return string.Empty;

            }
            set
            {
                if (value.IsEmpty())
                {
                    if (options.ContainsKey(PASSWORD_VALUENAME))
                    {
                        _ = options.Remove(PASSWORD_VALUENAME);
                    }
                }
                else
                {
                    // Stored encoded. Code reading the option directly from Options sees the
                    // encoded text.
                    options[PASSWORD_VALUENAME] = ObderenStringBlur.Encode(value);
                }
            }
        }
        /// <summary>
        /// Flag that indicates if user can defer execution.
        /// Applicable whenever <see cref="ScheduledTask"/> is used with options.
        /// </summary>
        public bool CanDefer
        {
            get
            {
                bool val = false;
                var value = string.Empty;
                // A missing key or unparseable text reads as false.
                if (options.TryGetValue(CAN_DEFER_VALUENAME, out value) && bool.TryParse(value, out val))
                {
                    return val;
                }
                return false;
            }
            set
            {
                // False removes the key, and only "True" is stored.
                if (!value)
                {
                    if (options.ContainsKey(CAN_DEFER_VALUENAME))
                    {
                        _ = options.Remove(CAN_DEFER_VALUENAME);
                    }
                }
                else
                {
                    options[CAN_DEFER_VALUENAME] = value.ToString();
                }
            }
        }
        /// <summary>
        /// Timeout before user deferral starts.
        /// Applicable whenever <see cref="ScheduledTask"/> is used with options.
        /// </summary>
        public int AcceptTimeout
        {
            get
            {
                int val = 0;
                var value = string.Empty;
                // A missing key or non-integer text reads as 0.
                if (options.TryGetValue(ACCEPT_TIMEOUT_VALUENAME, out value) && int.TryParse(value, out val))
                {
                    return val;
                }
                return 0;
            }
            set
            {
                // Zero or negative removes the key, so 0 and "not set" are the same value. The
                // other integer options below behave alike.
                if (value <= 0)
                {
                    if (options.ContainsKey(ACCEPT_TIMEOUT_VALUENAME))
                    {
                        _ = options.Remove(ACCEPT_TIMEOUT_VALUENAME);
                    }
                }
                else
                {
                    options[ACCEPT_TIMEOUT_VALUENAME] = value.ToString();
                }
            }
        }
        /// <summary>
        /// Duration of idle period before execution is reasserted.
        /// Applicable whenever <see cref="ScheduledTask"/> is used with options.
        /// </summary>
        public int IdlePeriod
        {
            get
            {
                int val = 0;
                var value = string.Empty;
                if (options.TryGetValue(IDLE_PERIOD_VALUENAME, out value) && int.TryParse(value, out val))
                {
                    return val;
                }
                return 0;
            }
            set
            {
                if (value <= 0)
                {
                    if (options.ContainsKey(IDLE_PERIOD_VALUENAME))
                    {
                        _ = options.Remove(IDLE_PERIOD_VALUENAME);
                    }
                }
                else
                {
                    options[IDLE_PERIOD_VALUENAME] = value.ToString();
                }
            }
        }
        /// <summary>
        /// Flag that indicates if execution sholud happen only on reboot.
        /// Applicable whenever <see cref="ScheduledTask"/> is used with options.
        /// </summary>
        public bool OnReboot
        {
            get
            {
                bool val = false;
                var value = string.Empty;
                // A missing key or unparseable text reads as false.
                if (options.TryGetValue(ON_REBOT_VALUENAME, out value) && bool.TryParse(value, out val))
                {
                    return val;
                }
                return false;
            }
            set
            {
                // False removes the key, and only "True" is stored.
                if (!value)
                {
                    if (options.ContainsKey(ON_REBOT_VALUENAME))
                    {
                        _ = options.Remove(ON_REBOT_VALUENAME);
                    }
                }
                else
                {
                    options[ON_REBOT_VALUENAME] = value.ToString();
                }
            }
        }
        /// <summary>
        /// Maximum allowed deferral time.
        /// Applicable whenever <see cref="ScheduledTask"/> is used with options.
        /// </summary>
        public int MaxDeferralTime
        {
            get
            {
                int val = 0;
                var value = string.Empty;
                if (options.TryGetValue(MAX_DEFERRAL_TIME_VALUENAME, out value) && int.TryParse(value, out val))
                {
                    return val;
                }
                return 0;
            }
            set
            {
                if (value <= 0)
                {
                    if (options.ContainsKey(MAX_DEFERRAL_TIME_VALUENAME))
                    {
                        _ = options.Remove(MAX_DEFERRAL_TIME_VALUENAME);
                    }
                }
                else
                {
                    options[MAX_DEFERRAL_TIME_VALUENAME] = value.ToString();
                }
            }
        }
        /// <summary>
        /// The date/time that this task was last executed.
        /// </summary>
        public DateTime? LastExec { get; set; }
        /// <summary>
        /// Returns the <see cref="LastExec"/> <see cref="DateTime"/> downsampled to the minute.
        /// </summary>
        public DateTime? LastExecMinute
        {
            get
            {
                if (LastExec.HasValue)
                {
                    // Seconds and fractions are dropped: a run at 10:15:42.5 gives 10:15:00. This
                    // is the base used for interval arithmetic.
                    return LastExec.Value.Date.Add(new TimeSpan(LastExec.Value.Hour, LastExec.Value.Minute, 0));
                }
                return null;
            }
        }
        /// <summary>
        /// The result status of a finished task.
        /// </summary>
        public TzTaskStatus Status
        {
            get => status;
            set => status = value;
        }
        /// <summary>
        /// The result message ofa finished task.
        /// </summary>
        public string Message
        {
            get => message;
            // Same rule as Name: an empty message is stored as string.Empty.
            set => message = !value.IsEmpty() ? value : string.Empty;
        }
        /// <summary>
        /// Vendor specific message window style.
        /// </summary>
        public string MessageType
        {
            get
            {
                var value = string.Empty;
                if (options.TryGetValue(MESSAGE_TYPE, out value))
                {
                    return value;
                }
                return string.Empty;
            }
            set
            {
                if (value.IsEmpty())
                {
                    if (options.ContainsKey(MESSAGE_TYPE))
                    {
                        _ = options.Remove(MESSAGE_TYPE);
                    }
                }
                else
                {
                    options[MESSAGE_TYPE] = value;
                }
            }
        }
        /// <summary>
        /// Vendor specific message window title.
        /// </summary>
        public string MessageTitle
        {
            get
            {
                var value = string.Empty;
                if (options.TryGetValue(MESSAGE_TITLE, out value))
                {
                    return value;
                }
                return string.Empty;
            }
            set
            {
                if (value.IsEmpty())
                {
                    if (options.ContainsKey(MESSAGE_TITLE))
                    {
                        _ = options.Remove(MESSAGE_TITLE);
                    }
                }
                else
                {
                    options[MESSAGE_TITLE] = value;
                }
            }
        }
        /// <summary>
        /// The message for the user after receiving the task.
        /// Applicable whenever <see cref="ScheduledTask"/> is used with options.
        /// </summary>
        public string MessageContent
        {
            get
            {
                var value = string.Empty;
                if (options.TryGetValue(MESSAGE_CONTENT, out value))
                {
                    // The option holds Base64 of the UTF-8 bytes, so line breaks and non-ASCII
                    // text survive as a plain string value. A stored value that is not valid
                    // Base64 makes Convert.FromBase64String throw FormatException.
                    return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value));
                }
                return string.Empty;
            }
            set
            {
                if (value.IsEmpty())
                {
                    if (options.ContainsKey(MESSAGE_CONTENT))
                    {
                        _ = options.Remove(MESSAGE_CONTENT);
                    }
                }
                else
                {
                    // UTF-8 first, then Base64. For example, "Hi" is stored as "SGk=".
                    options[MESSAGE_CONTENT] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value));
                }
            }
        }
        /// <summary>
        /// Other settings.
        /// </summary>
        public TaskOptions Options
        {
            get => options;
            set => options = value;
        }
        /// <summary>
        /// <c>true</c> to indicate this scheduled task is already processed; <c>false</c> otherwise.
        /// Processed cab mean error or success.
        /// </summary>
        public bool Processed { get; set; }
        /// <summary>
        /// Get next execution time.
        /// </summary>
        public DateTime? NextExec
        {
            // Computed from the current clock on every read, so two reads can differ.
            get => GetNextExec();
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of an empty object.
        /// </summary>
        public ScheduledTask()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduledTask"/> class at some date/time.
        /// </summary>
        /// <param name="dateTime">Date/time to use for scheduling the task.</param>
        public ScheduledTask(DateTime? dateTime)
        {
            if (dateTime.HasValue)
            {
                // Setting through StartDateTime drops the seconds of the given time.
                StartDateTime = dateTime;
                // The single weekday is the start date's own, so a Weekly task built this way
                // passes the weekday check in GetNextExec on its start date.
                daysOfWeek = new List<DayOfWeek> { dateTime.Value.DayOfWeek };
            }
        }
        #endregion Constructors

        /// <summary>
        /// Get next execution date/time for this <see cref="ScheduledTask"/>.
        /// </summary>
        /// <returns>Next execution date/time if there is one scheduled; otherwise <c>null</c>.</returns>
        public DateTime? GetNextExec()
        {
            DateTime? nextExec = null;
            // A start not earlier than DateTime.Now.ZeroSeconds() wins over the frequency rules
            // for every frequency. A Weekly task only takes it when its weekday is in the list.
            if (StartDateTime != null && StartDateTime >= DateTime.Now.ZeroSeconds() && (Frequency != TaskFrequency.Weekly || daysOfWeek.Contains(StartDateTime.Value.DayOfWeek)))
            {
                return StartDateTime;
            }
            // From here the start date is past or absent. Once, and any frequency not listed,
            // falls to the default branch and returns null.
            switch (Frequency)
            {
                case TaskFrequency.OnInterval:
                    // With no previous run, the task is due now.
                    if (LastExecMinute.HasValue)
                    {
                        // For example, a last run minute of 10:00 with an interval of 15 gives
                        // 10:15.
                        nextExec = LastExecMinute.Value.AddMinutes(interval);
                        // A next time already in the past is replaced by the current time, so an
                        // overdue task reports now rather than a missed slot. With a last run at
                        // 10:00, interval 15 and the clock at 10:40, the result is now.
                        if (nextExec < DateTime.Now.ZeroSeconds())
                        {
                            nextExec = DateTime.Now.ZeroSeconds();
                        }
                    }
                    else
                    {
                        nextExec = DateTime.Now.ZeroSeconds();
                    }
                    break;
                case TaskFrequency.Daily:
                    // Today at StartTime, or tomorrow if that time has passed. StartTime 08:30
                    // checked at 09:00 gives tomorrow 08:30.
                    nextExec = DateTime.Today.Add(StartTime);
                    if (nextExec < DateTime.Now.ZeroSeconds())
                    {
                        nextExec = nextExec.Value.AddDays(1);
                    }
                    break;
                case TaskFrequency.Weekly:
                    // An empty list returns null, and the check also keeps the weekday loop below
                    // from running forever.
                    if (daysOfWeek.Count > 0)
                    {
                        nextExec = DateTime.Today.Add(StartTime);
                        // First steps past the current time, then forward to a listed weekday,
                        // which takes at most six more days.
                        while (nextExec < DateTime.Now.ZeroSeconds())
                        {
                            nextExec = nextExec.Value.AddDays(1);
                        }
                        // Example: Monday only, on Wednesday at 10:00 with StartTime 09:00. The
                        // first loop reaches Thursday 09:00, and this loop walks on to Monday
                        // 09:00.
                        while (!daysOfWeek.Contains(nextExec.Value.DayOfWeek))
                        {
                            nextExec = nextExec.Value.AddDays(1);
                        }
                    }
                    break;
                default:
                    break;
            }
            return nextExec;
        }
        /// <summary>
        /// Returns a flag indicating if a <see cref="ScheduledTask"/> should be run at a given date/time.
        /// </summary>
        /// <param name="dateTime">Date/time to check; uses <see cref="DateTime.Now"/> if <c>null</c>.</param>
        /// <returns><c>true</c> if the <see cref="ScheduledTask"/> should run; otherwise, <c>false</c>.</returns>
        public bool ShouldRun(DateTime? dateTime = null)
        {
            // A given dateTime lets a caller test a chosen moment instead of the clock. The
            // duplicate-run guard below uses this value with its seconds intact.
            var ts = dateTime.HasValue ? dateTime.Value : DateTime.Now;
            var checkTs = ts.ZeroSeconds();
            // Nothing runs before the start. A task without a complete start date never runs here,
            // whatever its frequency.
            if (StartDateTime.HasValue && checkTs >= StartDateTime.Value)
            {
                // Blocks a second run within one minute of the exact last run time, not its minute
                // boundary. After a run at 10:15:20, a check at 10:16:10 is false, since it is
                // before 10:16:20.
                if (LastExec.HasValue && ts < LastExec.Value.AddMinutes(1))
                {
                    return false;
                }
                switch (Frequency)
                {
                    case TaskFrequency.Once:
                        // Once is due only when checkTs equals the start exactly. A check that
                        // skips that minute never runs it.
                        return checkTs == StartDateTime.Value;
                    case TaskFrequency.OnInterval:
                        if (LastExec.HasValue)
                        {
                            // Measured from the last run's minute, so interval 15 after a run at
                            // 10:00:40 makes 10:15 due.
                            return checkTs >= LastExecMinute.Value.AddMinutes(interval);
                        }
                        // Past the start with no previous run, the task is due on the first check.
                        return true;
                    case TaskFrequency.Daily:
                        // At most one run per calendar day of ts. Once StartTime on that day is
                        // reached, every check that day returns true until LastExec records the
                        // run.
                        if (!LastExec.HasValue || LastExec.Value.Date != ts.Date)
                        {
                            return checkTs >= ts.Date.Add(StartTime);
                        }
                        // Already run on this date, so the result falls through to false.
                        break;
                    case TaskFrequency.Weekly:
                        // Days outside the list never run, and an empty list never runs.
                        if (daysOfWeek.Count > 0 && daysOfWeek.Contains(ts.DayOfWeek))
                        {
                            if (!LastExec.HasValue || LastExec.Value.Date != ts.Date)
                            {
                                return checkTs >= ts.Date.Add(StartTime);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return false;
        }
        #region Operators

        /// <summary>
        /// Object equality.
        /// </summary>
        /// <param name="obj">Object instance to check for equality.</param>
        /// <returns>Is object equal to this instance.</returns>
        public override bool Equals(object obj)
        {
            // The type test comes first, so a different type returns false instead of reaching
            // Equals with null.
            return obj is ScheduledTask && Equals(obj as ScheduledTask);
        }
        /// <summary>
        /// Determines whether the specified <see cref="ScheduledTask"/> is equal to the current one.
        /// </summary>
        /// <param name="other">The other <see cref="ScheduledTask"/> to compare.</param>
        /// <returns><c>true</c> if the specified <see cref="ScheduledTask"/> is equal to the current one; otherwise, <c>false</c>.</returns>
        public bool Equals(ScheduledTask other)
        {
            // Null is never equal.
            if (other == null)
            { return false; }
            // Text fields compare ignoring case. Days and options compare entry by entry in
            // enumeration order, so equal content in a different order is unequal.
            if (Id.Equals(other.Id) &&
                Name.EqualsIgnoreCase(other.Name) &&
                IsGroup.Equals(other.IsGroup) &&
                GroupId.Equals(other.GroupId) &&
                ClientId.EqualsIgnoreCase(other.ClientId) &&
                TargetName.EqualsIgnoreCase(other.TargetName) &&
                Minute.Equals(other.Minute) &&
                Hour.Equals(other.Hour) &&
                Day.Equals(other.Day) &&
                Month.Equals(other.Month) &&
                Year.Equals(other.Year) &&
                DaysOfWeek.SequenceEqual(other.DaysOfWeek) &&
                Interval.Equals(other.Interval) &&
                Action.Equals(other.Action) &&
                Options.SequenceEqual(other.Options) &&
                LastExec.Equals(other.LastExec) &&
                Status.Equals(other.Status) &&
                Message.EqualsIgnoreCase(other.Message) &&
                Processed.Equals(other.Processed))
            { return true; }
            return false;
        }

        /// <summary>
        /// Implementation for ScheduledTask operator Equality.
        /// </summary>
        /// <param name="a">LHR.</param>
        /// <param name="b">RHR.</param>
        /// <returns>Result.</returns>
        public static bool operator ==(ScheduledTask a, ScheduledTask b)
        {
            // Covers the same instance and both sides null.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // Casting to object avoids calling this operator again recursively.
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.Equals(b);
        }
        /// <summary>
        /// Implementation for ScheduledTask operator NotEquals.
        /// </summary>
        /// <param name="a">LHR.</param>
        /// <param name="b">RHR.</param>
        /// <returns>Result.</returns>
        public static bool operator !=(ScheduledTask a, ScheduledTask b)
        {
            return !(a == b);
        }

        #endregion Operators

        #region Inherited
        /// <summary>
        /// Clone the current <see cref="ScheduledTask"/>.
        /// </summary>
        /// <returns>A cloned instance of the current object.</returns>
        public object Clone()
        {
            // MemberwiseClone is a shallow copy. The clone shares the same TaskOptions and
            // days-of-week list, so changing an option on one shows on the other.
            return MemberwiseClone();
        }

        /// <summary>
        /// Returns the hash code for the current <see cref="ScheduledTask"/>.
        /// </summary>
        /// <returns>A hash code for the current <see cref="ScheduledTask"/>.</returns>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        #endregion Inherited
    }
}
