namespace MSS60_Binary_Modification_Tool
{
    /// <summary>
    /// Helper for converting the loaded binary file to hex, created by the main window.
    /// </summary>
    public class BinaryToHexConvertClass
    {
    }

    /// <summary>
    /// Helper for getting the path of the selected binary file, created by the main window.
    /// </summary>
    public class GetFilePathClass
    {
    }

    /// <summary>
    /// Helper for converting hex strings to ASCII text, created by the main window.
    /// </summary>
    public class HexToAsciiClass
    {
    }

    /// <summary>
    /// Helper for converting hex strings back to binary, created by the main window.
    /// </summary>
    public class HexToBinaryConvertClass
    {
    }

    /// <summary>
    /// Licence validation instance, created by the main window.
    /// </summary>
    public class ValidateLicense
    {
    }
}
