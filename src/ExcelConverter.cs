/*
 * Converts a workbook by starting Excel through COM interop, copying the source's first worksheet
 * into a new workbook and saving that under the target name. Xls2Xlsx quits Excel on every path,
 * so each ExcelConverter serves one conversion.
 */
using Microsoft.Office.Interop.Excel;
using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace Belnelia.SupplyChain.DotNet.Util
{
    public class ExcelConverter
    {
        private Excel.Application excelApp;
        public ExcelConverter()
        {
            if (excelApp == null)
            {
                excelApp = new Excel.Application();
            }
            // Turns off Excel's dialogs so automation does not wait on a user.
            excelApp.DisplayAlerts = false;
        }

        public void Xls2Xlsx(string fromFileName, string toFileName)
        {
            // Version text such as "16.0" parses to 16. Below 12, Excel quits and nothing is
            // written.
            if((int)float.Parse(excelApp.Version) < 12)
            {
                excelApp.Quit();
                return;
            }
            Excel.Workbook xlsWorkBook = null;
            Excel.Workbook xlsxWorkBook = null;
            try
            {
                xlsWorkBook = excelApp.Workbooks.Open(fromFileName);
                Excel.Worksheet xlsWorkSheet = (Excel.Worksheet) xlsWorkBook.Worksheets[1];
                xlsxWorkBook = excelApp.Workbooks.Add();
                Excel.Worksheet xlsxWorkSheet = (Excel.Worksheet) xlsxWorkBook.Worksheets[1];

                // With Type.Missing for Before, the copy goes after the new workbook's first
                // sheet, which stays in the saved file.
                xlsWorkSheet.Copy(Type.Missing, xlsxWorkSheet);
                xlsxWorkBook.SaveCopyAs(toFileName);
            }
            finally
            {
                if (xlsWorkBook != null)
                    xlsWorkBook.Close();
                if (xlsxWorkBook != null)
                    xlsxWorkBook.Close();
                excelApp.Quit();
            }
        }
    }
}
