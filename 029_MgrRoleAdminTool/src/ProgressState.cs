/*
 * Holds one progress update (bar style, value, maximum, an increment flag and message text),
 * filled in through the constructors or the properties. The message constructors format the text
 * only when arguments are supplied.
 */
using System;
using System.Windows.Forms;

namespace MgrRoleAdminTool {

  public sealed class ProgressState {

    private ProgressBarStyle progressBarStyle = ProgressBarStyle.Continuous;
    public ProgressBarStyle ProgressBarStyle {
      get { return progressBarStyle; }
      set { progressBarStyle = value; }
    }

    /// <summary>
    /// Stays -1 unless a constructor or the setter assigns it, as with the parameterless and
    /// message-only constructors.
    /// </summary>
    private Int32 value = -1;
    public Int32 Value {
      get { return value; }
      set { this.value = value; }
    }

    private Int32 maximum;
    public Int32 Maximum {
      get { return maximum; }
      set { maximum = value; }
    }

    private Boolean increment;
    public Boolean Increment {
      get { return increment; }
      set { increment = value; }
    }

    private String text;
    public String Text {
      get { return text; }
      set { text = value; }
    }

    public ProgressState() {
    }

    public ProgressState(String messageOrFormat, params Object[] args) {
      // A null or empty args array uses the message verbatim, so braces in it are never parsed;
      // ("Done {0}", 3) gives "Done 3".
      text = args == null || args.Length == 0 ? messageOrFormat : String.Format(messageOrFormat, args);
    }

    public ProgressState(Int32 value, Boolean increment) {
      this.value = value;
      this.increment = increment;
    }

    public ProgressState(Int32 value, Boolean increment, String messageOrFormat, params Object[] args) : this(messageOrFormat, args) {
      this.value = value;
      this.increment = increment;
    }

    /// <summary>
    /// The chained constructor sets text first, then the numeric fields are assigned.
    /// </summary>
    public ProgressState(Int32 value, Int32 maximum, Boolean increment, String messageOrFormat, params Object[] args) : this(messageOrFormat, args) {
      this.value = value;
      this.maximum = maximum;
      this.increment = increment;
    }

  }

}
