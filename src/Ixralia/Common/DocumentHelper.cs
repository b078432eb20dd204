using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Ixralia.Common
{
    /// <summary>
    /// Word (.docx, DocumentFormat.OpenXml) and PDF (PdfSharpCore) documents of a title and rows of
    /// cells, with a diagonal watermark text when one is given
    /// </summary>
    public static class DocumentHelper
    {
        /// <summary>The font of PDF text, one the machine has</summary>
        public static string PdfFont = "AR PL SungtiL GB";

        /// <summary>A new file path with the extension under the temp folder</summary>
        public static string TempFile(string extension)
        {
            // CreateDirectory does nothing when the folder already exists, so every call can make
            // sure of it.
            string dir = Path.Combine(Path.GetTempPath(), "ixralia-export");
            Directory.CreateDirectory(dir);
            // A new GUID per file, so files never overwrite each other. Nothing here removes them.
            return Path.Combine(dir, Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>Writes a .docx: the title, then a table of the rows; gives the path</summary>
        public static string Word(string path, string title, IEnumerable<string[]> rows, string watermark = null)
        {
            using (var doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                var main = doc.AddMainDocumentPart();
                // FontSize is in half-points: "32" is 16 pt.
                var body = new Body(new Paragraph(new ParagraphProperties(new Justification { Val = JustificationValues.Center }),
                    new Run(new RunProperties(new Bold(), new FontSize { Val = "32" }), new Text(title ?? ""))));
                // Border size is in eighths of a point: 4 is half a point. Only inside borders are
                // set, not outer ones.
                var borders = new TableBorders(new InsideHorizontalBorder { Val = BorderValues.Single, Size = 4 }, new InsideVerticalBorder { Val = BorderValues.Single, Size = 4 });
                var rowList = rows.ToList();
                // Pct width is in fiftieths of a percent: 5000 is the full width. The grid has as
                // many columns as the widest row, and 1 when there are no rows.
                var table = new Table(new TableProperties(new TableWidth { Type = TableWidthUnitValues.Pct, Width = "5000" }, borders),
                    new TableGrid(Enumerable.Range(0, rowList.Select(r => r.Length).DefaultIfEmpty(1).Max()).Select(i => new GridColumn())));
                foreach (var row in rowList)
                    table.Append(new TableRow(row.Select(c => new TableCell(new Paragraph(new Run(new Text(c ?? "") { Space = SpaceProcessingModeValues.Preserve }))))));
                body.Append(table);
                var section = new SectionProperties();
                if (!string.IsNullOrEmpty(watermark))
                {
                    var header = main.AddNewPart<HeaderPart>();
                    // The watermark is XML-escaped before going into the raw VML, so quotes, < and
                    // & in it cannot break the header markup.
                    header.Header = new Header("<w:hdr xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:v=\"urn:schemas-microsoft-com:vml\"><w:p><w:r><w:pict>" +
                        "<v:shape type=\"#_x0000_t136\" style=\"position:absolute;width:415pt;height:103pt;rotation:315;z-index:-1;mso-position-horizontal:center;mso-position-vertical:center\" fillcolor=\"silver\" stroked=\"f\">" +
                        "<v:fill opacity=\".5\"/><v:textpath style=\"font-family:&quot;SimSun&quot;;font-size:1pt\" string=\"" + System.Security.SecurityElement.Escape(watermark) + "\"/></v:shape></w:pict></w:r></w:p></w:hdr>");
                    // The header shows only through this reference in the section properties,
                    // which are appended after the table.
                    section.Append(new HeaderReference { Type = HeaderFooterValues.Default, Id = main.GetIdOfPart(header) });
                }
                body.Append(section);
                main.Document = new Document(body);
                main.Document.Save();
            }
            return path;
        }

        /// <summary>Writes a PDF: the title, then the rows as lines of columns, pages as needed; gives the path</summary>
        public static string Pdf(string path, string title, IEnumerable<string[]> rows, string watermark = null)
        {
            using (var pdf = new PdfDocument())
            {
                pdf.Info.Title = title ?? "";
                var titleFont = new XFont(PdfFont, 16, XFontStyle.Bold);
                var font = new XFont(PdfFont, 10);
                PdfPage page = null;
                XGraphics gfx = null;
                double y = 0;
                // Runs for the first page and for every page break. It disposes the previous
                // page's graphics and redraws the watermark, resetting y to the top margin.
                Action newPage = () =>
                {
                    gfx?.Dispose();
                    page = pdf.AddPage();
                    gfx = XGraphics.FromPdfPage(page);
                    if (!string.IsNullOrEmpty(watermark))
                    {
                        var state = gfx.Save();
                        // Rotated about the page centre. Drawn before any row, so the text lies
                        // under the content.
                        gfx.RotateAtTransform(-45, new XPoint(page.Width / 2, page.Height / 2));
                        // Alpha 60 of 255 gives a light, see-through grey.
                        gfx.DrawString(watermark, new XFont(PdfFont, 60), new XSolidBrush(XColor.FromArgb(60, 128, 128, 128)),
                            new XRect(0, 0, page.Width, page.Height), XStringFormats.Center);
                        // Restored so that the rows that follow are drawn unrotated.
                        gfx.Restore(state);
                    }
                    y = 50;
                };
                newPage();
                gfx.DrawString(title ?? "", titleFont, XBrushes.Black, new XRect(40, y, page.Width - 80, 24), XStringFormats.TopCenter);
                // The title box is 24 high, plus a 12-point gap.
                y += 36;
                foreach (var row in rows)
                {
                    // Checked before each row: a new page starts once y is within 50 points of the
                    // bottom. The title is not repeated there.
                    if (y > page.Height - 50)
                        newPage();
                    // Each row splits the width evenly by its own cell count, so a 600-point page
                    // with 4 cells gives 130 points per cell. Max avoids dividing by zero on an
                    // empty row.
                    double width = (page.Width - 80) / Math.Max(1, row.Length);
                    for (int i = 0; i < row.Length; i++)
                        gfx.DrawString(row[i] ?? "", font, XBrushes.Black, new XRect(40 + i * width, y, width - 4, 14), XStringFormats.TopLeft);
                    gfx.DrawLine(XPens.LightGray, 40, y + 16, page.Width - 40, y + 16);
                    y += 20;
                }
                // The last page's graphics are disposed before the document is saved.
                gfx.Dispose();
                pdf.Save(path);
            }
            return path;
        }
    }
}
