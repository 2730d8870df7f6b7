namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>A feed's address and the address to read instead when it fails ("&lt;name&gt;-Alternate").</summary>
    public class ECFeedPair
    {
        private string priURI = string.Empty;
        private string altURI = string.Empty;

        public string PriURI
        {
            get { return priURI; }
            set { priURI = value ?? string.Empty; }
        }

        public string AltURI
        {
            get { return altURI; }
            set { altURI = value ?? string.Empty; }
        }
    }
}
