/*
 * Gives indexed read access to a sequence of XmlElement values: a length and lookup by position.
 */
namespace com.obrotro.xml.rt.enumeration.impl {
    using com.obrotro.xml.rt;
    using com.obrotro.xml.rt.enumeration;
    using com.obrotro.xml.rt.enumeration.impl;

    public interface XArray {
        int getLength();

        XmlElement elementAt(int index);
    }
}
