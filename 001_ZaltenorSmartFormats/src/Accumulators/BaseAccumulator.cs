using System;
using Zaltenor.Toys;
using System.IO;

namespace Zaltenor.SmartFormats.Accumulators
{

	/// <summary>
	/// Base Accumulator class
	/// </summary>
  internal class BaseAccumulator : IAccumulator, IDisposable
	{
    #region IAccumulator members

    /// <summary>
    /// SetExtension runs from the base constructor, before any derived constructor body, so
    /// overrides must not depend on derived fields.
    /// </summary>
    public BaseAccumulator(AccumulatorFilesInfo accumFilesInfo)
		{
            this.accumFilesInfo = accumFilesInfo;
            SetExtension();
		}

    public string CurrentFile
    {
      get
      {
        return currentFile;
      }
    }

    protected virtual void SetExtension()
    {
    }

    /// <summary>
    /// True until the first append and again after Dispose.
    /// </summary>
    public bool IsEmpty
    {
      get { return currentFile == null; }
    }

    public PropertyStorage Properties
    {
      get { return _props; }
      set { _props = value; }
    }

    /// <summary>
    /// Add data  to current accumulator
    /// </summary>
    /// <param name="data">Data to add</param>
	public void Append(IConvData data)
	{
        string fileToDelete = null;

        try
        {
            string source;

            // Memory-held data is saved to a temporary file so that AppendFile always receives a
            // path; that copy is deleted afterwards.
            if ((data.Status & ConvDataState.Memory) != 0)
            {
                if (string.IsNullOrEmpty(tmpFolder))
                {
                    tmpFolder = TempFolder.CreateFolder();
                }
                source = Path.Combine(tmpFolder, Path.GetRandomFileName() + ext);
                data.Save(source);
                fileToDelete = source;
            }
            else
            {
                source = data.FileName;
            }
            AppendFile(source);
        }
        finally
        {
            if (!string.IsNullOrEmpty(fileToDelete))
            {
                try
                {
                    File.Delete(fileToDelete);
                }
                catch
                {
                }
            }
        }
	}
	/// <summary>
    /// Create new file in accumulator from file  <paramref name="fname"/>
    /// </summary>
    /// <param name="fname">File to add</param>
    public void AppendFile(string fname)
    {
        // The temporary folder is created lazily, so an accumulator that is never appended to
        // creates no folder.
        if (string.IsNullOrEmpty(tmpFolder))
        {
            tmpFolder = TempFolder.CreateFolder();
        }

        String newPathName = null;

        try
        {
            newPathName = Path.Combine(tmpFolder, Path.GetRandomFileName() + ext);
            // The first file is copied in rather than referenced, so the caller may delete its
            // source.
            if (string.IsNullOrEmpty(currentFile))
            {
                File.Copy(fname, newPathName, true);
                currentFile = newPathName;
                // Clearing the path keeps the finally block from deleting the new current file.
                newPathName = null; // do not delete
            }
            else
            {
                // doMerge may set dst to null to keep the file it produced; whatever path remains
                // in dst is deleted.
                doMerge(ref newPathName, fname);
            }
        }
        finally
        {
            // lets delete temp file...
            if (!string.IsNullOrEmpty(newPathName))
            {
                try
                {
                    File.Delete(newPathName);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Save current file to disk
    /// </summary>
    /// <param name="pathToFile">Path on disk</param>
    public virtual void Save(string pathToFile)
    {
        // Throws when nothing has been appended, because currentFile is null then.
        File.Copy( currentFile, pathToFile, true);
    }

    #endregion

    #region IDisposable members
    private void Dispose(bool disposing)
    {
      if (!disposed)
      {
        try
        {
          // Deleting the folder removes every accumulated file; failures are traced, not thrown.
          Directory.Delete(tmpFolder, true);
        }
        catch(Exception e)
        {
          Tracer.TraceException(e);
        }
        finally
        {
          tmpFolder = null;
          currentFile = null;
        }  
      }
      // Set even after a failed delete, so a second Dispose call does nothing.
      disposed = true;
    }


    public virtual void Dispose()
    {
      Dispose(true);
    }
    #endregion

    #region Virtual methods

    /// <summary>
    /// Merge data from  file  <paramref name="fname"/> to the current file creating result in  file <paramref name="dst"/> 
    /// Method is called when the current file is not empty.
    /// In the case Accumulator can not merge types of files passed, ArgumentOutOfRangeException 
    /// error should be throw, Accumulator should be responsible then to detect such a case.
    /// </summary>
    /// <param name="dst">Path to created <paramref name="dst"/></param>
    /// <param name="fname">Path to file being added</param>
    protected virtual void doMerge(ref string dst, string fname)
    {
    }

    /// <summary>
    /// Merge contents of two files and place the result into third one
    /// </summary>
    /// <param name="fname1">First file name</param>
    /// <param name="fname2">Second file name</param>
    /// <param name="resultName">File name of result</param>
    public virtual void Combine(string fname1, string fname2, string resultName)
    {
    }


    #endregion

    #region Implementation
    private PropertyStorage _props = new PropertyStorage();
    /// <summary> Temp folder where all file  are created </summary>
    /// <remarks> Files are deleted when Accumulator is disposing</remarks>
    private string tmpFolder;
    /// <summary> Current  file passed to user </summary>
    protected string currentFile;
    /// <summary> File extension used in merges </summary>
    protected string ext;
    /// <summary>If not null, contains information about sources files (multimerge is not supported otherwise)</summary>
    protected AccumulatorFilesInfo accumFilesInfo;
    private bool disposed;
    #endregion
  }
}
