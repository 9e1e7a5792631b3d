/*
 * Marks a method with an optional label and sort order; any constructor that leaves one out keeps
 * the defaults of an empty label and order 100.
 */
using System;

namespace EditorUtils
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public string m_Label = "";
        public int m_Order = 100;

        public ButtonAttribute() { }
        public ButtonAttribute(string _label)
        {
            m_Label = _label;
        }
        
        public ButtonAttribute(int _order)
        {
            m_Order = _order;
        }
        
        public ButtonAttribute(string _label, int _order)
        {
            m_Label = _label;
            m_Order = _order;
        }
    }

    
}
