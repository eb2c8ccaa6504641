/*
 * Nests an empty class, with no members, inside the license window.
 */
using Microsoft.Win32;
using System.Windows;

namespace MSS60_Binary_Modification_Tool
{
    public partial class DeActivateLicense
    {
        public class licenseswitcher
        {

        }
    }
}
