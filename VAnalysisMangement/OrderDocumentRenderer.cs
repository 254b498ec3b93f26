/*
 * Fills a prepared WPF FlowDocument with one case's lab results for printing. Each public method
 * loads a logo into the document's HospitalLogo image, adds one row per result item to the
 * rowsDetails row group, may add clinical-significance rows to ClinicalDetails, and writes the
 * current time into PrintTimeText. Render prints an arrow flag column. RenderSharp drops that
 * column and instead draws a three-band low/normal/high bar for each item, under a caption row.
 * Rows are only ever added, never cleared, so rendering twice into the same document repeats them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using MediInfoSysApp.Models.Results;
using MediInfoSysCommon;
using System.Windows.Media.Imaging;
using System.IO;
using VAnalysisMangement.Vanimal;

namespace VAnalysisMangement
{
    /// <summary>
    /// Apart from the logo path it keeps no state between calls, so everything a render needs comes
    /// from its arguments and the named elements of the document.
    /// </summary>
    class OrderDocumentRenderer : IDocumentRenderer
    {
        /// <summary>
        /// Fixed absolute path. Both render methods pass this same field to LoadHospitalLogo, and
        /// the existence check inside that method also reads it directly rather than its parameter.
        /// </summary>
        private readonly string m_strHospatalLogo = @"C:\ProgramData\Animal_CDMS\Logo\logo.png";//医院Logo
        /// <summary>
        /// Replaces the Source of the template's HospitalLogo image with a bitmap read from
        /// strLogoPath.
        /// </summary>
        private void LoadHospitalLogo(FlowDocument doc, string strLogoPath)
        {
            // When the file is missing the method returns before touching the image, so whatever
            // Source the template gave HospitalLogo stays in place.
            if (!File.Exists(m_strHospatalLogo))
                return;

            // The as-cast yields null if the document has no Image named HospitalLogo, and the
            // next line would then throw, so the template must supply that element.
            Image imgLogo = doc.FindName("HospitalLogo") as Image;
            imgLogo.Source = null;
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(strLogoPath, UriKind.Absolute);
            // OnLoad reads the whole file during EndInit, so the file is not held open afterwards.
            // Freeze then makes the bitmap read-only.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            bitmap.Freeze();

            imgLogo.Source = bitmap;
        }

        /// <summary>
        /// 报告打印
        /// </summary>
        /// <param name="doc">报告文本</param>
        /// <param name="data">要打印的内容</param>
        /// <param name="PageType">报告打印时纸张类型</param>
        /// <param name="ClinicalShowType">临床意义显示方式</param>
        /// <param name="Language">打印报告语言 0 中文 1 英文</param>
        public void Render(FlowDocument doc, object data,ResultPrintPaperType PageType,ResulttClinicalShowType ClinicalShowType,int Language)
        {
            LoadHospitalLogo(doc, m_strHospatalLogo);
            // Both row groups are looked up by name in the template. A missing name gives null,
            // and the first Rows.Add on it throws.
            TableRowGroup OBXGroup = doc.FindName("rowsDetails") as TableRowGroup;//检验结果
            TableRowGroup ClinicalGroup = doc.FindName("ClinicalDetails") as TableRowGroup;//临床意义

            // Becomes true at the first item flagged ↑ or ↓, not counting the five named items
            // below. For example, if only Na/K is ↑ it stays false, and TypeAbnormal mode then
            // prints no clinical section at all. Casting data to CaseInfo throws for any other
            // type.
            bool hasAbnormal = false;
            foreach (var item in ((CaseInfo)data).obxs)//判断是否有异常指标
            {
                if (item.Tip == "↓" || item.Tip == "↑")
                {
                    // These five named items never make hasAbnormal true, and the item loop below
                    // never gives them a clinical row.
                    if (item.tname == "BUN/CRE" || item.tname == "Na/K" || item.tname == "ALB/GLOB" || item.tname == "AST/ALT" || item.tname == "Ca*PHOS")
                        continue;

                    hasAbnormal = true;
                    break;
                }
            }

            // The clinical section is built only for the TypeA4_CS paper type. With any other
            // paper type ClinicalDetails receives no rows.
            if (PageType == ResultPrintPaperType.TypeA4_CS)//A4打印情况下
            {
                bool showclinic = false;
                // A ClinicalShowType other than TypeAll or TypeAbnormal leaves showclinic false,
                // so no heading is added.
                if (ClinicalShowType == ResulttClinicalShowType.TypeAll)
                {
                    showclinic = true;
                }
                else if (ClinicalShowType == ResulttClinicalShowType.TypeAbnormal)
                {
                    if (hasAbnormal)
                    {
                        showclinic = true;
                    }
                    else
                    {
                        showclinic = false;
                    }
                }
                if (showclinic)
                {
                    // The heading row is bold at size 14, and its two cells have only top and
                    // bottom borders. An empty one-cell row follows it as a spacer.
                    TableRow rowClinical_title = new TableRow();
                    rowClinical_title.FontWeight = FontWeights.Bold;
                    rowClinical_title.FontSize = 14;
                    // Language 1 gets English headings. Every other value, not just 0, gets the
                    // Chinese ones.
                    if (Language==1)
                    {
                        TableCell cell_Title = new TableCell(new Paragraph(new Run("Item")));
                        cell_Title.BorderThickness = new Thickness(0, 1, 0, 1);
                        cell_Title.BorderBrush = new SolidColorBrush(Colors.Black);
                        cell_Title.TextAlignment = TextAlignment.Left;
                        rowClinical_title.Cells.Add(cell_Title);
                        cell_Title = new TableCell(new Paragraph(new Run("Clinical Significance")));
                        cell_Title.BorderThickness = new Thickness(0, 1, 0, 1);
                        cell_Title.BorderBrush = new SolidColorBrush(Colors.Black);
                        cell_Title.TextAlignment = TextAlignment.Center;
                        rowClinical_title.Cells.Add(cell_Title);
                        ClinicalGroup.Rows.Add(rowClinical_title);

                        TableRow rowClinical_space = new TableRow();
                        cell_Title = new TableCell();
                        rowClinical_space.Cells.Add(cell_Title);
                        ClinicalGroup.Rows.Add(rowClinical_space);
                    }
                    else
                    {
                        TableCell cell_Title = new TableCell(new Paragraph(new Run("项目名称")));
                        cell_Title.BorderThickness = new Thickness(0, 1, 0, 1);
                        cell_Title.BorderBrush = new SolidColorBrush(Colors.Black);
                        cell_Title.TextAlignment = TextAlignment.Left;
                        rowClinical_title.Cells.Add(cell_Title);

                        cell_Title = new TableCell(new Paragraph(new Run("临床意义")));
                        cell_Title.BorderThickness = new Thickness(0, 1, 0, 1);
                        cell_Title.BorderBrush = new SolidColorBrush(Colors.Black);
                        cell_Title.TextAlignment = TextAlignment.Center;
                        rowClinical_title.Cells.Add(cell_Title);
                        ClinicalGroup.Rows.Add(rowClinical_title);

                        TableRow rowClinical_space = new TableRow();
                        cell_Title = new TableCell();
                        rowClinical_space.Cells.Add(cell_Title);
                        ClinicalGroup.Rows.Add(rowClinical_space);
                    }
                    
                }
            }

            // Builds one result row per item, in list order, with these columns: name, Chinese
            // name (Language 0 only), result, reference range, flag and unit.
            foreach (var item in ((CaseInfo)data).obxs)
            {
                TableRow row = new TableRow();
                TableCell cell = new TableCell(new Paragraph(new Run(item.tname)));
                cell.TextAlignment = TextAlignment.Left;
                row.Cells.Add(cell);
                // Only Language 0 adds the Chinese-name column, so Chinese rows have six cells and
                // all others five; the template's table columns must match. A Language value other
                // than 0 or 1 gets no Chinese-name column here but Chinese names in the clinical
                // rows.
                if (Language==0)
                {
                    cell = new TableCell(new Paragraph(new Run(item.chinesename)));
                    cell.TextAlignment = TextAlignment.Left;
                    row.Cells.Add(cell);
                }
                cell = new TableCell(new Paragraph(new Run(item.result)));
                cell.TextAlignment = TextAlignment.Left;
                row.Cells.Add(cell);
                cell = new TableCell(new Paragraph(new Run(item.srllimit)));
                cell.TextAlignment = TextAlignment.Left;
                row.Cells.Add(cell);
                cell = new TableCell(new Paragraph(new Run(item.Tip)));
                cell.TextAlignment = TextAlignment.Center;
                row.Cells.Add(cell);
                // Only the exact strings ↓ and ↑ recolour the whole row, blue or red. Any other
                // Tip keeps the row's default foreground.
                if (item.Tip == "↓")
                {
                    row.Foreground = new SolidColorBrush(Colors.Blue);
                }
                else if (item.Tip == "↑")
                {
                    row.Foreground = new SolidColorBrush(Colors.Red);
                }
                cell = new TableCell(new Paragraph(new Run(item.unit)));
                cell.TextAlignment = TextAlignment.Left;
                row.Cells.Add(cell);
                // The result row is added before the clinical checks, so the continue statements
                // below skip only the clinical row for that item, never its result row.
                OBXGroup.Rows.Add(row);
                if (PageType == ResultPrintPaperType.TypeA4_CS)//A4打印情况下
                {
                    // Repeats the heading decision for each item, because TypeAbnormal mode also
                    // filters individual items.
                    bool showclinic = false;
                    if (ClinicalShowType == ResulttClinicalShowType.TypeAll)
                    {
                        showclinic = true;
                    }
                    else if (ClinicalShowType == ResulttClinicalShowType.TypeAbnormal)
                    {
                        if (hasAbnormal)
                        {
                            showclinic = true;
                            // In TypeAbnormal mode with at least one abnormal item, only flagged
                            // items get a clinical row; unflagged items move on to the next item.
                            if (item.Tip == "↓" || item.Tip == "↑")
                            {
                                
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            showclinic = false;
                        }
                    }
                    if (showclinic)
                    {
                        TableRow row_clinical = new TableRow();
                        // The five named items are skipped even in TypeAll mode. The check comes
                        // after the row object is created but before it is added, so the skipped
                        // row never reaches the document.
                        if (item.tname == "BUN/CRE" || item.tname == "Na/K" || item.tname == "ALB/GLOB" || item.tname == "AST/ALT" || item.tname == "Ca*PHOS")
                            continue;
                        // English clinical rows label the item with its short name; every other
                        // Language value uses the Chinese name.
                        if (Language==1)
                        {
                            TableCell clinicalcell = new TableCell(new Paragraph(new Run(item.tname)));
                            clinicalcell.TextAlignment = TextAlignment.Left;
                            row_clinical.Cells.Add(clinicalcell);
                        }
                        else
                        {
                            TableCell clinicalcell = new TableCell(new Paragraph(new Run(item.chinesename)));
                            clinicalcell.TextAlignment = TextAlignment.Left;
                            row_clinical.Cells.Add(clinicalcell);
                        }
                        
                        
                        // The second cell holds the item's clinical text exactly as supplied.
                        TableCell clinicalcell1 = new TableCell(new Paragraph(new Run(item.clinical)));
                        clinicalcell1.TextAlignment = TextAlignment.Left;
                        row_clinical.Cells.Add(clinicalcell1);
                        ClinicalGroup.Rows.Add(row_clinical);
                    }

                }
            }
            (doc.FindName("PrintTimeText") as Run).Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }


        /// <summary>
        /// 报告打印
        /// </summary>
        /// <param name="doc">报告文本</param>
        /// <param name="data">要打印的内容</param>
        /// <param name="PageType">报告打印时纸张类型</param>
        /// <param name="ClinicalShowType">临床意义显示方式</param>
        /// <param name="Language">打印报告语言 0 中文 1 英文</param>
        public void RenderSharp(FlowDocument doc, object data, ResultPrintPaperType PageType, ResulttClinicalShowType ClinicalShowType, int Language)
        {
            // Same flow as Render, but the flag column is replaced by a caption row and a drawn
            // position bar per item, and abnormal colouring comes from where the value falls
            // against its parsed range rather than from Tip.
            LoadHospitalLogo(doc, m_strHospatalLogo);

            TableRowGroup OBXGroup = doc.FindName("rowsDetails") as TableRowGroup;//检验结果
            TableRowGroup ClinicalGroup = doc.FindName("ClinicalDetails") as TableRowGroup;//临床意义

            // Same abnormal test as Render. It still reads Tip, even though this layout prints no
            // Tip column.
            bool hasAbnormal = false;
            foreach (var item in ((CaseInfo)data).obxs)//判断是否有异常指标
            {
                if (item.Tip == "↓" || item.Tip == "↑")
                {
                    if (item.tname == "BUN/CRE" || item.tname == "Na/K" || item.tname == "ALB/GLOB" || item.tname == "AST/ALT" || item.tname == "Ca*PHOS")
                        continue;

                    hasAbnormal = true;
                    break;
                }
            }

            // Heading logic is identical to Render: only TypeA4_CS, and only for TypeAll, or for
            // TypeAbnormal when an abnormal item exists.
            if (PageType == ResultPrintPaperType.TypeA4_CS)//A4打印情况下
            {
                bool showclinic = false;
                if (ClinicalShowType == ResulttClinicalShowType.TypeAll)
                {
                    showclinic = true;
                }
                else if (ClinicalShowType == ResulttClinicalShowType.TypeAbnormal)
                {
                    if (hasAbnormal)
                    {
                        showclinic = true;
                    }
                    else
                    {
                        showclinic = false;
                    }
                }

                if (showclinic)
                {
                    TableRow rowClinical_title = new TableRow();
                    rowClinical_title.FontWeight = FontWeights.Bold;
                    rowClinical_title.FontSize = 14;
                    if (Language == 1)
                    {
                        TableCell cell_Title = new TableCell(new Paragraph(new Run("Item")));
                        cell_Title.BorderThickness = new Thickness(0, 1, 0, 1);
                        cell_Title.BorderBrush = new SolidColorBrush(Colors.Black);
                        cell_Title.TextAlignment = TextAlignment.Left;
                        rowClinical_title.Cells.Add(cell_Title);
                        cell_Title = new TableCell(new Paragraph(new Run("Clinical Significance")));
                        cell_Title.BorderThickness = new Thickness(0, 1, 0, 1);
                        cell_Title.BorderBrush = new SolidColorBrush(Colors.Black);
                        cell_Title.TextAlignment = TextAlignment.Center;
                        rowClinical_title.Cells.Add(cell_Title);
                        ClinicalGroup.Rows.Add(rowClinical_title);

                        TableRow rowClinical_space = new TableRow();
                        cell_Title = new TableCell();
                        rowClinical_space.Cells.Add(cell_Title);
                        ClinicalGroup.Rows.Add(rowClinical_space);
                    }
                    else
                    {
                        TableCell cell_Title = new TableCell(new Paragraph(new Run("项目名称")));
                        cell_Title.BorderThickness = new Thickness(0, 1, 0, 1);
                        cell_Title.BorderBrush = new SolidColorBrush(Colors.Black);
                        cell_Title.TextAlignment = TextAlignment.Left;
                        rowClinical_title.Cells.Add(cell_Title);

                        cell_Title = new TableCell(new Paragraph(new Run("临床意义")));
                        cell_Title.BorderThickness = new Thickness(0, 1, 0, 1);
                        cell_Title.BorderBrush = new SolidColorBrush(Colors.Black);
                        cell_Title.TextAlignment = TextAlignment.Center;
                        rowClinical_title.Cells.Add(cell_Title);
                        ClinicalGroup.Rows.Add(rowClinical_title);

                        TableRow rowClinical_space = new TableRow();
                        cell_Title = new TableCell();
                        rowClinical_space.Cells.Add(cell_Title);
                        ClinicalGroup.Rows.Add(rowClinical_space);
                    }

                }
            }
            // Adds one empty cell per text column (name, Chinese name for Language 0, result,
            // range, unit), so the caption cell lands above the bar column: the sixth cell in
            // Chinese, the fifth otherwise.
            TableRow rowCVal = new TableRow();
            TableCell cellCVal = new TableCell(new Paragraph());
            rowCVal.Cells.Add(cellCVal);
            if (Language == 0)
            {
                cellCVal = new TableCell(new Paragraph());
                rowCVal.Cells.Add(cellCVal);
            }
            cellCVal = new TableCell(new Paragraph());
            rowCVal.Cells.Add(cellCVal);
            cellCVal = new TableCell(new Paragraph());
            rowCVal.Cells.Add(cellCVal);
            cellCVal = new TableCell(new Paragraph());
            rowCVal.Cells.Add(cellCVal);
            // The caption is a single space-padded string that places three labels roughly over
            // the three 90-wide bands. The padding is fixed text chosen per paper type and
            // language, not derived from the bar widths.
            if (Language == 1)
            {

                if (PageType == ResultPrintPaperType.TypeA5_H || PageType == ResultPrintPaperType.TypeA5_V)
                {
                    cellCVal = new TableCell(new Paragraph(new Run("                     Low                                 Normal                                High")));
                }
                else if (PageType == ResultPrintPaperType.TypeA4)
                {
                    cellCVal = new TableCell(new Paragraph(new Run("            Low                    Normal                  High")));
                }
                else
                {
                    cellCVal = new TableCell(new Paragraph(new Run("            Low                     Normal                     High")));
                }
            }
            else
            {
                // Chinese captions have one spacing for the two A5 types and another for every
                // other paper type.
                if (PageType == ResultPrintPaperType.TypeA5_H || PageType == ResultPrintPaperType.TypeA5_V)
                {
                    cellCVal = new TableCell(new Paragraph(new Run("        低               正常               高")));
                }
                else
                {
                    cellCVal = new TableCell(new Paragraph(new Run("      低         正常          高")));
                }
            }
            rowCVal.Cells.Add(cellCVal);

            // The caption row goes in before any item row, so it is always the first row of
            // rowsDetails.
            OBXGroup.Rows.Add(rowCVal);
            foreach (var item in ((CaseInfo)data).obxs)
            {
                TableRow row = new TableRow();
                TableCell cell = new TableCell(new Paragraph(new Run(item.tname)));
                cell.TextAlignment = TextAlignment.Left;
                row.Cells.Add(cell);
                if (Language == 0)
                {
                    cell = new TableCell(new Paragraph(new Run(item.chinesename)));
                    cell.TextAlignment = TextAlignment.Left;
                    row.Cells.Add(cell);
                }
                cell = new TableCell(new Paragraph(new Run(item.result)));
                cell.TextAlignment = TextAlignment.Left;
                row.Cells.Add(cell);
                cell = new TableCell(new Paragraph(new Run(item.srllimit)));
                cell.TextAlignment = TextAlignment.Left;
                row.Cells.Add(cell);
                // Unit follows the range directly here because this layout has no Tip column.
                cell = new TableCell(new Paragraph(new Run(item.unit)));
                cell.TextAlignment = TextAlignment.Left;
                row.Cells.Add(cell);
                // Bars are drawn only for items outside the five named ones and with a non-empty
                // range. Rows skipped here end after the unit cell and keep the default colour
                // even if Tip is flagged.
                if (item.tname != "BUN/CRE" && item.tname != "Na/K" && item.tname != "ALB/GLOB" && item.tname != "AST/ALT" && item.tname != "Ca*PHOS" && item.srllimit != "")
                {
                    // The range is split at its first '-': "3.5-7.2" gives low 3.5 and high 7.2.
                    // With no '-', index_ is -1, low stays empty (parsed as 0) and Substring(0)
                    // treats the whole text as the high bound, so "10" acts as 0–10. Any bound
                    // that fails to parse is left at 0.
                    int index_ = item.srllimit.IndexOf('-');
                    string strllow = string.Empty;
                    if (index_ >= 0)
                        strllow = item.srllimit.Substring(0, index_);
                    double highval = 0;
                    double.TryParse(item.srllimit.Substring(index_ + 1), out highval);
                    double lowval = 0;
                    double.TryParse(strllow, out lowval);

                    // Only one comparison sign is stripped. ">100" becomes "100", and the marker
                    // is placed as if the value were exactly 100.
                    string absv = null;
                    if (item.result.Contains(">"))//大于,>的情况
                    {
                        absv = item.result.Replace(">", "");
                    }
                    else if(item.result.Contains("<"))//小于,<的情况
                    {
                        absv = item.result.Replace("<", "");
                    }
                    else
                    {
                        absv = item.result;
                    }
                    // A result containing "---", or one that is not a number, gets no bar cell, so
                    // that row ends after the unit column.
                    double a;
                    if (!item.result.Contains("---") && double.TryParse(absv, out a))
                    {
                        double b;
                        // The value is mapped to b on a 0..1 scale in thirds: below 1/3 is low,
                        // 1/3 to 2/3 normal, above that high. A zero lower bound, including one
                        // that failed to parse, makes the normal band span 0..high, so no
                        // non-negative value can land in the low band.
                        if (lowval == 0)//正常情况
                        {
                            if (a <= highval)
                            {
                                // For example, range 0-10 and value 5 give 5/10 = 0.5, then
                                // 0.5*0.333333 + 0.333333 = 0.5, the centre of the normal band.
                                b = a / highval;
                                b = b * 0.333333 + 0.333333;
                            }
                            else
                            {
                                // Above the range, the excess is divided by 18 times the upper
                                // bound. A value twice the limit therefore moves only 1/18 ≈ 0.056
                                // into the high band: range 0-10 and value 19 give 9/180 +
                                // 0.666666 ≈ 0.717, and the row turns red.
                                b = (a - highval) / (18 * highval);
                                b += 0.666666;
                                row.Foreground = new SolidColorBrush(Colors.Red);
                            }
                        }
                        else
                        {
                            if (a < lowval)//偏低异常
                            {
                                // Below the lower bound, the value's fraction of that bound fills
                                // the low band. Range 3.5-7.2 and value 1.75 give 0.5/3 ≈ 0.167,
                                // and the row turns blue.
                                b = a / lowval;
                                b /= 3.0;
                                row.Foreground = new SolidColorBrush(Colors.Blue);
                            }
                            else if (a <= highval)//正常情况
                            {
                                // Within the range the position is linear between the bounds.
                                // Range 3.5-7.2 and value 5.35 give 1.85/(3*3.7) ≈ 0.167, plus
                                // 0.333333, which is 0.5.
                                b = (a - lowval) / (3 * (highval - lowval));
                                b += 0.333333;
                            }
                            else//偏高异常
                            {
                                // Same scaling as the zero-lower-bound case. Range 3.5-7.2 and
                                // value 14.4 give 7.2/129.6 ≈ 0.056, so b ≈ 0.722.
                                b = (a - highval) / (18 * highval);
                                b += 0.666666;
                                row.Foreground = new SolidColorBrush(Colors.Red);
                            }
                        }

                        // Clamping to 0.96 keeps the 10-wide marker inside the 270-wide track,
                        // since 0.96*270 + 10 = 269.2. Values that produce a negative b are pinned
                        // to the left end.
                        if (b < 0)
                            b = 0;
                        else if (b > 0.96)
                            b = 0.96;

                        // Three 90x10 boxes placed side by side make a 270-wide track. Only the
                        // middle box draws all four edges, so its sides supply the two dividers at
                        // 90 and 180, and the outer boxes leave out the side they share with it.
                        Border border = new Border
                        {
                            Width = 90,
                            Height = 10,
                            BorderBrush = Brushes.Black,
                            BorderThickness = new Thickness(1, 1, 0, 1)
                        };
                        Border border1 = new Border
                        {
                            Width = 90,
                            Height = 10,
                            BorderBrush = Brushes.Black,
                            BorderThickness = new Thickness(1)
                        };
                        Border border2 = new Border
                        {
                            Width = 90,
                            Height = 10,
                            BorderBrush = Brushes.Black,
                            BorderThickness = new Thickness(0, 1, 1, 1)
                        };

                        StackPanel stackPanel = new StackPanel();
                        stackPanel.Orientation = Orientation.Horizontal;
                        stackPanel.Children.Add(border);
                        stackPanel.Children.Add(border1);
                        stackPanel.Children.Add(border2);

                        // Three 10x10 markers, blue, black and red, for the low, normal and high
                        // bands. Only one of them is used per row.
                        Border border3 = new Border
                        {
                            Width = 10,
                            Height = 10,
                            Background = Brushes.Blue,
                        };
                        Border border4 = new Border
                        {
                            Width = 10,
                            Height = 10,
                            Background = Brushes.Black,
                        };
                        Border border5 = new Border
                        {
                            Width = 10,
                            Height = 10,
                            Background = Brushes.Red,
                        };
                        // The caps keep b inside its band (0.33 < 0.333333 and 0.63 < 0.666666),
                        // so the repeated test below picks the same marker. Left positions are
                        // b*270: at most 89.1 for low and 170.1 for normal, so a normal marker
                        // ends by 180.1, at the second divider.
                        if (b < 0.333333)
                        {
                            if (b >= 0.33)
                                b = 0.33;
                            Canvas.SetLeft(border3, b * 270);
                        }
                        else if (b <= 0.666666)
                        {
                            if (b >= 0.63)
                                b = 0.63;
                            Canvas.SetLeft(border4, b * 270);
                        }
                        else
                        {
                            Canvas.SetLeft(border5, b * 270);
                        }

                        // The track is added first and the marker second, so the marker is drawn
                        // on top of the track.
                        Canvas canvas = new Canvas
                        {
                            Width = 120,
                            Height = 10
                        };
                        canvas.Children.Add(stackPanel);
                        if (b < 0.333333)
                        {
                            canvas.Children.Add(border3);
                        }
                        else if (b <= 0.666666)
                        {
                            canvas.Children.Add(border4);
                        }
                        else
                        {
                            canvas.Children.Add(border5);
                        }
                        // InlineUIContainer lets the canvas sit inside a paragraph, making the bar
                        // the content of the row's last cell.
                        cell = new TableCell(new Paragraph(new InlineUIContainer { Child = canvas }));
                        row.Cells.Add(cell);
                    }
                }
                OBXGroup.Rows.Add(row);
                // Clinical rows follow the same rules as in Render: TypeA4_CS only, flagged items
                // only in TypeAbnormal mode, and the five named items always skipped.
                if (PageType == ResultPrintPaperType.TypeA4_CS)//A4打印情况下
                {
                    bool showclinic = false;
                    if (ClinicalShowType == ResulttClinicalShowType.TypeAll)
                    {
                        showclinic = true;
                    }
                    else if (ClinicalShowType == ResulttClinicalShowType.TypeAbnormal)
                    {
                        if (hasAbnormal)
                        {
                            showclinic = true;
                            if (item.Tip == "↓" || item.Tip == "↑")
                            {

                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            showclinic = false;
                        }
                    }
                    if (showclinic)
                    {
                        TableRow row_clinical = new TableRow();
                        if (item.tname == "BUN/CRE" || item.tname == "Na/K" || item.tname == "ALB/GLOB" || item.tname == "AST/ALT" || item.tname == "Ca*PHOS")
                            continue;
                        if (Language == 1)
                        {
                            // This writes the stripped name back into the item, so the caller's
                            // CaseInfo keeps the change after rendering. The result row above
                            // already shows the name as it was before.
                            item.tname = item.tname.Replace("*", "");
                            TableCell clinicalcell = new TableCell(new Paragraph(new Run(item.tname)));
                            clinicalcell.TextAlignment = TextAlignment.Left;
                            row_clinical.Cells.Add(clinicalcell);
                        }
                        else
                        {
                            TableCell clinicalcell = new TableCell(new Paragraph(new Run(item.chinesename)));
                            clinicalcell.TextAlignment = TextAlignment.Left;
                            row_clinical.Cells.Add(clinicalcell);
                        }


                        // Unlike in Render, no alignment is set on this text cell, so it keeps the
                        // alignment it would otherwise inherit.
                        TableCell clinicalcell1 = new TableCell(new Paragraph(new Run(item.clinical)));
                        row_clinical.Cells.Add(clinicalcell1);
                        ClinicalGroup.Rows.Add(row_clinical);
                    }

                }
            }
            (doc.FindName("PrintTimeText") as Run).Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
