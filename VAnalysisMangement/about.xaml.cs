/*
 * Shows the help manual in a PDF viewer panel. It picks help_en.pdf when the language is 1 and
 * help.pdf for any other value. Both files are looked up in the process working directory.
 * InitAbout runs from the constructor and again when the content is first rendered. A failure to
 * open the file is logged, and the window stays open with an empty viewer.
 */
using System;
using System.Windows;
using LogHelper;

namespace VAnalysisMangement
{
    /// <summary>
    /// about.xaml 的交互逻辑
    /// </summary>
    public partial class about : Window
    {
        string pdfPath;
        private int m_Language;
        public about(int Language)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            m_Language = Language;
            InitAbout();
        }
        private void InitAbout()
        {
            if (1 == m_Language)
            {
                // CurrentDirectory is the process working directory, which can differ from the
                // executable's folder if the program is started from elsewhere.
                pdfPath = System.Environment.CurrentDirectory;
                pdfPath += @"\help_en.pdf";
                try
                {
                    moonPdfPanel.OpenFile(pdfPath);
                }
                catch (Exception exp)
                {
                    // The exception is only logged, so the constructor and the render handler both
                    // complete normally.
                    Logger.WriteError("about.InitAbout() Exception：", exp);
                }
            }
            else
            {
                pdfPath = System.Environment.CurrentDirectory;
                pdfPath += @"\help.pdf";
                try
                {
                    moonPdfPanel.OpenFile(pdfPath);
                }
                catch (Exception exp)
                {
                    Logger.WriteError("about.InitAbout() Exception：", exp);
                }
            }
        }

        /// <summary>
        /// Reopens the file after the window's content has first been drawn, repeating the load
        /// done in the constructor.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            InitAbout();
        }
    }
}
