// Stand-in for Excel's interop types (Microsoft.Office.Interop.Excel). Excel is a host program and no
// registry serves its interop assembly, so this holds only the members the library calls. A workbook is a
// list of sheets and a sheet holds the bytes of the file it was opened from, so that a conversion really
// carries the source sheet into the new workbook and the saved file.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks();
        }

        public bool DisplayAlerts { get; set; }

        public string Version
        {
            get { return "16.0"; }
        }

        public Workbooks Workbooks { get; private set; }

        public void Quit()
        {
            Workbooks.CloseAll();
        }
    }

    public class Workbooks
    {
        private readonly List<Workbook> open = new List<Workbook>();

        public int Count
        {
            get { return open.Count; }
        }

        /// <summary>
        /// opens the file as a workbook whose one sheet is the file's content
        /// </summary>
        public Workbook Open(string filename)
        {
            return Add(File.ReadAllBytes(filename));
        }

        /// <summary>
        /// a new workbook with one empty sheet
        /// </summary>
        public Workbook Add()
        {
            return Add(new byte[0]);
        }

        private Workbook Add(byte[] sheetContent)
        {
            Workbook workbook = new Workbook(this);
            workbook.Worksheets.Insert(0, new Worksheet(workbook, sheetContent));
            open.Add(workbook);
            return workbook;
        }

        internal void Remove(Workbook workbook)
        {
            open.Remove(workbook);
        }

        internal void CloseAll()
        {
            open.Clear();
        }
    }

    public class Workbook
    {
        private readonly Workbooks owner;

        internal Workbook(Workbooks owner)
        {
            this.owner = owner;
            Worksheets = new Sheets();
            Connections = new List<WorkbookConnection>();
        }

        public Sheets Worksheets { get; private set; }

        public List<WorkbookConnection> Connections { get; private set; }

        /// <summary>
        /// writes the content of the sheets, in order, to the file
        /// </summary>
        public void SaveCopyAs(string filename)
        {
            using (FileStream stream = new FileStream(filename, FileMode.Create))
            {
                for (int i = 1; i <= Worksheets.Count; i++)
                {
                    byte[] content = ((Worksheet)Worksheets[i]).Content;
                    stream.Write(content, 0, content.Length);
                }
            }
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            owner.Remove(this);
        }
    }

    /// <summary>
    /// the sheets of a workbook, indexed from 1
    /// </summary>
    public class Sheets
    {
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        public object this[int index]
        {
            get { return sheets[index - 1]; }
        }

        internal int Count
        {
            get { return sheets.Count; }
        }

        internal int IndexOf(Worksheet sheet)
        {
            return sheets.IndexOf(sheet);
        }

        internal void Insert(int position, Worksheet sheet)
        {
            sheets.Insert(position, sheet);
        }
    }

    public class Worksheet
    {
        private readonly Workbook parent;

        internal Worksheet(Workbook parent, byte[] content)
        {
            this.parent = parent;
            Content = content;
        }

        internal byte[] Content { get; private set; }

        /// <summary>
        /// puts a copy of this sheet before the sheet Before, or else after the sheet After, in that sheet's workbook
        /// </summary>
        public void Copy(object Before, object After)
        {
            Worksheet anchor = Before as Worksheet;
            int offset = 0;
            if (anchor == null)
            {
                anchor = (Worksheet)After;
                offset = 1;
            }
            Sheets target = anchor.parent.Worksheets;
            target.Insert(target.IndexOf(anchor) + offset, new Worksheet(anchor.parent, Content));
        }
    }

    public class WorkbookConnection
    {
        public int Type { get; set; }
    }
}
