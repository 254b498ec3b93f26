/*
 * Builds a printable report from a FlowDocument template and shows it as a paged preview. The
 * constructor reads the language, paper type, result show type and clinical show type from the
 * database into static fields. It then calls LoadDocumentAndRender, which picks a XAML template,
 * sizes its pages from the default print queue and lets an optional renderer fill it. LoadXps runs
 * later on the dispatcher, turns the document into an in-memory XPS package and gives its fixed
 * pages to the viewer. The static fields must be set before LoadDocumentAndRender runs, because it
 * reads paper type and clinical show type from them rather than from parameters.
 */
using LogHelper;
using System;
using System.IO.Packaging;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace VAnalysisMangement
{
    public partial class PrintPreviewWindow : Window
    {
        /// <summary>
        /// Shared by every instance and by any static caller. A value of 1 selects the English
        /// templates and any other value the default ones; the constructor sets it from the system
        /// info table.
        /// </summary>
        public static int m_PrtLanguage = 0;
        /// <summary>
        /// Static settings read by LoadDocumentAndRender, so any caller of that method sees
        /// whatever the most recently constructed window stored here.
        /// </summary>
        public static ResultPrintPaperType PrtPapeType = ResultPrintPaperType.TypeA5_H;
        /// <summary>
        /// Only a default: LoadDocumentAndRender takes the show type as a parameter of the same
        /// name, which hides this field inside that method.
        /// </summary>
        public static ResultShowType PrtResultShowType = ResultShowType.TypeIcon;
        public static ResulttClinicalShowType PrtResultClinicalShowType = ResulttClinicalShowType.TypeAbnormal;

        private readonly object m_data;
        /// <summary>
        /// Null when LoadDocumentAndRender caught an exception; the write in LoadXps then throws
        /// and is logged.
        /// </summary>
        private readonly FlowDocument m_doc;
        DBAccess m_db = new DBAccess();
        /// <summary>
        /// Returns the filled document, or null after logging any exception. The show type and
        /// Language parameters choose the template and which renderer method is called. Paper type
        /// and clinical show type come from the static fields.
        /// </summary>
        public static FlowDocument LoadDocumentAndRender(object data, IDocumentRenderer renderer = null, ResultShowType PrtResultShowType = ResultShowType.TypeIcon, int Language = 0)
        {
            try
            {
                string xaml_file = "";
                // Arrow picks the plain templates; any other show type, Icon included, picks the
                // _Sharp templates. Inside each branch, Language 1 adds _En, A5_H and A5_V share
                // the A5 template, and A4 has its own. Any other paper type, A4_CS included, falls
                // back to the base name. Example: Icon, Language 0 and A4_CS give
                // OrderDocument\OrderDocument_Sharp.xaml.
                if (PrtResultShowType == ResultShowType.TypeArrow)
                {
                    if (Language == 1)
                    {
                        if (PrtPapeType == ResultPrintPaperType.TypeA5_H || PrtPapeType == ResultPrintPaperType.TypeA5_V)
                        {
                            xaml_file = "OrderDocument\\OrderDocumentA5_En.xaml";
                        }
                        else if (PrtPapeType == ResultPrintPaperType.TypeA4)
                        {
                            xaml_file = "OrderDocument\\OrderDocumentA4_En.xaml";
                        }
                        else
                        {
                            xaml_file = "OrderDocument\\OrderDocument_En.xaml";
                        }
                    }
                    else
                    {
                        if (PrtPapeType == ResultPrintPaperType.TypeA5_H || PrtPapeType == ResultPrintPaperType.TypeA5_V)
                        {
                            xaml_file = "OrderDocument\\OrderDocumentA5.xaml";
                        }
                        else if (PrtPapeType == ResultPrintPaperType.TypeA4)
                        {
                            xaml_file = "OrderDocument\\OrderDocumentA4.xaml";
                        }
                        else
                        {
                            xaml_file = "OrderDocument\\OrderDocument.xaml";
                        }
                    }
                }
                else
                {
                    if (Language == 1)
                    {
                        if (PrtPapeType == ResultPrintPaperType.TypeA5_H || PrtPapeType == ResultPrintPaperType.TypeA5_V)
                        {
                            xaml_file = "OrderDocument\\OrderDocumentA5_Sharp_En.xaml";
                        }
                        else if (PrtPapeType == ResultPrintPaperType.TypeA4)
                        {
                            xaml_file = "OrderDocument\\OrderDocumentA4_Sharp_En.xaml";
                        }
                        else
                        {
                            xaml_file = "OrderDocument\\OrderDocument_Sharp_En.xaml";
                        }
                    }
                    else
                    {
                        if (PrtPapeType == ResultPrintPaperType.TypeA5_H || PrtPapeType == ResultPrintPaperType.TypeA5_V)
                        {
                            xaml_file = "OrderDocument\\OrderDocumentA5_Sharp.xaml";
                        }
                        else if (PrtPapeType == ResultPrintPaperType.TypeA4)
                        {
                            xaml_file = "OrderDocument\\OrderDocumentA4_Sharp.xaml";
                        }
                        else
                        {
                            xaml_file = "OrderDocument\\OrderDocument_Sharp.xaml";
                        }
                    }
                }

                // The relative path is loaded as a component of the application; a template that
                // cannot be found throws and lands in the catch, so null is returned.
                FlowDocument doc = (FlowDocument)Application.LoadComponent(new Uri(xaml_file, UriKind.RelativeOrAbsolute));
                // A5_H and A4_CS get narrow top and bottom padding (10 and 5) with 30 at the
                // sides; every other paper type gets 30 on all sides. DataContext is set in both
                // branches so the template's bindings read from data.
                if (PrtPapeType == ResultPrintPaperType.TypeA5_H || PrtPapeType == ResultPrintPaperType.TypeA4_CS)
                {
                    doc.PagePadding = new Thickness(30.00, 10.00, 30.00, 5.00);
                    doc.DataContext = data;
                }
                else
                {
                    doc.PagePadding = new Thickness(30.00, 30.00, 30.00, 30.00);
                    doc.DataContext = data;
                }

                // ISOA4 is the starting value, so every paper type except A5_H and A5_V asks for
                // the A4 size.
                PageMediaSizeName PageMedia = PageMediaSizeName.ISOA4;
                if (PrtPapeType == ResultPrintPaperType.TypeA5_H || PrtPapeType == ResultPrintPaperType.TypeA5_V)
                {
                    PageMedia = PageMediaSizeName.ISOA5;
                }
                else if (PrtPapeType == ResultPrintPaperType.TypeA4 || PrtPapeType == ResultPrintPaperType.TypeA4_CS)
                {
                    PageMedia = PageMediaSizeName.ISOA4;//A4
                }

                // Looks up the chosen size among those the default printer reports. If it is not
                // listed, fp_size is null and the page size written in the template stays
                // unchanged.
                var fp_size = LocalPrintServer.GetDefaultPrintQueue().GetPrintCapabilities().PageMediaSizeCapability.FirstOrDefault(x => x.PageMediaSizeName == PageMedia);
                if (fp_size != null)
                {
                    // A5_H swaps width and height, giving a landscape A5 page; A5_V and the A4
                    // types keep portrait.
                    if (PrtPapeType == ResultPrintPaperType.TypeA5_H)
                    {
                        doc.PageHeight = (double)fp_size.Width;
                        doc.PageWidth = (double)fp_size.Height;
                    }
                    else
                    {
                        doc.PageHeight = (double)fp_size.Height;
                        doc.PageWidth = (double)fp_size.Width;
                    }
                }

                // Without a renderer, the document shows only what its bindings produce. Arrow
                // calls Render and other show types call RenderSharp, matching the template choice
                // above.
                if (renderer != null)
                {
                    if (PrtResultShowType == ResultShowType.TypeArrow)
                    {
                        renderer.Render(doc, data, PrtPapeType, PrtResultClinicalShowType, Language);
                    }
                    else
                    {
                        renderer.RenderSharp(doc, data, PrtPapeType, PrtResultClinicalShowType, Language);
                    }
                }
                return doc;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintPreviewWindow.LoadDocumentAndRender() Exception：", ex);
                return null;
            }
        }

        /// <summary>
        /// Order matters here: the settings are stored in the static fields before
        /// LoadDocumentAndRender reads them. Any exception is logged, and the window still opens
        /// with whatever was set up before the failure.
        /// </summary>
        public PrintPreviewWindow(object data, IDocumentRenderer renderer = null)
        {
            try
            {
                InitializeComponent();
                m_data = data;

                // The first system info value is compared to the Chinese word for English. A
                // missing value gives null, which does not match, so the language becomes 0.
                string LanguageStr = m_db.GetSysInfo(11, 1, 0).FirstOrDefault();
                if ("英文".Equals(LanguageStr))
                {
                    m_PrtLanguage = 1;
                }
                else
                {
                    m_PrtLanguage = 0;
                }

                PrtPapeType = m_db.GetReportPapreTypeSelect();
                PrtResultShowType = m_db.GetRptItemTipsTypeSelect();
                PrtResultClinicalShowType = m_db.GetReportClinicalShowTypeSelect();
                m_doc = LoadDocumentAndRender(data, renderer, PrtResultShowType, m_PrtLanguage);
                // Queued at ApplicationIdle so the XPS conversion runs after the constructor
                // returns and after higher-priority dispatcher work such as layout, when docViewer
                // already exists.
                Dispatcher.BeginInvoke(new LoadXpsMethod(this.LoadXps), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintPreviewWindow.PrintPreviewWindow() Exception：", ex);
            }
        }

        private delegate void LoadXpsMethod();

        /// <summary>
        /// Paginates m_doc into fixed pages through an XPS package that lives only in memory, then
        /// shows those pages in docViewer.
        /// </summary>
        public void LoadXps()
        {
            try
            {
                var xpsPackage = Package.Open(new System.IO.MemoryStream(), System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                var packageUri = new Uri("pack://InMemoryDocument.xps");
                // The URI is fixed, so a package left by an earlier preview is removed first;
                // PackageStore.AddPackage throws when the URI is already registered.
                PackageStore.RemovePackage(packageUri);
                PackageStore.AddPackage(packageUri, xpsPackage);

                // The XpsDocument is opened on the registered package under the same URI, which
                // ties it to that PackageStore entry.
                XpsDocument xpsDoc = new XpsDocument(xpsPackage, System.IO.Packaging.CompressionOption.Fast, packageUri.AbsoluteUri);
                XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(xpsDoc);
                // Writing through the DocumentPaginator lays out the flow document using the
                // PageWidth, PageHeight and PagePadding set in LoadDocumentAndRender.
                xw.Write(((IDocumentPaginatorSource)m_doc).DocumentPaginator);

                docViewer.Document = xpsDoc.GetFixedDocumentSequence();
                xpsDoc.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError("PrintPreviewWindow.LoadXps() Exception：", ex);
            }
        }

        /// <summary>
        /// Drops the viewer reference and forces a garbage collection on close. The in-memory
        /// package stays registered in PackageStore until the next LoadXps removes it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            docViewer = null;
            GC.Collect();
        }
    }
}
