using System.IO;

namespace DorreVan.Common.Utility
{
	/// <summary>
	/// Summary description for Folder.
	/// </summary>
	public class Folder
	{
        #region constructors
        public Folder()
		{
		}
        #endregion

        #region methods
        /// <summary>
        /// Support cross drive copy and overwrite
        /// <para>if target folder is not exist, when create it.</para>
        /// </summary>
        /// <param name="sourceFolder">The folder whose sub folders and files are copied to the target folder.</param>
        /// <param name="targetFolder">if not end with '\', automatically added.</param>
        public void CopyFolder(string sourceFolder, string targetFolder)
        {
            if (targetFolder[targetFolder.Length - 1] != Path.DirectorySeparatorChar)
                targetFolder += Path.DirectorySeparatorChar;
            if (!Directory.Exists(targetFolder))
                Directory.CreateDirectory(targetFolder);
        
            string[] fileEntries = Directory.GetFileSystemEntries(sourceFolder);
            foreach (string fileEntry in fileEntries)
            {
                if (Directory.Exists(fileEntry))//sub folder
                    CopyFolder(fileEntry, targetFolder + Path.GetFileName(fileEntry));
                else
                    File.Copy(fileEntry, targetFolder + Path.GetFileName(fileEntry), true);//overwrite
             }
        }
        #endregion
        
    }
}
