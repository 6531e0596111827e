namespace XMLRegKeyWrapper
{
    /// <summary>
    /// Instantiated when the user calls ReadXML or WriteXML using the XMLRegKeyWrapper class for
    /// shellscript connections.
    /// 
    /// This class is where all of the shellscript specific variables are named.  This is the main point
    /// in which XML reading and writing occurs where the program can just use the variable names
    /// inside this class in order to do its job.
    /// </summary>
    [XMLConfigAttr("shellscript", "Shellscript")]
    public class XMLValues_Shellscript
    {
        /// <summary>
        /// The check box that specifies the connection as being an shellscript connection
        /// </summary>
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Application");

        /// <summary>
        /// The connection name as it appears in the connection list window
        /// </summary>
        public XMLValueAttribute ConnName = new XMLValueAttribute() { Name = "connName", Description = "Connection Name" };

        /// <summary>
        /// Text to run for the script, each newline will run a command.
        /// </summary>
        public XMLValueAttribute ScriptText = new XMLValueAttribute() { Name = "scriptText", Description = "Text to run for the script, each newline will run a command." };
    }
}
