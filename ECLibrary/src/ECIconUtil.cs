using System.Drawing;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>Icons of files on this machine.</summary>
    public class ECIconUtil
    {
        /// <summary>The icon Windows shows for the file at <paramref name="path"/>.</summary>
        public Icon GetAssociatedFileIcon(string path)
        {
            return Icon.ExtractAssociatedIcon(path);
        }
    }
}
