using System.Windows;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Asked during a users import when an imported user already exists: replace this user, replace
    /// every such user, skip this user or skip every such user. raction holds the choice; a dialog
    /// closed any other way leaves REPLACE_UNKNOWN, which the import treats as a skip.
    /// </summary>
    public partial class OverwriteUserDialog : BaseDia
    {
        public REPLACEACTION raction = REPLACEACTION.REPLACE_UNKNOWN;

        public OverwriteUserDialog(string name) : base()
        {
            InitializeComponent();
            title.Text = Properties.Resources.OverwriteUserString;
            userName.Text = name;

            replaceButton.title.Text = Properties.Resources.ReplaceString;
            replaceAllButton.title.Text = Properties.Resources.ReplaceString + " " + Properties.Resources.AllString;
            skipButton.title.Text = Properties.Resources.SkipString;
            skipAllButton.title.Text = Properties.Resources.SkipString + " " + Properties.Resources.AllString;

            replaceButton.hitButton.Click += OnReplace;
            replaceAllButton.hitButton.Click += OnReplaceAll;
            skipButton.hitButton.Click += OnSkip;
            skipAllButton.hitButton.Click += OnSkipAll;
        }

        private void OnReplace(object sender, RoutedEventArgs e)
        {
            raction = REPLACEACTION.REPLACE_REPLACE;
            Close();
        }

        private void OnReplaceAll(object sender, RoutedEventArgs e)
        {
            raction = REPLACEACTION.REPLACE_ALL;
            Close();
        }

        private void OnSkip(object sender, RoutedEventArgs e)
        {
            raction = REPLACEACTION.REPLACE_SKIP;
            Close();
        }

        private void OnSkipAll(object sender, RoutedEventArgs e)
        {
            raction = REPLACEACTION.REPLACE_SKIPALL;
            Close();
        }
    }
}
