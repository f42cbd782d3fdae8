using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// First page of the system setup: the language of the station.
    /// </summary>
    public partial class SysSetupLanguage : UserControl
    {
        /// <summary>
        /// The languages the program has, in the order the settings list them.
        /// </summary>
        private static readonly string[] languages = { "en-US", "cs", "fr-FR", "de-DE", "it-IT", "zh-CHS", "zh-CHT", "ja-JP", "es-ES", "ko-KR", "pl-PL", "pt-BR", "ru-RU", "sv-SE", "nl-NL", "fi-FI", "da-DK" };

        private App pApp = (App)Application.Current;
        private string newLanguage;

        public SysSetupLanguage()
        {
            InitializeComponent();

            sysLanguageTitle.Text = Properties.Resources.SytemSetupString;
            LanguageMenu.title.Text = Properties.Resources.LanguageString;
            NextButton.title.Text = Properties.Resources.NextString;

            newLanguage = pApp.GetUILang();
            foreach (string language in languages)
            {
                MenuSelection sel = new MenuSelection();
                sel.title.Text = CultureInfo.GetCultureInfo(language).NativeName;
                sel.dataTextStr = language;
                sel.selected = language == newLanguage;
                sel.hitButton.Click += OnSelectLanguage;
                LanguageMenu.scrollerPanel.Children.Add(sel);
            }

            NextButton.hitButton.Click += OnNext;
        }

        private void OnSelectLanguage(object sender, RoutedEventArgs e)
        {
            DependencyObject parent = (sender as Button).Parent;
            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            foreach (object child in LanguageMenu.scrollerPanel.Children)
            {
                (child as MenuSelection).selected = false;
            }
            (parent as MenuSelection).selected = true;
            newLanguage = (parent as MenuSelection).dataTextStr;
        }

        /// <summary>
        /// The language is set even when it was not changed, which marks it as chosen.
        /// </summary>
        private void OnNext(object sender, RoutedEventArgs e)
        {
            pApp.SetUILanguage(newLanguage, true);
            Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_TIME_ZONE);
        }
    }
}
