using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Belnelia.SupplyChain.DotNet.Util.Properties;
using Microsoft.Office.Interop.Excel;

namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// class that abstracts excel files  from a folder and allows you to work with it as 
    /// if it were an virturual file system
    /// </summary>
    public class IsoStorage
    {
        /// <summary>
        /// Copy acts on UserCopy, TemplateCopy and TemplateOpen. Open acts on TemplateOpen and
        /// UserOpen. Other values make Copy return false and Open return an empty string.
        /// </summary>
        public enum SourceAction
        {
            Unknown = 0,
            UserCopy,
            TemplateCopy,
            TemplateOpen,
            UserOpen
        }

        /// <summary>
        /// Machine-scoped store for this assembly, shared by every user of the machine.
        /// </summary>
        private IsolatedStorageFile isf;

        /// <summary>
        /// primary path to the pimsui db that is encoded with MD5
        /// </summary>
        private string ModelPathEncoded{get; set;}

        /// <summary>
        /// absolute path for the analytic excel files which remain in a path.  Most of the files modified by the user this just read-only so user cant change these files
        /// </summary>
        private string AnalyticsPath{get; set;}

        /// <summary>
        /// flag indicating whether to use both paths, the encoded and not encoded paths
        /// </summary>
        private bool IsPathAbsolute{get; set;}
        /// <summary>
        /// static name of the temp directory used for the analytic files.  Files defined the analytics path are copied to this directory.
        /// </summary>
        private string TempDir
        {
            get { return "Temp"; }
        }

        /// <summary>
        /// unencoded root path for pimsui database path
        /// </summary>
        private string IsolatedStorageRoot { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="modelPath">path of the model whose files are stored</param>
        /// <param name="analyticsPath">path of the analytic template files</param>
        /// <param name="isAbsolute">whether the files are listed from the analytics path</param>
        public IsoStorage(string modelPath, string analyticsPath, bool isAbsolute)
        {
            isf = IsolatedStorageFile.GetMachineStoreForAssembly();
            IsPathAbsolute = isAbsolute;
            AnalyticsPath = analyticsPath;
            // Each model gets its own store directory named by the hash of its path, 32 hex
            // characters.
            ModelPathEncoded = MD5Hash(modelPath);
            //next line is just to set the context of the virtual file system for all other references after.
            //this just sets a context root.
            if (!isAbsolute && !IsoDirectoryExists(ModelPathEncoded))
                isf.CreateDirectory(ModelPathEncoded);
            // The Temp directory is created in both modes, unlike the model directory.
            if(!IsoDirectoryExists(TempDir))
                isf.CreateDirectory(TempDir);
            // If neither non-public property exists on the runtime in use, pi is null and the
            // constructor throws.
            PropertyInfo pi = isf.GetType().GetProperty("RootDirectory", BindingFlags.NonPublic | BindingFlags.Instance)
                ?? isf.GetType().GetProperty("Root", BindingFlags.NonPublic | BindingFlags.Instance);  //Mono names it Root
            // The real folder on disk. File.Exists, Excel monikers and Process.Start need it
            // because they cannot see into the store.
            IsolatedStorageRoot = pi.GetValue(isf, null).ToString();  //get the directory wheere virtual file system root unencoded.
        }

        /// <summary>
        /// Hash the string filename and output an MD5 hashed filename
        /// </summary>
        /// <param name="clearText"> is the filename which should include the path </param>
        /// <returns></returns>
        private string MD5Hash(string clearText)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // The bytes hashed depend on the runtime's default encoding, so the same path gives
            // the same directory only under the same encoding.
            byte[] b = Encoding.Default.GetBytes(clearText);
            return BitConverter.ToString(md5.ComputeHash(b)).Replace("-", "");
        }


        /********* this is just a helper function to fix an peculiarity with iso storage in windows!! ****/
        /// <summary>
        /// Just a function to determin any iso storage file
        /// </summary>
        /// <returns></returns>
        public bool SeedIsoStorage()
        {
            // The result is discarded; only the call matters here.
            isf.GetDirectoryNames("*");
            // Creates the model directory even when the instance was built with isAbsolute set.
            isf.CreateDirectory(ModelPathEncoded);
            // The return value is ignored, so this method always returns true.
            this.SaveFile("Test.xlsx");
            return true;
        }
        /// <summary>
        /// save binary data to iso 
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool SaveFile(string filename)
        {
            try
            {
                // FileMode.Create overwrites any existing file with this name. The content is
                // fixed text, not a workbook.
                IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(Path.Combine(ModelPathEncoded,filename), FileMode.Create, this.isf);
                byte[] data = Encoding.GetEncoding("utf-8").GetBytes("TEST DATA");
                isfs.Write(data, 0, data.Length);
                isfs.Close();
            }
            catch (Exception) 
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Template actions read from AnalyticsPath on disk, and UserCopy reads from the model
        /// directory in the store. The target always goes into the model directory and is
        /// overwritten if present.
        /// </summary>
        public bool Copy(string sourcePathFileName, string targetPathFileName, SourceAction copyAction)
        {
            BinaryReader br = null;
            IsolatedStorageFileStream fsOut = null;
            try
            {
                if (copyAction == SourceAction.TemplateCopy)
                {
                    br = new BinaryReader(new FileStream(Path.Combine(AnalyticsPath, sourcePathFileName), FileMode.Open));
                    fsOut = new IsolatedStorageFileStream(Path.Combine(ModelPathEncoded, targetPathFileName), FileMode.Create, isf);

                }
                else if (copyAction == SourceAction.TemplateOpen)
                {
                    br = new BinaryReader(new FileStream(Path.Combine(AnalyticsPath, sourcePathFileName), FileMode.Open));
                    fsOut = new IsolatedStorageFileStream(Path.Combine(ModelPathEncoded, targetPathFileName), FileMode.Create, isf);
                }
                else if(copyAction == SourceAction.UserCopy)
                {
                    IsolatedStorageFileStream fsIn = new IsolatedStorageFileStream(Path.Combine(ModelPathEncoded, sourcePathFileName), FileMode.Open, isf);
                    br = new BinaryReader(fsIn);
                    fsOut = new IsolatedStorageFileStream(Path.Combine(ModelPathEncoded, targetPathFileName), FileMode.Create, isf);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                // Only the reader can be open at this point, because a failure opening the output
                // leaves fsOut null.
                if (br != null)
                    br.Close();
               MessageBox.Show(exc.Message,"PIMS");
                return false;
            }

            try
            {
                // The copy moves 512 bytes at a time with a shorter last piece. For 1300 bytes it
                // writes 512, 512 and 276 as size falls to 788, 276 and -236. A 0-byte source
                // writes nothing and still creates an empty target.
                bool done = false;
                long size = br.BaseStream.Length;
                int chunk = 512;
                while (!done)
                {
                    if (size < 512)
                    {
                        chunk = Convert.ToInt32(size);
                        fsOut.Write(br.ReadBytes(chunk), 0, chunk);
                    }
                    else
                        fsOut.Write(br.ReadBytes(chunk), 0, chunk);
                    size -= 512;
                    if (size <= 0)
                        done = true;
                }
            }
            finally
            {
                br.Close();
                fsOut.Close();
            }
            // Confirms only that the target exists, not that its contents match.
            return isf.FileExists(Path.Combine(ModelPathEncoded, targetPathFileName));    //this is to verify that the copy actually worked
        }

        /// <summary>
        /// take a file and make a copy from one path to another with a new name
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="targetFileName"></param>
        /// <param name="strDir"></param>
        /// <returns></returns>
        public bool Copy(string sourceFileName, string targetFileName, string strDir)
        {
            // A null owner lets the message boxes show without a parent window.
            IWin32Window impl = null;
            return Copy(sourceFileName, targetFileName, strDir, impl);
        }

        /// <summary>
        /// take a file and make a copy from one path to another with a new name
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="targetFileName"></param>
        /// <param name="strDir"></param>
        /// <param name="HwndOwner"></param>
        /// <returns></returns>
        public bool Copy(string sourceFileName, string targetFileName, string strDir, IWin32Window HwndOwner)
        {
            // Works on plain disk files, source and target both in strDir, not in the store.
            FileStream fsIn = null;
            BinaryReader br = null;
            FileStream fsOut = null;
            try
            {
                //  Open the input file
                fsIn = new FileStream(Path.Combine(strDir, sourceFileName), FileMode.Open);
            }
            catch (IOException exc) //catch I/O Errors
            {
                string message = Resources.ResourceManager.GetString("CloseFile");
                // Retry calls this method again with the same arguments. Each retry adds a stack
                // frame until the open succeeds or the user cancels.
                if (MessageBox.Show(HwndOwner, exc.Message + "\r\n" + message, "PIMS", MessageBoxButtons.RetryCancel) == DialogResult.Retry)
                    return Copy(sourceFileName, targetFileName, strDir, HwndOwner);
                return false;
            }
            catch (Exception exc)
            {
                MessageBox.Show(HwndOwner, exc.Message, "PIMS");
                return false;
            }
            try
            {
                //  Open the output file
                fsOut = new FileStream(Path.Combine(strDir, targetFileName), FileMode.Create);
                br = new BinaryReader(fsIn);
            }
            catch (IOException exc)  //catch I/O Errors
            {
                // The input is closed first so a retry can open it again.
                fsIn.Close();
                string message = Resources.ResourceManager.GetString("CloseFile");
                if (MessageBox.Show(HwndOwner, exc.Message + "\r\n" + message, "PIMS", MessageBoxButtons.RetryCancel) == DialogResult.Retry)
                    return Copy(sourceFileName, targetFileName, strDir, HwndOwner);
                return false;
            }
            catch (Exception exc)
            {
                fsIn.Close();
                MessageBox.Show(HwndOwner, exc.Message, "PIMS");
                return false;
            }
            try
            {
                bool done = false;
                long size = br.BaseStream.Length;
                int chunk = 512;
                while (!done)
                {
                    if (size < 512)
                    {
                        chunk = Convert.ToInt32(size);
                        fsOut.Write(br.ReadBytes(chunk), 0, chunk);
                    }
                    else
                        fsOut.Write(br.ReadBytes(chunk), 0, chunk);
                    size -= 512;
                    if (size <= 0)
                        done = true;
                }
            }
            finally
            {
                br.Close();
                fsOut.Close();
            }
            return File.Exists(Path.Combine(strDir, targetFileName)); //just to make sure the target file was moved over.
        }

        /// <summary>
        /// remove this file
        /// </summary>
        /// <param name="targetPathFileName"></param>
        /// <returns></returns>
        public bool Delete(string targetPathFileName)
        {
            // Success is judged by FileExists, which lists AnalyticsPath when IsPathAbsolute is
            // set, so the check depends on the mode.
            bool ret = false;
            string targetPath = Path.Combine(ModelPathEncoded, targetPathFileName);
            try
            {
                isf.DeleteFile(targetPath);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "PIMS");   
                return false;
            } 
            if (!this.FileExists(targetPathFileName))
            {
                ret = true;
            }
            return ret;
        }


        /// <summary>
        /// rename the pathfilename
        /// </summary>
        /// <param name="sourcePathFileName"></param>
        /// <param name="targetPathFileName"></param>
        /// <returns></returns>
        public bool Rename(string sourcePathFileName, string targetPathFileName)
        {
            // A rename is a copy followed by a delete. If the delete fails, both names remain and
            // false is returned.
            bool ret = Copy(sourcePathFileName, targetPathFileName, SourceAction.UserCopy); 
            if(ret) 
                ret = Delete(sourcePathFileName);
            return ret;
        }

        /// <summary>
        /// Open the excel file by opening a copy of the file for the user.  the file is internally renamed so 
        /// when the user opens an identically named file a new filename will be created.
        /// the file name is MyWhatIf1.xlsx renaming the 1...n until a name is determined to 
        /// make sure the user has the file open.  The file is also explictly opened through excel
        /// </summary>
        /// <param name="targetPathFileName"></param>
        /// <param name="openAction"></param>
        public string Open(string targetPathFileName, SourceAction openAction)
        {
            string path = "";
            string prefix;
            string modifiedPathFileName = "";
            if (openAction == SourceAction.TemplateOpen)
            {
                // "My" is added unless already present. For "WhatIf.xlsx", when MyWhatIf1.xlsx
                // exists but MyWhatIf2.xlsx does not, the name becomes "MyWhatIf2.xlsx".
                prefix = (targetPathFileName.StartsWith("My") ? "" : "My");
                string increment = this.GetIncrement( prefix + targetPathFileName);
                modifiedPathFileName = prefix + Path.GetFileNameWithoutExtension(targetPathFileName) + increment + Path.GetExtension(targetPathFileName);

                string storePathFileName = Path.Combine(ModelPathEncoded, modifiedPathFileName);
                // Disk path, so the wait loop and Excel below can reach the file.
                path = Path.Combine(IsolatedStorageRoot, storePathFileName);
                // Copy combines AnalyticsPath again. Path.Combine returns a rooted second argument
                // unchanged, so this resolves to the same file when AnalyticsPath is rooted. The
                // copy result is not checked; the wait below decides.
                this.Copy(Path.Combine(AnalyticsPath, targetPathFileName), modifiedPathFileName, openAction);
            }
            else if (openAction == SourceAction.UserOpen)
            {
                // since the source is the user's own file just open the file directly
                modifiedPathFileName = targetPathFileName;
                string storePathFileName = Path.Combine(ModelPathEncoded, modifiedPathFileName);
                path = Path.Combine(IsolatedStorageRoot, storePathFileName);
            }
            else
            {
                // The path stays empty, so the wait runs its full length and an empty string is
                // returned.
                modifiedPathFileName = "";
            }
            int repeat = 0;
            // Waits at most 5 × 5000 ms = 25 s, blocking the calling thread.
            while(!File.Exists(path) && repeat < 5)
            {
                repeat++;
                System.Threading.Thread.Sleep(5000);
            }
            if (!File.Exists(path))
                return "";

            // Binding a file moniker opens the workbook through COM.
            Workbook workbook = (Workbook)Marshal.BindToMoniker(path);

            foreach (WorkbookConnection wb in workbook.Connections)
            {
                int typeId = (int)wb.Type; //type id 3=database, 2=dataFeed,1=ole,7=worksheet,5=text,6=web.  could eventually type which connection to test but currently forces all connectins to test user credentials.
            }
            
            // Opens the file with the shell's handler for its extension. The returned name is
            // relative to the model directory, as Delete, Rename and CloseExcel expect.
            Process.Start(path);
            return modifiedPathFileName;
        }

        /// <summary>
        /// get an increment by going thru the directory finding the last (n-1) filename which may be a simple storage for this particular file type.
        /// an identically named increment is returned 
        /// </summary>
        /// <param name="targetPathFileName"></param>
        /// <returns></returns>
        public string GetIncrement(string targetPathFileName)
        {
            // Numbering starts at 1, and the first free number is returned. With no existing
            // numbered file the result is "1".
            int n = 1;
            string filename = Path.GetFileNameWithoutExtension( targetPathFileName); //empty file needs to be copied but is not copied 
            string extension = Path.GetExtension(targetPathFileName);
            // Checked on the real disk folder, not through the store.
            string path = Path.Combine(Path.Combine(IsolatedStorageRoot, ModelPathEncoded), filename + n.ToString() + extension);
            while (File.Exists(path))  //first filename is myWhatIf.xlsx or could be Whatif.xlsx if its not copied properly 
            {
                n = n + 1;
                path = Path.Combine(Path.Combine(IsolatedStorageRoot, ModelPathEncoded), filename + n.ToString() + extension);
            }
            return n.ToString();
        }

        /// <summary>
        /// close files that were left open
        /// </summary>
        /// <returns></returns>
        public bool CloseAnalyticsFiles()
        {
            // GetFileList returns null when its directory is missing, so an empty array stands in.
            foreach (string file in GetFileList("*.xlsx") ?? new string[0])
            {
                if (file.Substring(0, 1) != "~")  //sometimes an error file is placed in the directory, ignore those
                {
                    this.CloseExcel(Path.Combine(ModelPathEncoded, file));
                }
            }

            if (IsoDirectoryExists(this.TempDir))
            {
                // Lists every file under Temp inside the store.
                string pattern = Path.Combine(TempDir, "*");
                foreach (string file in this.isf.GetFileNames(pattern))
                {
                    if (file.Substring(0, 1) != "~")  //sometimes an error file is placed in the directory, ignore those
                    {
                        this.CloseExcel(Path.Combine(TempDir, file));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// close the file without saving changes and close excel when no workbooks remain open
        /// </summary>
        /// <param name="moniker"></param>
        /// <returns></returns>
        public bool CloseExcel(string moniker)
        {
            // Only an exact lower-case ".xlsx" extension is handled; anything else returns true at
            // once.
            if (Path.GetExtension(moniker) == ".xlsx")
            {
                /* The logic in this function closes the file without saving and closes excel */
                string path = Path.Combine(this.IsolatedStorageRoot, moniker);

                try
                {
                    Workbook workbook = (Workbook)Marshal.BindToMoniker(path);
                    // The first argument false discards unsaved changes.
                    workbook.Close(false, moniker, false);
                }
                catch (Exception)
                {
                }
                Microsoft.Office.Interop.Excel.Application App;
                try
                {
                    // Quits only the running Excel instance found here, and only when it has no
                    // workbooks left. Every failure, including no Excel running, is ignored.
                    App = (Microsoft.Office.Interop.Excel.Application)Marshal.GetActiveObject("Excel.Application");
                    if (App.Workbooks.Count == 0)
                        App.Quit(); //Closing the Instance of the application
                }
                catch (Exception)
                {
                }
                finally
                {
                    App = null;
                }
            }   
            return true;
        }

        /// <summary>
        /// returns all files in the given directory filtered by extension
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public string[] GetFileList(string filter)
        {
            string[] files = null;
            // Returns null, not an empty array, when the directory to list does not exist.
            if (this.IsPathAbsolute)
            {
                if (new DirectoryInfo(AnalyticsPath).Exists)
                {
                    files = Directory.GetFiles(AnalyticsPath);
                    for (int i = 0; i < files.Length; i++)
                    {
                        // Bare names, so they compare directly with the file names FileExists
                        // receives.
                        files[i] = Path.GetFileName(files[i]);
                    }
                }

            }
            else if(IsoDirectoryExists(this.ModelPathEncoded))
            {
                string pattern = Path.Combine(ModelPathEncoded, "*");
                files = isf.GetFileNames(pattern);
            }
            return files;
        }

        public bool IsoDirectoryExists(string directoryName)
        {
            // Passing a directory name returns it when present, so one or more entries means it
            // exists.
            if (isf.GetDirectoryNames(directoryName).Length >= 1)
            {
                return true;
            }
            return false;
        }


        public bool FileExists(string filename)
        {
            // Exact, case-sensitive match against the bare file names of the current mode.
            return ((GetFileList("") ?? new string[0]).Contains(filename));
        }

        public void FilewatcherMonitor(string pathFileName)
        {
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Filter = "*.xlsx";
            watcher.Path = pathFileName;
            watcher.Deleted += new System.IO.FileSystemEventHandler(this.FileWatcher_Deleted);
            watcher.Created += new System.IO.FileSystemEventHandler(this.FileWatcher_Created);
            watcher.Changed += new System.IO.FileSystemEventHandler(this.FileWatcher_Changed);
        }
        private void FileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
        }

        private void FileWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
        }

        private void FileWatcher_Created(object sender, FileSystemEventArgs e)
        {
        }
    }
}
