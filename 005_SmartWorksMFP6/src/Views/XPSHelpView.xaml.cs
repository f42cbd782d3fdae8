/*
 * Shows an XPS help file inside a frame and adds navigation buttons. The constructor opens the
 * file read-only and sets the frame source to the document sequence's base URI. Once the frame
 * renders, the DocumentViewer that hosts the sequence is found and fitted to height. The page
 * buttons and the document-home button all go through GetDocumentViewer and do nothing when it
 * returns null. BACK leaves for the home view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

using System.IO;
using System.Windows.Xps.Packaging;


namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for XPSHelpView.xaml
    /// </summary>
    public partial class XPSHelpView : UserControl
    {
        /// <summary>
        /// Replaced by the path passed to the constructor.
        /// </summary>
        string docName = @"c:\temp\test.xps";

        public XPSHelpView(string helpFile)
        {
            InitializeComponent();
            this.docName = helpFile;

            XpsDocument xpsDoc = new XpsDocument(this.docName, FileAccess.Read);
            System.Windows.Documents.FixedDocumentSequence docSeq = xpsDoc.GetFixedDocumentSequence();

            // The frame receives only the base URI and loads the document from it itself.
            frame.Source = ((IUriContext)docSeq).BaseUri;

            BackButton.contentControl1.Content= "BACK";
            BackButton.hitButton.Click += OnBackButton;

            DocHomeButton.contentControl1.Content = "HOME";
            DocHomeButton.hitButton.Click += DocHomeButton_Click;

            // Labelled like BackButton, but it pages back within the document instead of leaving
            // the view.
            PreviousPageButton.contentControl1.Content = "BACK";
            PreviousPageButton.hitButton.Click += PreviousPageButton_Click;

            NextPageButton.contentControl1.Content = "FORWARD";
            NextPageButton.hitButton.Click += NextPageButton_Click; ;

        }

        private void OnBackButton(object sender, System.Windows.RoutedEventArgs e)
        {
            Switcher.Switch(MyViews.VIEW_HOME);
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed once the control is loaded, so fitting runs each time the frame renders
            // content after that.
            frame.ContentRendered += OnFrameRendered;
        }

        private void OnFrameRendered(object sender, EventArgs e)
        {
            DocumentViewer viewer = GetDocumentViewer();
            if (viewer != null)
            {
                viewer.FitToHeight();
                DocumentViewer.FitToHeightCommand.Execute(null, viewer);
            }
        }

        private DocumentViewer GetDocumentViewer()
        {
            System.Type t;
            object c = frame.Content;
            if (c == null)
            {
                return null;
            }
            t = c.GetType();
            // The viewer is recognised through the content's type name and then the sequence's
            // Parent. It is null when the frame shows anything else or the parent is not a
            // DocumentViewer.
            if (t.Name.Contains("FixedDocumentSequence"))
            {
                FixedDocumentSequence seq = (c as FixedDocumentSequence);
                object q = seq.Parent;
                return (q as DocumentViewer);
            }            
            return null;
        }

        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewer viewer = GetDocumentViewer();

            if (viewer != null)
            {
                // Checked first so that nothing happens on the first page.
                if (viewer.CanGoToPreviousPage == true)
                {
                    viewer.PreviousPage();
                }
            }
        }

        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewer viewer = GetDocumentViewer();

            if (viewer != null)
            {
                // Checked first so that nothing happens on the last page.
                if (viewer.CanGoToNextPage == true)
                {
                    viewer.NextPage();
                }
            }

        }

        private void DocHomeButton_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewer viewer = GetDocumentViewer();

            if (viewer != null)
            {
                // Jumps to page number 1, only if the viewer reports that the page can be reached.
                int pageNumber = 1;
                if (viewer.CanGoToPage(pageNumber) == true)
                {
                    viewer.GoToPage(pageNumber);
                }
            }
        }
    }
}
