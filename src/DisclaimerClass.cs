namespace MSS60_Binary_Modification_Tool
{
    /// <summary>
    /// Text of the Yes/No disclaimer that the main window shows until it has been accepted.
    /// </summary>
    public class DisclaimerClass
    {
        /// <summary>
        /// The disclaimer shown in the message box, ending with the question whether the user accepts it.
        /// </summary>
        public string DisclaimerText = "This tool modifies engine control unit binary files. Writing a modified binary to a car can damage the engine or the control unit and may break laws or void warranties where you live.\n\n"
            + "You use the tool entirely at your own risk, and no one else is liable for any damage or loss that results from its use.\n\n"
            + "Do you accept this disclaimer?";

        /// <summary>
        /// The caption of the disclaimer message box.
        /// </summary>
        public string CaptionText = "Disclaimer";
    }
}
