/*
 * Holds size and alignment hints for a content image as plain XML elements, so XmlSerializer reads
 * and writes it as part of Content. A width or height of 0 leaves that dimension unset, and
 * alignment defaults to the top-left corner.
 */
using System;
using System.Windows.Media;
using System.Xml.Serialization;

namespace DorreVan.Common.Content
{
    /// <summary>
    /// Image properties
    /// 
    /// This class is considered legacy. Please use your own XAML for presentation
    /// </summary>
    [Serializable]
    public class ImagePresentation
    {
	#region Member variables

        private int width = 0; // 0 means don't care
        private int height = 0; // 0 means don't care
        /// <summary>
        /// These are the WPF media alignment enums, so the XML carries member names such as Left or
        /// Center.
        /// </summary>
        private AlignmentX alX = AlignmentX.Left;
        private AlignmentY alY = AlignmentY.Top;

	#endregion

        /// <summary>
        /// 
        /// </summary>
        [XmlElement]
        public int Width
        {
            set
            {
                width = value;
            }
            get
            {
                return width;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        [XmlElement]
        public int Height
        {
            set
            {
                height = value;
            }
            get
            {
                return height;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        [XmlElement]
        public AlignmentX AlignmentX
        {
            set
            {
                alX = value;
            }
            get
            {
                return alX;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        [XmlElement]
        public AlignmentY AlignmentY
        {
            set
            {
                alY = value;
            }
            get
            {
                return alY;
            }
        }
    }
}
