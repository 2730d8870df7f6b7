// Stand-in for the content finder component behind RulesEngineLib (the COM class
// ContentCollectionClass), compiled into RulesEngineLib. It reads a content file (Contents.dat)
// that is plain XML here:
//   <Contents><Content ID="…" PackageID="…" Title="…" Description="…"/>…</Contents>
// A file that another program is still writing is reported as a FileLoadException.
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace RulesEngineLib
{
    public class ContentClass : Content
    {
        public string ID { get; set; }
        public string PackageID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class ContentCollectionClass : ContentCollection
    {
        private readonly List<Content> contents = new List<Content>();

        public int Count
        {
            get { return contents.Count; }
        }

        public object this[int index]
        {
            get { return contents[index - 1]; }
        }

        public void LoadFromFile(string bstrFileName, int lFlags)
        {
            XmlDocument document = new XmlDocument();
            try
            {
                using (FileStream file = new FileStream(bstrFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    document.Load(file);
                }
            }
            catch (IOException ex)
            {
                if (ex is FileNotFoundException) throw;
                throw new FileLoadException(ex.Message, bstrFileName, ex);
            }

            contents.Clear();
            foreach (XmlElement content in document.DocumentElement.SelectNodes("Content"))
            {
                contents.Add(new ContentClass
                {
                    ID = content.GetAttribute("ID"),
                    PackageID = content.GetAttribute("PackageID"),
                    Title = content.GetAttribute("Title"),
                    Description = content.GetAttribute("Description")
                });
            }
        }
    }
}
