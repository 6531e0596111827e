/*
 * Modal dialog that edits four settings: NTP on or off, the time server, the refresh interval in
 * hours and the time zone. Callers set these as properties before ShowDialog and read them back
 * afterwards. Time zones are shown as readable labels in a drop-down list, and a dictionary
 * translates each label into the zone name that TimeZone reads and writes. Ok sets Valid and
 * closes the form, while Cancel clears it and closes, so callers check Valid to decide whether to
 * keep the values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NxcTimePlugin
{
    public partial class TimeConfig : Form
    {
        private bool _valid;
        private Dictionary<string,string> _tzMap; // Time Zone description -> zone name

        public TimeConfig()
        {
            // InitTZList fills cbTZ, so it has to run after InitializeComponent has created the
            // combo box.
            InitializeComponent();
            InitTZList();
        }

        public bool NTP
        {
            get { return cbNTP.Checked; }
            // CheckedChanged fires only when the state actually changes, so setting false on the
            // initially unchecked box raises no event. Calling EnableNTP directly keeps the server
            // and refresh fields in step in every case.
            set { cbNTP.Checked = value; EnableNTP(); }
        }
        public string TimeServer
        {
            get { return tbServer.Text; }
            set { tbServer.Text = value; }
        }
        public int TimeRefresh
        {
            get { return Convert.ToInt32(nupRefresh.Value); }
            // The control keeps its default range of 0 to 100, and assigning a value outside that
            // range throws ArgumentOutOfRangeException.
            set { nupRefresh.Value = value; }
        }

        public string TimeZone
        {
            // With no zone selected (none is stored yet, so no label matched) the zone name is
            // empty, as stored.
            get { return cbTZ.SelectedItem == null ? "" : _tzMap[(string)cbTZ.SelectedItem]; }
            set
            {
                    // Scans every entry for a zone name equal to value. Each zone name appears
                    // only once in the table, so at most one label matches; an unknown or null
                    // value leaves the current selection unchanged.
                    foreach (KeyValuePair<string, string> kvp in _tzMap)
                    {
                        if (kvp.Value.Equals(value))
                            cbTZ.SelectedItem = kvp.Key;
                    }

            }
        }
        public bool Valid
        {
            // Starts false, so a dialog closed from its title bar rather than with Ok reads as not
            // valid.
            get { return _valid; }
            set{ _valid = value; }
        }

        private void EnableNTP()
        {
            // The server and refresh inputs follow the checkbox: both are enabled only while it is
            // checked, for example when NTP is set to true.
            bool e = cbNTP.Checked;
            tbServer.Enabled = e;
            nupRefresh.Enabled = e;            
        }

        private void cbNTP_CheckedChanged(object sender, EventArgs e)
        {
            EnableNTP();
        }

        private void bOk_Click(object sender, EventArgs e)
        {
            // Set before Close so the flag is already in place when ShowDialog returns to the
            // caller.
            _valid = true;
            this.Close();
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            _valid = false;
            this.Close();
        }

        /// <summary>
        /// The label serves as both the dictionary key and the combo item, so Dictionary.Add throws
        /// if a label is repeated, and the getter of TimeZone can always map the selected item
        /// back.
        /// </summary>
        private void AddTZ(string label,string tz,string location)
        {
            _tzMap.Add(label, tz);
            cbTZ.Items.Add(label);
        }

        private void InitTZList()
        {
            _tzMap = new Dictionary<string, string>();
            // The items are cleared alongside a fresh map, so the combo items and dictionary keys
            // stay one to one. Entries appear in the order they are added, running by GMT offset
            // from -12:00 to +12:00.
            cbTZ.Items.Clear();
            AddTZ("GMT -12:00: Eniwetok, Kwajalein", "Pacific/Kwajalein", "MH");
	        AddTZ("GMT -11:00: Midway Island, Samoa",  "Pacific/Midway", "UM");
	        AddTZ("GMT -10:00: Hawaii",  "US/Hawaii", "US");
	        AddTZ("GMT -09:00: Alaska",  "America/Anchorage", "US");
	        AddTZ("GMT -08:00: Pacific Time - USA and Canada",  "US/Pacific", "US");
	        AddTZ("GMT -07:00: Arizona",		"US/Arizona", "US");
	        AddTZ("GMT -07:00: Mountain Time - USA and Canada",  "US/Mountain", "US");
	        AddTZ("GMT -06:00: Central Time - USA and Canada",  "US/Central", "US");
	        AddTZ("GMT -06:00: Mexico City",  "America/Mexico_City", "MX");
	        AddTZ("GMT -06:00: Saskatchawan",  "America/Regina", "CA");
	        AddTZ("GMT -05:00: Bogota, Lima, Quito",  "America/Bogota", "CO");
	        AddTZ("GMT -05:00: Eastern Time - USA and Canada",  "US/Eastern", "US");
	        AddTZ("GMT -05:00: Indiana East",  "US/East-Indiana", "US");
	        AddTZ("GMT -04:00: Atlantic Time - Canada",  "America/Halifax", "CA");
	        AddTZ("GMT -04:00: Caracas, La Paz",  "America/Caracas", "VE");
	        AddTZ("GMT -03:30: Newfoundland",  "America/St_Johns", "CA");
	        AddTZ("GMT -03:00: Buenos Aires, Georgetown",  "America/Buenos_Aires", "AR");
	        AddTZ("GMT -03:00: Brasilia",		"America/Sao_Paulo", "BR");
	        AddTZ("GMT -02:00: Mid Atlantic",  "America/Glace_Bay", "CA");
	        AddTZ("GMT -01:00: Azores, Cape Verde Is.","Atlantic/Azores", "PT");
	        AddTZ("GMT +00:00: GMT - Dublin, London",  "Europe/Dublin", "IE");
	        AddTZ("GMT +00:00: GMT - Casablanca, Monrovia",  "Africa/Casablanca", "MA");
	        AddTZ("GMT +01:00: Rome",		"Europe/Rome", "IT");
	        AddTZ("GMT +01:00: Amsterdam, Madrid, Paris",  "Europe/Amsterdam", "NL");
	        AddTZ("GMT +01:00: Belgrade, Sarajevo, Zagreb",  "Europe/Belgrade", "YU");
	        AddTZ("GMT +01:00: Budapest, Prague, Warsaw",  "Europe/Budapest", "HU");
	        AddTZ("GMT +01:00: Brussels, Berlin",	"Europe/Brussels", "BE");
	        AddTZ("GMT +02:00: Athens, Istanbul, Minsk",  "Europe/Athens", "GR");
	        AddTZ("GMT +02:00: Bucharest",  "Europe/Bucharest", "RO");
	        AddTZ("GMT +02:00: Cairo",		"Africa/Cairo", "EG");
	        AddTZ("GMT +02:00: Harare, Preturia",  "Africa/Harare", "ZW");
	        AddTZ("GMT +02:00: Helsinky, Riga, Tallinn",  "Europe/Helsinki", "FI");
	        AddTZ("GMT +02:00: Israel",	        "Asia/Jerusalem", "IL");
	        AddTZ("GMT +03:00: Moscow, St. Petroburg",  "Europe/Moscow", "RU");
	        AddTZ("GMT +03:00: Baqhdad, Kwait, Riyadn",  "Asia/Baghdad", "IQ");
	        AddTZ("GMT +03:00: Nairobi",		"Africa/Nairobi", "KE");
	        AddTZ("GMT +03:30: Tehran",		"Asia/Tehran", "IR");
	        AddTZ("GMT +04:00: Abu Dhabi, Muscat",  "Asia/Muscat", "OM");
	        AddTZ("GMT +04:00: Baku Tbilisi",  "Asia/Baku", "AZ");
	        AddTZ("GMT +04:30: Kabul",		"Asia/Kabul", "AF");
	        AddTZ("GMT +05:00: Ekaterinburg",  "Asia/Yekaterinburg", "RU");
	        AddTZ("GMT +05:00: Islamabad, Karachi, Tashkent",  "Asia/Karachi", "PK");
	        AddTZ("GMT +05:30: Bombay, New Delhi",  "Asia/Kolkata", "IN");
	        AddTZ("GMT +06:00: Colombo",  "Asia/Colombo", "LK");
	        AddTZ("GMT +06:00: Almaty, Dhaka",  "Asia/Almaty", "KZ");
	        AddTZ("GMT +07:00: Bangkok, Hanoi, Jakarta",  "Asia/Bangkok", "TH");
	        AddTZ("GMT +08:00: Perth",		"Australia/Perth", "AU");
	        AddTZ("GMT +08:00: Singapore",  "Asia/Singapore", "SG");
	        AddTZ("GMT +08:00: Taipei",		"Asia/Taipei", "TW");
	        AddTZ("GMT +08:00: Beijing, Hong Kong",  "Asia/Shanghai", "CN");
	        AddTZ("GMT +09:00: Osaka, Sapporo, Tokyo",  "Asia/Tokyo", "JP");
	        AddTZ("GMT +09:00: Adelaide",  "Australia/Adelaide", "AU");
	        AddTZ("GMT +09:00: Yakutsk",  "Asia/Yakutsk", "RU");
	        AddTZ("GMT +09:00: Seoul",		"Asia/Seoul", "KR");
	        AddTZ("GMT +09:30: Darwin",		"Australia/Darwin", "AU");
	        AddTZ("GMT +10:00: Brisbane",  "Australia/Brisbane", "AU");
	        AddTZ("GMT +10:00: Canberra, Melburn, Sydney",  "Australia/Melbourne", "AU");
	        AddTZ("GMT +10:00: Guam, Port Moresby",  "Pacific/Guam", "GU");
	        AddTZ("GMT +10:00: Hobart",		"Australia/Hobart", "AU");
	        AddTZ("GMT +10:00: Vladivostok",  "Asia/Vladivostok", "RU");
	        AddTZ("GMT +11:00: Solomon Is., New Caledonia",  "Pacific/Guadalcanal", "SB");
	        AddTZ("GMT +12:00: Ackland, Wellington",  "Pacific/Auckland", "NZ");
	        AddTZ("GMT +12:00: Fiji, Kamchatka, Marshall Is.",  "Pacific/Fiji", "FJ");
        }
    }
}
