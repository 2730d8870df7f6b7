namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// One thing an experience offers to do: a button's text, what it acts on (a command line, an
    /// address, or the experience's guid), and its kind.
    /// </summary>
    public class ECAction
    {
        /// <summary>The kinds of action.</summary>
        public class ActionKind
        {
            /// <summary>Removes the experience from the centre; the parameter is its guid.</summary>
            public const int None = 0;
            /// <summary>Shows rich media; the action carries its MIME type.</summary>
            public const int Media = 1;
            public const int Launch = 2;
            public const int Install = 3;
            public const int Remove = 4;
            public const int Modify = 5;
            /// <summary>Opens the experience's page in the browser.</summary>
            public const int BestLink = 6;
        }

        public ECAction(string buttonText, string parameter, int kind)
            : this(buttonText, parameter, kind, null)
        {
        }

        public ECAction(string buttonText, string parameter, int kind, string mimeType)
        {
            Title = buttonText;
            Parameter = parameter;
            Kind = kind;
            MIMEType = mimeType;
        }

        /// <summary>The button's text; null for the kind's own text.</summary>
        public string Title { get; private set; }

        public string Parameter { get; private set; }

        public int Kind { get; private set; }

        public string MIMEType { get; private set; }

        public ECExperience Parent { get; set; }
    }
}
