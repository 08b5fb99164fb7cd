using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace lorlaVik
{
    /// <summary>
    /// ModifyRegistry contains all basic functionality for 
    /// manipulating registry
    /// </summary>
    public class ModifyRegistry
    {
        /// <summary>
        /// Error throwing/handling mode
        /// </summary>
        public bool ShowError
        {
            get { return showError; }
            set { showError = value; }
        }
        /// <summary>
        /// Errors are shown by default. Set this to false to suppress every message box; failures
        /// then only show up as null, false or 0 return values.
        /// </summary>
        private bool showError = true;

        /// <summary>
        /// Fully qualified registry key to manipulate with
        /// </summary>
        private string subKey;
        /// <summary>
        /// BaseRegistryKey to manipulate with
        /// </summary>
        private RegistryKey baseRegistryKey = Microsoft.Win32.Registry.CurrentUser;

        /// <summary>
        /// Constructor that sets main path
        /// </summary>
        /// <param name="sKey">key</param>
        public ModifyRegistry(string sKey)
        {
            // The ToUpper check is case-insensitive. Any key containing "SOFTWARE\" is used as a
            // full path under the base key. Any other key is placed under the fixed add-in path,
            // so paths from Kpath always get that prefix.
            if (!sKey.ToUpper().Contains("SOFTWARE\\"))
                subKey = "SOFTWARE\\Velrirel\\ObjectARX\\" + sKey;
            else
                subKey = sKey;
        }

        /// <remarks>
        /// SubKey to manipulate with
        /// </remarks>
        public string SubKey
        {
            get { return subKey; }
            set { subKey = value; }
        }
        /// <summary>
        /// Full Name of Registry Key to be ready
        /// </summary>
        public RegistryKey BaseRegistryKey
        {
            get { return baseRegistryKey; }
            set { baseRegistryKey = value; }
        }
        /// <summary>
        /// Reads a KeyName value from registry
        /// </summary>
        /// <param name="KeyName">Key name to read</param>
        /// <returns>Value of the key</returns>
        public string Read(string KeyName)
        {
            // Opening the registry key
            RegistryKey rk = baseRegistryKey;
            // Open a subKey as read-only
            // If the RegistrySubKey doesn't exist -> (null)
            RegistryKey sk1 = rk.OpenSubKey(subKey);
            // A missing subkey is not an error. It returns null without a message box.
            if (sk1 == null)
                return null;
            else
            {
                try
                {
                    // If the RegistryKey exists I get its value
                    // or null is returned.
                    return (string)sk1.GetValue(KeyName.ToUpper());
                }
                catch (Exception e)
                {
                    ShowErrorMessage(e, "Reading registry " + KeyName.ToUpper());
                    return null;
                }
            }
        }
        /// <summary>
        /// Returns the raw stored value: an int for a DWORD value, a string for text. Doubles and
        /// bools written by Write come back as their ToString text, so callers convert them.
        /// </summary>
        public object Readobject(string KeyName)
        {
            RegistryKey rk = baseRegistryKey.OpenSubKey(subKey);
            // If the RegistrySubKey doesn't exists -> (null)
            if (rk == null)
                return null;
            else
            {
                try
                {
                    // If the RegistryKey exists I get its value
                    // or null is returned.
                    return rk.GetValue(KeyName.ToUpper());
                }
                catch (Exception e)
                {
                    ShowErrorMessage(e, "Reading registry " + KeyName.ToUpper());
                    return null;
                }
            }
        }
        /// <summary>
        /// Write a KeyName and Value to the registry
        /// </summary>
        /// <param name="KeyName">Name of key</param>
        /// <param name="Value">Value of key</param>
        /// <returns>true on success, else false</returns>
        public bool Write(string KeyName, object Value)
        {
            try
            {
                // I have to use CreateSubKey 
                // (create or open it if already exits), 
                // 'cause OpenSubKey open a subKey as read-only
                RegistryKey sk1 = baseRegistryKey.CreateSubKey(subKey);
                // Save the value
                sk1.SetValue(KeyName.ToUpper(), Value);

                return true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + KeyName.ToUpper());
                return false;
            }
        }
        /// <summary>
        /// Delete a KeyName from the registry
        /// </summary>
        /// <param name="KeyName">Name of key</param>
        /// <returns>true on success, else false</returns>
        public bool DeleteKey(string KeyName)
        {
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;
                // I have to use CreateSubKey 
                // (create or open it if already exits), 
                // 'cause OpenSubKey open a subKey as read-only
                RegistryKey sk1 = rk.CreateSubKey(subKey);
                if (sk1 == null)
                    return true;
                else
                    sk1.DeleteValue(KeyName);

                return true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Deleting SubKey " + subKey);
                return false;
            }
        }
        /// <summary>
        /// Delete the whole subkey tree from the registry
        /// </summary>
        /// <returns>true on success, else false</returns>
        public bool DeleteSubKeyTree()
        {
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;
                // Checking first makes deleting a missing tree a success. DeleteSubKeyTree would
                // throw on a missing key.
                if (rk.OpenSubKey(subKey) != null)
                    rk.DeleteSubKeyTree(subKey);
                return true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Deleting SubKey " + subKey);
                return false;
            }
        }
        /// <summary>
        /// Retrieving count of subkeys
        /// </summary>
        /// <returns>Count of subkeys</returns>
        public int SubKeyCount()
        {
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;
                RegistryKey sk1 = rk.OpenSubKey(subKey);
                // If the RegistrySubKey doesn't exists -> (null)
                if (sk1 != null)
                    return sk1.SubKeyCount;
                else
                    return 0;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Retriving subkeys of " + subKey);
                return 0;
            }
        }
        /// <summary>
        /// Retriving subkeys
        /// </summary>
        /// <returns>Array of Subkey names</returns>
        public string[] Subkeys()
        {
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;
                RegistryKey sk1 = rk.OpenSubKey(subKey);
                // If the RegistrySubKey doesn't exists -> (null)
                if (sk1 != null)
                    return sk1.GetSubKeyNames();
                else
                    return null;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Retriving subkeys of " + subKey);
                return null;
            }
        }
        public string[] Subvalues()
        {
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;

                RegistryKey sk1 = rk.OpenSubKey(subKey);
                // If the RegistrySubKey doesn't exists -> (null)
                if (sk1 != null)
                    return sk1.GetValueNames();
                else
                    return null;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Retriving subkeys of " + subKey);
                return null;
            }
        }
        /// <summary>
        /// Retriving count of values
        /// </summary>
        /// <returns>Count of values</returns>
        public int ValueCount()
        {
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;
                RegistryKey sk1 = rk.OpenSubKey(subKey);
                // If the RegistrySubKey doesn't exists -> (null)
                if (sk1 != null)
                    return sk1.ValueCount;
                else
                    return 0;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Retriving keys of " + subKey);
                return 0;
            }
        }
        /// <summary>
        /// Shows the error message
        /// </summary>
        /// <param name="e">Exception</param>
        /// <param name="Title">Title of Messagebox</param>
        private void ShowErrorMessage(Exception e, string Title)
        {
            // The title passed in names the operation and key, so the message box shows what
            // failed.
            if (showError == true)
                MessageBox.Show(e.Message,
                                Title
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Error);
        }
    }
}
