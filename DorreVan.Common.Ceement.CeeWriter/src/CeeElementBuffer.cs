/*
 * Holds events between writes as a list plus a running sequence number. addElement numbers each
 * element and returns an index handle. addElementAttribute uses that handle to attach attributes,
 * and getElements hands everything over and empties the list, which makes earlier handles invalid.
 */
using System;
using System.Collections.Generic;

namespace DorreVan.Common.Ceement.CeeWriter
{
    public class CeeElementBuffer
    {
        public CeeElementBuffer()
        {
            m_elementSeq = 1;
        }

        public void addElementAttribute(ICeeElementSequence seq,
                                        String name,
                                        String value)
        {
            // Null names or values are stored as empty text.
            if (name == null) {
                name = "";
            }

            if (value == null) {
                value = "";
            }

            AttributeElement att = new AttributeElement(name, value);
            // The handle is a list index, so it must come from addElement since the last
            // getElements.
            m_elementList[seq.getValue()].addAtt(att);            
        }
       
        public ICeeElementSequence addElement(string name, string type)
        {
            if (m_elementList == null){
                m_elementList = new List<Element>();
            }

            if (name == null) {
                name = "";
            }

            if (type == null) {
                type = "";
            }

            // With Seq 5, the element gets sequence-id 5, its handle holds its list index, and Seq
            // becomes 6.
            Element element = new Element(name, type, m_elementSeq);
            m_elementList.Add(element);
            CeeElementSequenceImpl seq = new CeeElementSequenceImpl(m_elementList.Count - 1);
            m_elementSeq++;
            return seq;   
        }
		
		 public Element[] getElements()
		{
			// The list is null until the first addElement, so callers check that Count is above
			// zero first.
			Element[] retList = m_elementList.ToArray();
			m_elementList.Clear();

            return retList;
		}
		
		public int Count
		{
			get
			{
				int count = 0;
				if (m_elementList != null) 
				{
					count = m_elementList.Count;
				}
				return count;
			}
		}
		
		public int Seq
		{
			get
			{
				return m_elementSeq;
			}
			set
			{
				m_elementSeq = value;
			}
		}

        private class CeeElementSequenceImpl : ICeeElementSequence
        {            
            public CeeElementSequenceImpl(int index) { m_index = index; }

            public int getValue() { return m_index;  }

            private int m_index;            
        }
       
        private List<Element> m_elementList = null;
        private int m_elementSeq;
    }
}
