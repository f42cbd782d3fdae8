/*
 * Lets the user pick a source and a target paper size for scaling. Each side has a family combo,
 * and a new selection rebuilds that side's panel with one selectable entry per size the app
 * returns for that family. Clicking an entry highlights it alone in its panel, resolves its size
 * and group from the entry's text and stores them for that side. Once both sides hold a size,
 * every further click passes both pairs to the scalePapersChanged delegate. Changing a family
 * clears the listed entries but keeps any size already chosen for that side.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for ScaleByAnyPaperSize.xaml
    /// </summary>
    public partial class ScaleByAnyPaperSize : UserControl
    {
        /// <summary>
        /// Each of these is null until an entry on its side is clicked; a size is always stored
        /// together with its group, so a size with a value means its group has one too.
        /// </summary>
        private PAPER_SIZE_REF? toPaper;
        private PAPER_GROUP_REF? toPaperGroup;
        private PAPER_SIZE_REF? fromPaper;
        private PAPER_GROUP_REF? fromPaperGroup;

        /// <summary>
        /// Callback supplied by the caller; while it is null, choices are still stored but nobody
        /// is notified.
        /// </summary>
        public ScalePapersChanged scalePapersChanged = null;

        public ScaleByAnyPaperSize(string graphicName)
        {
            InitializeComponent();

            contentControl1.Content = graphicName;
            BackButton.contentControl1.Content = "BACK";

            fromTypeCombo.Items.Add("ISO");
            fromTypeCombo.Items.Add("ANSI");
            fromTypeCombo.Items.Add("ARCH");
            fromTypeCombo.Items.Add("JIS");
            fromTypeCombo.Items.Add(Properties.Resources.CustomString);
            fromTypeCombo.SelectionChanged += new SelectionChangedEventHandler(OnPaperTypeComboChanged);

            toTypeCombo.Items.Add("ISO");
            toTypeCombo.Items.Add("ANSI");
            toTypeCombo.Items.Add("ARCH");
            toTypeCombo.Items.Add("JIS");
            toTypeCombo.Items.Add(Properties.Resources.CustomString);
            toTypeCombo.SelectionChanged += new SelectionChangedEventHandler(OnPaperTypeComboChanged);

            // The handlers are attached before these assignments, so selecting index 0 fills both
            // panels with ISO sizes as soon as the control is built.
            toTypeCombo.SelectedIndex = 0;
            fromTypeCombo.SelectedIndex = 0;
        }

        void OnPaperTypeComboChanged(object sender, SelectionChangedEventArgs e)
        {
            App pApp = (App)Application.Current;
            ComboBox comboSender = sender as ComboBox;

            StackPanel panel = toPanel;
            // Any sender other than the from combo is treated as the to side.
            if (sender as ComboBox == fromTypeCombo)
            {
                panel = fromPanel;
            }

            int iRemove = panel.Children.Count;
            panel.Children.RemoveRange(0, iRemove);

            List<PaperSizesList.PaperSizes> paperSizes = null;
            string str = comboSender.SelectedItem as string;
            bool bAnsi = false;
            bool bArch = false;
            bool bISO = false;
            bool bJIS = false;
            bool bRemoveCustom = false;

            // The custom entry is tested in the default branch because a resource string is not a
            // compile-time constant and can't be a case label; an unmatched string leaves all five
            // flags false.
            switch (str)
            {
                case "ISO":
                    bISO = true;
                    break;
                case "ANSI":
                    bAnsi = true;
                    break;
                case "ARCH":
                    bArch = true;
                    break;
                case "JIS":
                    bJIS = true;
                    break;
                default:
                    if (str == Properties.Resources.CustomString)
                    {
                        bRemoveCustom = true;
                    }
                    break;
            }

            paperSizes = pApp.GetPaperSizeList(false, bISO, bAnsi, bArch, bJIS, bRemoveCustom);

            for ( int i = 0; i < paperSizes.Count; i++)
            {
                MenuSelection menu = new MenuSelection();
                menu.title.Text = paperSizes[i].paperName;
                menu.hitButton.Click += new RoutedEventHandler(OnPaperScaleClicked);
                panel.Children.Add(menu);
            }
        }

        private void OnPaperScaleClicked(object sender, RoutedEventArgs e)
        {
            MenuSelection menu = GetMenuSelectionFromButton(sender);
            DependencyObject parent = menu.Parent;

            // Walks up the logical tree from the entry to the panel that holds it, which tells
            // whether the click came from the from side or the to side.
            while (!(parent is StackPanel))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            StackPanel panel = parent as StackPanel;

            MenuSelection n;
            for (int i = 0; i < panel.Children.Count; i++)
            {
                n = panel.Children[i] as MenuSelection;

                if (n != null)
                    n.selected = false;
            }

            menu.selected = true;

            App pApp = (App)Application.Current;
            PAPER_SIZE_REF nSizeRef;
            PAPER_GROUP_REF nGroup;
            // The size is looked up again by its displayed name, so this relies on the titles set
            // in OnPaperTypeComboChanged matching the names the app lookup expects.
            pApp.GetPaperSizeInfoFromString(menu.title.Text, out nSizeRef, out nGroup);

            if (panel == toPanel)
            {
                toPaper = nSizeRef;
                toPaperGroup = nGroup;
            }
            else
            {
                fromPaper = nSizeRef;
                fromPaperGroup = nGroup;
            }

            // For example, clicking A4 on the from side alone stores it without a callback; a
            // later click on A3 on the to side then reports A4 to A3.
            if (toPaper.HasValue && fromPaper.HasValue && (scalePapersChanged != null))
            {
                scalePapersChanged((PAPER_SIZE_REF)fromPaper, (PAPER_GROUP_REF)fromPaperGroup,
                    (PAPER_SIZE_REF)toPaper, (PAPER_GROUP_REF)toPaperGroup);
            }
        }

        MenuSelection GetMenuSelectionFromButton(Object sender)
        {
            // Expects the sender to be the Button inside a MenuSelection and climbs the logical
            // tree until it reaches that MenuSelection.
            DependencyObject parent = (sender as Button).Parent;

            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            return parent as MenuSelection;
        }
    }
}
