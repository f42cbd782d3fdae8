/*
 * Stops pasting into the tBox field by attaching a Paste command binding whose can-execute check
 * always refuses.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;


namespace SmartWorks_MFP6.Controls
{
	/// <summary>
	/// Interaction logic for MenuControlPassword.xaml
	/// </summary>
	public partial class MenuControlPassword : UserControl
	{
        public MenuControlPassword()
        {
            InitializeComponent();

            CommandBinding CmdBindingPaste = new CommandBinding(
            ApplicationCommands.Paste, null, PasteCmdCanExecute);
            tBox.CommandBindings.Add(CmdBindingPaste);
        }

        private void PasteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marking the query handled stops it from reaching other bindings, so Ctrl+V and the
            // Paste menu command stay disabled.
            e.CanExecute = false;
            e.Handled = true;
        }
    }
}
