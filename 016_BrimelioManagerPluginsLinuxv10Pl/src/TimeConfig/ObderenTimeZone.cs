/*
 * Models one entry of a time-zone table and parses entries from text. Fields on each line are
 * separated by ";" followed by a tab, in this order: country, coordinates, name, comment, offset,
 * DST offset, and then an optional "Link to " target. Coordinates are matched but not kept.
 * ParseZoneTab scans a whole table and returns the entries sorted by name, while Parse reads a
 * single line. Value gives the name to store, which is the link target for an alias and the
 * entry's own name otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.TimeConfig {
public class ObderenTimeZone : ICloneable, IEquatable<ObderenTimeZone>
{

  /// <summary>
  /// Each entry must end in "\r\n"; a line ending in "\n" alone does not match. With Multiline set,
  /// "^" anchors at the start of every line.
  /// </summary>
  private static Regex rxTimezoneEntry;

  public string Country {
    get { return country; }
    set { country = value; }
  }

  public string Name {
    get { return name; }
    set { name = value; }
  }

  public string Comment {
    get { return comment; }
    set { comment = value; }
  }

  public string Offset {
    get { return offset; }
    set { offset = value; }
  }

  public string DstOffset {
    get { return dstOffset; }
    set { dstOffset = value; }
  }

  public string AliasOf {
    get { return aliasOf; }
    set { aliasOf = value; }
  }

  /// <summary>
  /// For example, Name "X/Old" with AliasOf "X/New" gives "X/New"; with AliasOf empty it gives
  /// "X/Old".
  /// </summary>
  public string Value {
    get { return (aliasOf.IsEmpty()? name : aliasOf); }
  }

  /// <summary>
  /// The name is padded to 32 characters and never cut. Name "Europe/Paris" with Offset "+01:00"
  /// gives the name, 20 spaces, then "(UTC+01:00)".
  /// </summary>
  public string DisplayName {
    get { return String.Format("{0}(UTC{1})", Name.PadRight(32), Offset); }
  }

  private string country = "";
  private string name = "";
  private string comment = "";
  private string offset = "";
  private string dstOffset = "";
  private string aliasOf = "";

  static ObderenTimeZone() {
    // Fields cannot contain ";". Any run of tabs and an optional "Link to " prefix come before
    // LinkTo, which takes the rest of the line and is empty for zones without a link.
    rxTimezoneEntry = new Regex(
      @"^(?<Country>[^;]*);\t(?<Coordinates>[^;]*);\t(?<Name>[^;]*);\t(?<Comment>[^;]*);\t(?<Offset>[^;]*);\t(?<DstOffset>[^;]*);\t*(?:Link to )*(?<LinkTo>[^\r\n]*)\r\n",
      RegexOptions.Compiled | RegexOptions.Multiline);
  }

  public ObderenTimeZone() : base() {
  }

  /// <summary>
  /// Trimming and appending "\r\n" lets a single unterminated line match. When the input has
  /// several lines, the first match wins; null means no match.
  /// </summary>
  public static ObderenTimeZone Parse(String text) {
    Match m = rxTimezoneEntry.Match(text.Trim() + "\r\n");
    if (m.Success) {
      return new ObderenTimeZone() {
        Country  = m.Groups["Country"].Value,
        Name     = m.Groups["Name"].Value,
        Comment  = m.Groups["Comment"].Value,
        Offset   = m.Groups["Offset"].Value,
        DstOffset = m.Groups["DstOffset"].Value,
        AliasOf  = m.Groups["LinkTo"].Value
      };
    }
    return null;
  }

  /// <summary>
  /// Lines that do not match are skipped silently.
  /// </summary>
  public static List<ObderenTimeZone> ParseZoneTab(String text) {
    return (from m in rxTimezoneEntry.Matches(text).OfType<Match>()
            select new ObderenTimeZone() {
              Country  = m.Groups["Country"].Value,
              Name     = m.Groups["Name"].Value,
              Comment  = m.Groups["Comment"].Value,
              Offset   = m.Groups["Offset"].Value,
              DstOffset = m.Groups["DstOffset"].Value,
              AliasOf  = m.Groups["LinkTo"].Value
            }).OrderBy(tz => tz.name).ToList();
  }

  public object Clone() {
    return this.MemberwiseClone();
  }

  public override bool Equals(object obj) {
    if (obj == null) { return false; }
    ObderenTimeZone tz = obj as ObderenTimeZone;
    if ((object)tz == null) { return false; }
    return Equals(tz);
  }

  /// <summary>
  /// All six stored fields are compared ignoring case; coordinates are not stored, so they do not
  /// count.
  /// </summary>
  public bool Equals(ObderenTimeZone other) {
    if (other == null) return false;
    return ( Country.EqualsIgnoreCase(other.Country)
          && Name.EqualsIgnoreCase(other.Name)
          && Comment.EqualsIgnoreCase(other.Comment)
          && Offset.EqualsIgnoreCase(other.Offset)
          && DstOffset.EqualsIgnoreCase(other.DstOffset)
          && AliasOf.EqualsIgnoreCase(other.AliasOf) );
  }

  public static bool operator ==(ObderenTimeZone a, ObderenTimeZone b) {
    if (Object.ReferenceEquals(a, b)) { return true; }
    if (((object)a == null) || ((object)b == null)) { return false; }
    return a.Equals(b);
  }

  public static bool operator !=(ObderenTimeZone a, ObderenTimeZone b) {
    return !(a == b);
  }

  public override int GetHashCode() {
    return base.GetHashCode();
  }

  /// <summary>
  /// Returns the bare Name, not the padded DisplayName.
  /// </summary>
  public override string ToString() {
    return Name;
  }
}

}
