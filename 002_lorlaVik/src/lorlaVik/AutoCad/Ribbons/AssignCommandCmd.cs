using System;
using System.Windows.Input;

namespace lorlaVik.AutoCad.Ribbons
{
    /// <summary>
    /// Ribbons commands and commands starting with "."
    /// - sometimes other Plugins(older) did not work.
    /// </summary>
    public class AssignCommandCmd : ICommand
    {
        public string cmd = "";

        /// <summary>
        /// Example: "_.LINE " becomes "LINE" through the Replace and Trim. After that, one leading
        /// underscore and then one leading dot are checked. A null _cmd throws.
        /// </summary>
        public AssignCommandCmd(string _cmd)
        {
            cmd = _cmd.Replace("_.", "").Trim();
            if (cmd.Left(1) == "_") cmd = cmd.Mid(1);
            if (cmd.Left(1) == ".") cmd = cmd.Mid(1);
        }

        public bool CanExecute(object parameter)
        {
            // No condition for executing this, always return true.
            return true;
        }

        /// <summary>
        /// Never raised, since CanExecute always returns true.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            RunCommandCmds.Run(cmd);
        }
    }
}
