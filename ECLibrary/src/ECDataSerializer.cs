using System;
using System.Xml;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// Writes the experiences that are new for the user (the "What's new" category) to the file
    /// the dock's popup reads (ECConstants.ECForYouFile):
    /// &lt;ForYou updated="…"&gt;&lt;ECExperience id="…" title="…"/&gt;…&lt;/ForYou&gt;. Before the
    /// first update it is a skeleton with no experiences.
    /// </summary>
    public static class ECDataSerializer
    {
        public static void seralizeUpdateNow(string file)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("ForYou");
            root.SetAttribute("updated", ECUtil.DateTime2String(DateTime.Now));
            document.AppendChild(root);

            ECCategory whatsNew = ECData.singleton == null ? null : ECData.singleton.find(ECConstants.NewCategoryID);
            if (whatsNew != null)
            {
                foreach (ECExperience experience in whatsNew.Experiences)
                {
                    XmlElement element = document.CreateElement(ECConstants.ECEXPERIENCE_ELEMENT_NAME);
                    element.SetAttribute(ECConstants.EC_INTERNAL_DATA_ID_ATTRIBUTE_NAME, experience.Guid);
                    element.SetAttribute("title", experience.Title);
                    root.AppendChild(element);
                }
            }
            document.Save(file);
        }
    }
}
