using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;

namespace Ixralia.Common.Utility
{
    /// <summary>Excel files (ClosedXML)</summary>
    public static class ExcelHelper
    {
        /// <summary>An xlsx file: the headers, then the rows</summary>
        public static byte[] ToXlsx(string sheetName, IList<string> headers, IEnumerable<IList<object>> rows)
        {
            using (var book = new XLWorkbook())
            using (var stream = new MemoryStream())
            {
                var sheet = book.Worksheets.Add(sheetName);
                // Cells are 1-based: headers fill row 1 and data starts at row 2.
                for (int c = 0; c < headers.Count; c++)
                    sheet.Cell(1, c + 1).Value = headers[c];
                int r = 2;
                foreach (var row in rows)
                {
                    // Rows are written as given; a row longer or shorter than the headers is not
                    // checked.
                    for (int c = 0; c < row.Count; c++)
                        sheet.Cell(r, c + 1).Value = row[c];
                    r++;
                }
                book.SaveAs(stream);
                // The bytes are taken after SaveAs has written the whole book to the stream.
                return stream.ToArray();
            }
        }
    }
}
