using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// A pillar's texts and the folder of its files.
    /// </summary>
    public interface IPillarContent
    {
        /// <summary>The pillar's folder, with a closing separator.</summary>
        string PillarRoot { get; }

        /// <summary>The text under a dotted key such as "Pillar.Title"; empty when there is none.</summary>
        string GetNodeValue(string key);

        /// <summary>The text under a dotted key laid out for display: each line trimmed.</summary>
        string ContentFormatter(string key);
    }

    /// <summary>
    /// A pillar's texts, read from the XML file PillarContent.xml in the pillar's folder. A dotted
    /// key names a path of elements below the root: "Pillar.Title" is
    /// &lt;Pillar&gt;&lt;Title&gt;…&lt;/Title&gt;&lt;/Pillar&gt;.
    /// Current answers from every pillar's content given to Utilities.SetPillarContentObject, the
    /// latest first.
    /// </summary>
    public class PillarContent : IPillarContent
    {
        public const string FileName = "PillarContent.xml";

        private static readonly List<IPillarContent> pillars = new List<IPillarContent>();
        private static readonly PillarContent current = new PillarContent(null, null);

        private readonly XmlDocument document;
        private readonly string pillarRoot;

        /// <summary>
        /// The content of the pillar whose class creates it: the folder Pillars\&lt;class name&gt;
        /// beside the program, as the pillars' own pack://siteoforigin: paths name it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PillarContent()
            : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pillars", new StackFrame(1).GetMethod().DeclaringType.Name) + Path.DirectorySeparatorChar)
        {
        }

        /// <summary>The content in <paramref name="pillarRoot"/>.</summary>
        public PillarContent(string pillarRoot)
            : this(pillarRoot, new XmlDocument())
        {
            document.Load(Path.Combine(pillarRoot, FileName));
        }

        private PillarContent(string pillarRoot, XmlDocument document)
        {
            this.pillarRoot = pillarRoot;
            this.document = document;
        }

        public static IPillarContent Current
        {
            get { return current; }
        }

        public string PillarRoot
        {
            get { return pillarRoot; }
        }

        public string GetNodeValue(string key)
        {
            if (document == null)
            {
                lock (pillars)
                {
                    foreach (IPillarContent pillar in pillars)
                    {
                        string value = pillar.GetNodeValue(key);
                        if (value.Length > 0)
                        {
                            return value;
                        }
                    }
                }
                return string.Empty;
            }

            XmlNode node = document.DocumentElement;
            foreach (string name in key.Split('.'))
            {
                node = node == null ? null : node[name];
            }
            if (node == null)
            {
                return string.Empty;
            }
            // A key can name an element that holds both its own text and the elements of longer
            // keys ("Messages.NoAlerts" and "Messages.NoAlerts.Critical"): its value is its own text.
            StringBuilder text = new StringBuilder();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlCharacterData && !(child is XmlComment))
                {
                    text.Append(child.Value);
                }
            }
            return node.SelectSingleNode("*") == null ? text.ToString() : text.ToString().Trim();
        }

        public string ContentFormatter(string key)
        {
            string[] lines = GetNodeValue(key).Trim().Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].Trim();
            }
            return string.Join(Environment.NewLine, lines);
        }

        internal static void Register(IPillarContent pillar)
        {
            lock (pillars)
            {
                pillars.Remove(pillar);
                pillars.Insert(0, pillar);
            }
        }
    }
}
